/*
 * Loads one language's translation table and fonts from Resources and answers lookups for the rest
 * of the game. InitLocalization picks a language (the saved setting, then the system language,
 * then English), and LoadLocalization parses that language's JSON into a key-to-row dictionary.
 * The dictionary and the active language live on GameController.Instance rather than in this
 * object, so Awake reloads only when they are missing. A successful load raises
 * LocalizationUpdated and posts NotificationLanguageUpdated so labels and other listeners can
 * refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TSLocalization : Singleton<TSLocalization>
{
    public LocalizationSettings settings;
    public string resourcesPath = "CotDLocalization/";

    public const string NotificationLanguageUpdated = "NotificationLanguageUpdated";

    /// <summary>
    /// Starts with an empty handler, so the Invoke in LoadLocalization has a target even when
    /// nothing has subscribed.
    /// </summary>
    public event Action LocalizationUpdated = () => { };

    private Dictionary<string, DataLocalizationRow> LocalizationRows
    {
        get { return GameController.Instance.activeLocalizationRows; }
        set { GameController.Instance.activeLocalizationRows = value; }
    }

    private LanguageSetting LanguageSetting
    {
        get { return GameController.Instance.activeLanguageSetting; }
        set { GameController.Instance.activeLanguageSetting = value; }
    }

    void Awake()
    {
        // Reloads when no language is recorded, its name is empty, or no row dictionary exists.
        if (LanguageSetting == null || string.IsNullOrEmpty(LanguageSetting.name) || LocalizationRows == null)
        {
            InitLocalization();
        }
    }

    public void InitLocalization()
    {
        if (settings == null)
        {
            settings = Resources.Load("CotDLocalization/LocalizationSettings") as LocalizationSettings;
        }

        if (settings == null)
        {
            Debug.LogError( "The localization settings script object is not set");
            return;
        }

        string langName = GameSettings.Instance.Localization;

        if ((!string.IsNullOrEmpty(langName)) && LoadLocalization(langName))
        {
            return;
        }

        // Reached when no language is saved or the saved one fails to load. The system language is
        // matched against each setting's unityRepresentative, and a match is loaded and saved as
        // the player's choice.
        SystemLanguage appLang = Application.systemLanguage;
        if (appLang != SystemLanguage.Unknown)
        {
            var appLangObj = settings.languageSettings.Find( l => l.unityRepresentative == appLang);
            if (appLangObj != null)
            {
                langName = appLangObj.name;
                LoadLocalization( langName);
                GameSettings.Instance.Localization = langName;
                GameSettings.Instance.SaveCurrentSettings();
                return;
            }
        }

        // Last fallback: English is loaded and stored in GameSettings as the chosen language.
        langName = "English";
        LoadLocalization( langName);
        GameSettings.Instance.Localization = langName;
        GameSettings.Instance.SaveCurrentSettings();
    }

    /// <summary>
    /// loads a particular localization data - parses the JSON and generates localization dictionary
    /// </summary>
    public bool LoadLocalization( string name)
    {
        if (settings == null)
        {
            Debug.LogError( "The localozation setting scripte object is not set");
            return false;
        }

        // Asking for the language that is already active returns true without reparsing and
        // without raising LocalizationUpdated or the notification.
        if ((LanguageSetting != null) && (LanguageSetting.name == name))
        {
            return true;
        }

        var langSetting = settings.languageSettings.Find(l => l.name == name);
        if (langSetting == null)
        {
            Debug.LogError( "Could not load language settings for given language name: " + name);
            return false;
        }

        // Each language must supply at least numberOfFonts fonts. GetFont relies on this when it
        // indexes the font list.
        if (langSetting.fonts.Count < settings.numberOfFonts)
        {
            Debug.LogError( "The languages setting doesn't have enough fonts set for language name: " + name);
            return false;
        }

        TextAsset myAsset = Resources.Load<TextAsset>( this.resourcesPath + langSetting.filePath);
        if (myAsset == null)
        {
            Debug.LogError( "LocalizationData: Could not load localization data. Name: " + langSetting.filePath);
            return false;
        }

        DataLocalizationRowRaw[] locArrayRaw = JsonUtil.FromJson<DataLocalizationRowRaw[]>(myAsset.text);

        if (locArrayRaw == null)
        {
            Debug.LogError("Could not convert the asset text to a raw current localization array.");
            return false;
        }

        // The active language is switched only after the asset has parsed, so a failed load leaves
        // the previous language and rows in place.
        this.LanguageSetting = langSetting;

        LocalizationRows.Clear();
        for (int i = 0; i < locArrayRaw.Length; i++)
        {
            var current =  locArrayRaw[i].DataLocalizationRowData;

            // When a key appears more than once, the first row wins and later ones are skipped.
            if (LocalizationRows.ContainsKey(current.key))
            {
                continue;
            }

            LocalizationRows.Add(current.key, current);
        }

        LocalizationUpdated.Invoke();

        NotificationCenter.PostNotification(NotificationLanguageUpdated, this, null);

        return true;
    }

    #region PUBLIC API

    public string GetTranslation(string key)
    {
        // Falls back to the key itself, both before any language is loaded and for keys missing
        // from the table.
        if (!IsLanguagesSet)
        {
            return key;
        }
        
        if (LocalizationRows.ContainsKey(key))
        {
            return LocalizationRows[key].translation;
        }

        return key;
    }

    public Font GetFont(int fontIndex)
    {
        if (!IsLanguagesSet)
        {
            return null;
        }

        // Indices from numberOfFonts upward are rejected with null, even if the language lists
        // extra fonts.
        if (fontIndex >= settings.numberOfFonts)
        {
            Debug.LogError("The font index is out of bounds.");
            return null;
        }

        return LanguageSetting.fonts[fontIndex];
    }

    public List<LanguageSetting> GetAllLanguagesNames
    {
        get
        {
            if (settings == null)
            {
                return new List<LanguageSetting>();
            }

            // Returns the settings' own list, not a copy, so changing the result changes the
            // language settings.
            return settings.languageSettings;
        }
    }

    public string CurrentLanguage
    {
        get
        {
            if (LanguageSetting == null)
            {
                return string.Empty;
            }
            
            return LanguageSetting.name;
        }
    }

    public bool IsLanguagesSet
    {
        get
        {
            if (settings == null)
            {
                return false;
            }

            if (LanguageSetting == null)
            {
                return false;
            }

            // An empty table counts as not set, so a language whose JSON held no rows leaves
            // GetTranslation returning keys.
            if (LocalizationRows == null || LocalizationRows.Count == 0)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Returns the position of the named language in GetAllLanguagesNames, or -1 when no language
    /// has that name.
    /// </summary>
    public int GetLanguageIndex(string languageName)
    {
        List<LanguageSetting> languages = GetAllLanguagesNames;
        for (int i = 0; i < languages.Count; i++)
        {
            if (languages[i].name == languageName)
            {
                return i;
            }
        }

        return -1;
    }

    public string GetNextLanguage(int currentLanguage)
    {
        List<LanguageSetting> languages = GetAllLanguagesNames;

        // Wraps to the first language. With 3 languages, index 2 becomes -1 and then 0; an index
        // of -1 also yields the first language.
        if (currentLanguage >= languages.Count - 1)
        {
            currentLanguage = -1;
        }

        currentLanguage = currentLanguage + 1;
        return languages[currentLanguage].name;
    }

    public string GetPreviousLanguage(int currentLanguage)
    {
        List<LanguageSetting> languages = GetAllLanguagesNames;

        // Wraps to the last language. With 3 languages, index 0 becomes 3 and then 2.
        if (currentLanguage <= 0)
        {
            currentLanguage = languages.Count;
        }

        currentLanguage = currentLanguage - 1;
        return languages[currentLanguage].name;
    }

    #endregion
}
