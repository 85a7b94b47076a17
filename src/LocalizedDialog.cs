/*
 * Holds one dialog line's translations as separate fields and picks the one for the active
 * language; LocalizedDialog groups such entries under a title.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LocalizedDialogEntry
{
    public string title;
	public string id;
	
	public string actor;
	public string conversant;
	
	public string englishTranslation;
	public string frisianTranslation;
	public string dutchTranslation;
	public string germanTranslation;
	public string portugeseTranslation;
	public string brazilianPortugeseTranslation;
	public string spanishTranslation;
	public string turkishTranslation;
	public string polishTranslation;
	public string russianTranslation;
	public string danishTranslation;
	public string bulgarianTranslation;
	public string swedishTranslation;
	
	public string GetText()
	{
		// Matches the current language name exactly; English and any unlisted name fall back to
		// englishTranslation, the key Brazilian selects brazilianPortugeseTranslation, and an
		// empty field is returned as is with no fallback.
		switch(Singleton<TSLocalization>.Instance.CurrentLanguage) {
		case "English": // English
		default:
			return englishTranslation;
		case "Frisian": // Frisian
			return frisianTranslation;
		case "Dutch": // Dutch
			return dutchTranslation;
		case "German": // German
			return germanTranslation;
		case "Portugese": // Portugese
			return portugeseTranslation;
		case "Brazilian": // Brazillian Portugese
			return brazilianPortugeseTranslation;
		case "Spanish": // Spanish
			return spanishTranslation;
		case "Turkish": // Turkish
			return turkishTranslation;
		case "Polish": // Polish
			return polishTranslation;
		case "Russian": // Russian
			return russianTranslation;
		case "Danish": // Danish
			return danishTranslation;
		case "Bulgarian": // Bulgarian
			return bulgarianTranslation;
		case "Swedish": // Swedish
			return swedishTranslation;
		}
	}
}

public class LocalizedDialog
{
	public string title;
	/// <summary>
	/// Starts as an empty list so entries can be added without a null check.
	/// </summary>
	public List<LocalizedDialogEntry> localizedDialogEntries = new List<LocalizedDialogEntry>();
	
}
