/*
 * Keeps one settings record in memory, loads it lazily from a JSON file, and applies its values to
 * the engine's audio, screen and quality systems. Reading CurrentSettings while the field is null
 * runs InitSettings, so the first access loads the file or builds defaults and saves them.
 * Property setters change only the in-memory record: nothing reaches disk until
 * SaveCurrentSettings, and nothing reaches the engine until SetAudioSettings or
 * SetResolutionSettings. The reset methods rebuild all or part of the record, save it, and in most
 * cases reapply it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

public class GameSettings : Singleton<GameSettings>
{
    public const string NotificationQualitySettingSaved = "NotificationQualitySettingSaved";

    private GameSettingData currentSettings;
    /// <summary>
    /// Every public property goes through this getter, so any read or write before initialisation
    /// runs InitSettings first.
    /// </summary>
    private GameSettingData CurrentSettings
    {
        get
        {
            if (currentSettings == null)
                InitSettings();

            return currentSettings;
        }
        set
        {
            currentSettings = value;
        }
    }

    public string Localization
    {
        get { return CurrentSettings != null ? CurrentSettings.selectedLocalization : null; }
        set { CurrentSettings.selectedLocalization = value; }
    }

    public float SfxVolume
    {
        get { return CurrentSettings != null ? CurrentSettings.sfxVolume : 1f; }
        set { CurrentSettings.sfxVolume = value; }
    }

    public float MusicVolume
    {
        get { return CurrentSettings != null ? CurrentSettings.musicVolume : 1f; }
        set { CurrentSettings.musicVolume = value; }
    }

    public int ResolutionIndex
    {
        get { return CurrentSettings != null ? CurrentSettings.resolutionIndex : -1; }
        set { CurrentSettings.resolutionIndex = value; }
    }

    public bool IsFullScreen
    {
        get { return CurrentSettings != null ? CurrentSettings.isFullScreen : true; }
        set { CurrentSettings.isFullScreen = value; }
    }

    public int QualityIndex
    {
        get { return CurrentSettings != null ? CurrentSettings.qualityIndex : 0; }
        set { CurrentSettings.qualityIndex = value; }
    }

    public string KeyBindingsData
    {
        get { return CurrentSettings != null ? CurrentSettings.keyBindingsData : string.Empty; }
        set { CurrentSettings.keyBindingsData = value; }
    }

    #region Public methods
    /// <summary>
    /// Returns at once when a record is already held, so repeated calls do not reload the file. On
    /// a successful load, a quality index past the engine's quality levels is reset to 0 and saved.
    /// For example, with 6 levels a stored 7 becomes 0. Resolution is then applied before audio. If
    /// the file is missing or unreadable, the code falls through to fresh defaults, which are saved
    /// and applied.
    /// </summary>
    public void InitSettings()
    {
        if (currentSettings != null)
            return;

        if (SettingsFileExits)
        {
            CurrentSettings = LoadGameSettingsFromFile();

            if (currentSettings != null)
            {
                if (CurrentSettings.qualityIndex >= QualitySettings.names.Length)
                {
                    CurrentSettings.qualityIndex = 0;
                    SaveCurrentSettings();
                }
                SetResolutionSettings();
                SetAudioSettings();
                return;
            }
        }

        CurrentSettings = CreateNewSettingsData();
        SaveCurrentSettings();
        SetAudioSettings();
        SetResolutionSettings();
    }

    /// <summary>
    /// Replaces the in-memory record with the file's contents and drops unsaved changes; if there
    /// is no file, the current record stays. A failed load stores null, and the check below reads
    /// through the getter, which then runs InitSettings.
    /// </summary>
    public void LoadSavedSettings()
    {
        if (SettingsFileExits)
            CurrentSettings = LoadGameSettingsFromFile();

        if (CurrentSettings == null)
        {
            Debug.LogError("Settings file was not loaded!");
        }
    }

    public void SaveCurrentSettings()
    {
        SaveGameSettingsToFile(CurrentSettings);
    }

    /// <summary>
    /// Replaces the whole record, including key bindings and localization, then saves and reapplies
    /// audio and resolution.
    /// </summary>
    public void ResetSettingsToDefault()
    {
        CurrentSettings = CreateNewSettingsData();
        SaveCurrentSettings();
        SetAudioSettings();
        SetResolutionSettings();
    }

    /// <summary>
    /// Passes the stored localization string as it stands; a fresh record holds an empty string
    /// here.
    /// </summary>
    public void SetLocalization()
    {
        Singleton<TSLocalization>.Instance.LoadLocalization(Localization);
    }

    public void SetAudioSettings()
    {
        AudioController.SetCategoryVolume("Music", MusicVolume);
        AudioController.SetCategoryVolume("SFX", SfxVolume);
    }

    /// <summary>
    /// Applies the given volumes without writing them into the record.
    /// </summary>
    public void SetAudioSettings(float musicVol, float sfxVol)
    {
        AudioController.SetCategoryVolume("Music", musicVol);
        AudioController.SetCategoryVolume("SFX", sfxVol);
    }
    #endregion

    // Maybe I shouldn't find out how to do it another way - since I've concluded that there MIGHT be two many levels to put this method on
    private void OnLevelWasLoaded()
    {
        SetAudioSettings();
    }

    /// <summary>
    /// Any index outside 0 to Length-1 falls back to the last listed resolution; this includes the
    /// default of -1. With 10 resolutions, an index of -1 or 12 uses entry 9. The quality index is
    /// clamped to 0 only for this call and the record keeps its value. The cursor is clipped only
    /// when full screen is set.
    /// </summary>
    public void SetResolutionSettings()
    {
        Resolution res;
        if (ResolutionIndex < Screen.resolutions.Length && ResolutionIndex >= 0)
        {
            res = Screen.resolutions[ResolutionIndex];
        }
        else
        {
            res = Screen.resolutions[Screen.resolutions.Length - 1];
        }

        Screen.SetResolution(res.width, res.height, CurrentSettings.isFullScreen, res.refreshRate);

        int qualityIndex = QualityIndex;
        if (qualityIndex >= QualitySettings.names.Length)
        {
            qualityIndex = 0;
        }

        QualitySettings.SetQualityLevel(qualityIndex, true);

        NotificationCenter.PostNotification(NotificationQualitySettingSaved, this, null);

        if (CurrentSettings.isFullScreen)
        {
            SetMouseClipping();
        }
    }


    /// <summary>
    /// Unity calls this on focus changes; regaining focus in full screen clips the cursor again.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (CurrentSettings.isFullScreen && focusStatus)
        {
            SetMouseClipping();
        }
    }

    /// <summary>
    /// The rectangle spans the largest listed resolution in screen pixels, from 0,0 to width-1,
    /// height-1; 1920x1080 gives Right 1919 and Bottom 1079. In the editor the native call is
    /// skipped.
    /// </summary>
    private void SetMouseClipping()
    {
        Resolution res = Screen.resolutions[Screen.resolutions.Length - 1];
        RECT rect;
        rect.Left = 0;
        rect.Top = 0;
        rect.Right = res.width - 1;
        rect.Bottom = res.height - 1;

        if (!Application.isEditor)
            ClipCursor(ref rect);
    }

    /// <summary>
    /// Uses the last listed resolution and the second-to-last quality level, so 6 levels give index
    /// 4. Full screen and both volumes keep the class initialisers. The key-binding notification is
    /// posted inside ResetControlsToDefault, before the caller stores the new record.
    /// </summary>
    private GameSettingData CreateNewSettingsData()
    {
        GameSettingData gsd = new GameSettingData(); // Resolution settings are set to their max possible

        gsd.resolutionIndex = Screen.resolutions.Length - 1;
        gsd.qualityIndex = QualitySettings.names.Length - 2;

        gsd = ResetControlsToDefault(gsd);

        return gsd;
    }

    /// <summary>
    /// Replaces and saves only the key bindings; the notification posted in ResetControlsToDefault
    /// is the only signal that they changed.
    /// </summary>
    public void ResetControls()
    {
        CurrentSettings = ResetControlsToDefault(CurrentSettings);
        SaveCurrentSettings();
    }

    /// <summary>
    /// Sets the same display and audio values that CreateNewSettingsData uses, but keeps the key
    /// bindings and localization.
    /// </summary>
    public void ResetGameSettings()
    {
        CurrentSettings.resolutionIndex = Screen.resolutions.Length - 1;
        CurrentSettings.qualityIndex = QualitySettings.names.Length - 2;
        CurrentSettings.isFullScreen = true;
        CurrentSettings.sfxVolume = 1.0f;
        CurrentSettings.musicVolume = 1.0f;

        SaveCurrentSettings();
        SetAudioSettings();
        SetResolutionSettings();
    }

    /// <summary>
    /// Changes and returns the same instance it receives.
    /// </summary>
    private GameSettingData ResetControlsToDefault(GameSettingData settings)
    {
        settings.keyBindingsData = CotDActionSet.ResetActionSetToDefault();
        NotificationCenter.PostNotification("NotificationKeyBindingsChanged", this); // just in case key bindings changed..eh
        return settings;
    }

    /// <summary>
    /// Read or parse errors are logged and returned as null, and callers handle that the same way
    /// as a missing file.
    /// </summary>
    private GameSettingData LoadGameSettingsFromFile()
    {
        if (!SettingsFileExits)
            return null;

        try
        {
            string data = File.ReadAllText(FilePath);

            GameSettingData gameSettingData = JsonUtil.FromJson<GameSettingData>(data);

            return gameSettingData;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return null;
        }
    }

    /// <summary>
    /// Serialization and write errors are logged and swallowed, so the caller gets no sign of
    /// failure and the in-memory record still holds the values.
    /// </summary>
    private void SaveGameSettingsToFile(GameSettingData settings)
    {
        try
        {
            string dataToPersist = JsonUtil.ToJson(settings);
            File.WriteAllText(FilePath, dataToPersist);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private bool SettingsFileExits
    {
        get { return File.Exists(FilePath); }
    }

    /// <summary>
    /// In the editor the file goes in the Library folder of the project root, the parent of
    /// Application.dataPath. In builds it goes under persistentDataPath.
    /// </summary>
    private string FilePath
    {
        get
        {
            if (Application.isEditor)
            {
                // Beware of the Assembly-CSharp project being under Asset folder, hence this little hack.
                string projectFolder = Path.GetDirectoryName(Application.dataPath);

                return Path.Combine(projectFolder, "Library/Settings.SET");
            }

            return Path.Combine(Application.persistentDataPath, "Settings.SET");
        }
    }

    /// <summary>
    /// Builds a new dictionary on every read, and its keys are spelled as they stand. Numbers and
    /// booleans use ToString, so float formatting follows the current culture.
    /// </summary>
    public Dictionary<string, string> SettingsDictionary
    {
        get
        {
            var setData = new Dictionary<string, string>();
            setData.Add("ResultionIndex", CurrentSettings.resolutionIndex.ToString());
            setData.Add("QualityIndex", CurrentSettings.qualityIndex.ToString());
            setData.Add("FullScreen", CurrentSettings.isFullScreen.ToString());
            setData.Add("SfxVolume", CurrentSettings.sfxVolume.ToString());
            setData.Add("MusicVolume", CurrentSettings.musicVolume.ToString());
            setData.Add("Localization", CurrentSettings.selectedLocalization);
            setData.Add("KeyBindingsData", CurrentSettings.keyBindingsData);

            return setData;
        }
    }

    /// <summary>
    /// This is the Windows user32 function that confines the cursor to a screen rectangle; its
    /// return value is ignored.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "ClipCursor")]
    private static extern bool ClipCursor(ref RECT lpRect);

    /// <summary>
    /// The field order matches the Win32 RECT layout, which the native call reads in sequence.
    /// </summary>
    public struct RECT
    {
        public int Left; // x position of upper-left corner
        public int Top; // y position of upper-left corner
        public int Right; // x position of lower-right corner
        public int Bottom; // y position of lower-right corner
    }

    /// <summary>
    /// The record that is serialized to the settings file; its initialisers are the values of a
    /// fresh record. A resolutionIndex of -1 makes SetResolutionSettings pick the last listed
    /// resolution.
    /// </summary>
    private class GameSettingData
    {
        private string SelectedLocalization = string.Empty;
        /* quality */
        public int qualityIndex = 0;
        /* resolution */
        public int resolutionIndex = -1;
        public bool isFullScreen = true;
        /* volume */
        public float sfxVolume = 1.0f;
        public float musicVolume = 1.0f;
        /* key bindings */
        public string keyBindingsData = string.Empty;

        public string selectedLocalization
        {
            get { return this.SelectedLocalization; }
            set { this.SelectedLocalization = value; }
        }
    }
}
