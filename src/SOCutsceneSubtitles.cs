/*
 * Stores subtitles per cutscene, with one text field per language in each entry. GetText finds a
 * cutscene by name, picks its entry by index, and that entry returns the field for the active
 * language. SetSubtitles replaces the whole stored array from a converted list, and GetObjectData
 * hands that array back.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class SOCutsceneSubtitles : ScriptableObject
{
	[System.Serializable]
    public class Cutscene_Subtitle
    {
        [System.Serializable]
	    public class SubtitleEntry
	    {
            public SubtitleEntry() { }

            /// <summary>
            /// Copies every language field from the raw subtitle one by one; adding a language
            /// needs a field here, a field below and a case in GetText.
            /// </summary>
            public SubtitleEntry(JsonToCutscenes.Raw_Subtitle subtitle)
            {
                english = subtitle.english;
                frisianTranslation = subtitle.frisianTranslation;
                dutchTranslation = subtitle.dutchTranslation;
                germanTranslation = subtitle.germanTranslation;
                portugeseTranslation = subtitle.portugeseTranslation;
                brazilianPortugeseTranslation = subtitle.brazilianPortugeseTranslation;
                spanishTranslation = subtitle.spanishTranslation;
                turkishTranslation = subtitle.turkishTranslation;
                polishTranslation = subtitle.polishTranslation;
                italianTranslation = subtitle.italianTranslation;
                russianTranslation = subtitle.russianTranslation;
                danishTranslation = subtitle.danishTranslation;
                bulgarianTranslation = subtitle.bulgarianTranslation;
                swedishTranslation = subtitle.swedishTranslation;
            }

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
            
            /// <summary>
            /// Until the localization singleton reports languages as set, this returns an empty
            /// string whatever the fields hold; after that it switches on the active language
            /// setting's name.
            /// </summary>
            public string GetText()
            {
                if(Singleton<TSLocalization>.Instance.IsLanguagesSet == true)
                {
                    string languageName = Singleton<GameController>.Instance.activeLanguageSetting.name;
                    switch(languageName)
                    {
                        // The case labels must match the names of the active language settings
                        // exactly; any name not listed falls back to English.
                        case "English":     return english;
                        case "Frisian":     return frisianTranslation;
                        case "Dutch":       return dutchTranslation;
                        case "German":      return germanTranslation;
                        case "Portugese":   return portugeseTranslation;
                        // The label here is Brazilian while the field it reads is
                        // brazilianPortugeseTranslation, so the setting name must match the label,
                        // not the field.
                        case "Brazilian":   return brazilianPortugeseTranslation;
                        case "Spanish":     return spanishTranslation;
                        case "Turkish":     return turkishTranslation;
                        case "Polish":      return polishTranslation;
                        case "Italian":     return italianTranslation;
                        case "Russian":     return russianTranslation;
                        case "Danish":      return danishTranslation;
                        case "Bulgarian":   return bulgarianTranslation;
                        case "Swedish":     return swedishTranslation;
                        default:            return english;
                    }
                }
                // Reached only when languages are not yet set, so callers get empty text rather
                // than English this early.
                return string.Empty;
            }
	    }

        public string inspectorCutsceneName;
        /// <summary>
        /// This is the key that GetText compares exactly against its levelName argument.
        /// </summary>
        public string cutsceneName;
        public List<SubtitleEntry> Subtitles = new List<SubtitleEntry>();

        public string GetText(int index)
        {
            // The index is not range-checked, so an index outside Subtitles throws from the list
            // indexer.
            return Subtitles[index].GetText();
        }
    }

    /// <summary>
    /// Private but serialized, so Unity keeps the data in the asset while other code reaches it
    /// only through these methods.
    /// </summary>
    [SerializeField]
    private Cutscene_Subtitle[] cutscenes = new Cutscene_Subtitle[0];

    public string GetText(string levelName, int index)
    {
        // Linear scan where the first cutscene with a matching name wins, so a later duplicate
        // name is never reached.
        for (int i = 0; i < cutscenes.Length; i++)
        {
            if(cutscenes[i].cutsceneName == levelName)
            {
                // A matching cutscene with a bad index throws here instead of falling through to
                // the warning below.
                return cutscenes[i].GetText(index);
            }
        }
        // Only an unknown cutscene name gets here; it logs and returns an empty string.
        Debug.LogWarning(string.Format("Could not find cutscene subtitle text with name [{0}] and index [{1}]", levelName, index));
        return string.Empty;
    }

    public Cutscene_Subtitle[] GetObjectData()
    {
        // Returns the stored array itself, so a caller changing its elements changes this asset's
        // data.
        return cutscenes;
    }

    internal void SetSubtitles(List<Cutscene_Subtitle> convertedSubtitles)
    {
        // Replaces all cutscenes at once with a new array built from the list; a null list throws.
        cutscenes = convertedSubtitles.ToArray();
    }
}
