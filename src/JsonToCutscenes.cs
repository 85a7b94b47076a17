/*
 * Describes one subtitle of the cutscene export as a serializable nested class holding its English
 * text and thirteen translations, one string field per language.
 */
using System;

/// <summary>
/// The subtitle export of the cutscenes, one text per language.
/// </summary>
public class JsonToCutscenes
{
	[Serializable]
	public class Raw_Subtitle
	{
		/// <summary>
		/// The source text, which each of the other fields gives in one language.
		/// </summary>
		public string english;
		public string frisianTranslation;
		public string dutchTranslation;
		public string germanTranslation;
		public string portugeseTranslation;
		public string brazilianPortugeseTranslation;
		public string spanishTranslation;
		public string turkishTranslation;
		public string polishTranslation;
		public string italianTranslation;
		public string russianTranslation;
		public string danishTranslation;
		public string bulgarianTranslation;
		public string swedishTranslation;
	}
}
