/*
 * Keeps session-wide game state: it resets a run, writes and reads the save file and a separate
 * fog-of-war PNG, and in editor or debug builds toggles the dialog language on Ctrl+L.
 * SaveGameData gathers JSON strings from the mission managers and PlayerValues into a
 * SaveDataContainer and writes it as one line at SavePath, after writing the fog texture to
 * FogSavePath. LoadGameData reverses this: it hands mission data back to the managers at once and
 * defers player data and the fog texture to WaitForPlayerRoutine until a player exists.
 * PlayerValues.fogTexture is the shared texture that reset, save and load replace or encode.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Collections;

public class GameState : Singleton<GameState>
{
    #region fields
    protected GameState() { }

    /// <summary>
    /// Only LoadFogTexture sets this to true, after it reads a saved PNG; ResetGameStates clears
    /// it, and InitializeFogTexture leaves it unchanged.
    /// </summary>
    private bool m_IsFogTextureLoaded = false;
    private bool m_EnableControls = false;
    #endregion
    #region functions
    void Awake()
    {
		EnableControls = true;
    }

    public void Update()
    {
        // The language shortcut works only in the editor or in a debug build.
        if (Application.isEditor || Debug.isDebugBuild)
        {
            if (this.DidComboPress(KeyCode.LeftControl, KeyCode.L) || this.DidComboPress(KeyCode.RightControl, KeyCode.L))
            {
                // English flips to Frisian, and any other current language, Frisian included, goes
                // to English. Listeners learn of the change through the notification's "language"
                // entry; DialogCenter is not set here.
                Language newLanguage = Language.ENGLISH;
                if (DialogCenter.localizationLanguage == Language.ENGLISH)
                {
                    newLanguage = Language.FRISIAN;
                }

                Hashtable newLanguageNotification = new Hashtable();
                newLanguageNotification["language"] = newLanguage;
                NotificationCenter.PostNotification("NotificationOnLanguageChanged", this, newLanguageNotification);
            }
        }
    }

    /// <summary>
    /// Returns true only on the frame the combo completes: keyOne held while keyTwo is pressed, the
    /// reverse, or both pressed in the same frame. Holding both keys over later frames returns
    /// false, so the combo fires once per press.
    /// </summary>
    public bool DidComboPress(KeyCode keyOne, KeyCode keyTwo)
    {
        bool isKeyOneDown = Input.GetKey(keyOne);
        bool isKeyOneDownThisFrame = Input.GetKeyDown(keyOne);
        bool isKeyTwoDown = Input.GetKey(keyTwo);
        bool isKeyTwoDownThisFrame = Input.GetKeyDown(keyTwo);

        return (isKeyOneDown && isKeyTwoDownThisFrame) || (isKeyOneDownThisFrame && isKeyTwoDown);
    }

    public void ResetGameStates()
    {
        // Stops a pending WaitForPlayerRoutine so it cannot load old player data into the new
        // session.
        StopAllCoroutines();

		PlayerValues.Reset();
		
		MissionObjectsManager.Clear();
		Singleton<MissionObjectsDataContainer>.Instance.SetCurrentTargets(new List<CDSetMissionTarget.SetTargetData>());
		MissionObjectivesController.Clear();
		MissionTimerController.Clear();

        // The blank texture made next replaces any loaded one, so IsFogTextureLoaded reads false
        // until the next load.
        m_IsFogTextureLoaded = false;
        InitializeFogTexture(SOGameSettings.Instance.fogOfWarColor);

        if (Singleton<CharactersController>.Instance.player != null)
        {
            Singleton<CharactersController>.Instance.player.DestroyPlayer();
        }

        if (MissionManager.IsInitialized())
        {
            MissionManager.Instance.DestroyMissionObject();
        }
    }

    /// <summary>
    /// Deletes the three save files in turn. An exception is logged, and any files after the
    /// failing one are not deleted.
    /// </summary>
    public void ClearSaveGame()
    {
		try
        {
			if (File.Exists(SavePath))
            {
    	        File.Delete(SavePath);
	        }
			
			if (File.Exists(FogSavePath))
			{
				File.Delete(FogSavePath);
			}
			
			if (File.Exists(PlayerValues.FoundPOISavePath))
			{
				File.Delete(PlayerValues.FoundPOISavePath);
			}
        }
        catch (System.Exception ex)
        {
            Debug.LogError("There was an error in clearing the save game process with the exception: " + ex.ToString());
        }
    }

    public bool SaveDataExits
    {
        get { return File.Exists(SavePath); }
    }

    /// <summary>
    /// Each manager serializes its own state to a JSON string, so the container nests JSON strings
    /// inside the outer JSON.
    /// </summary>
    public void SaveGameData(string missionName, string subMissionName)
    {
		string currentLevel = LevelLoader.LoadedLevelName;
		string missionObjectStates = MissionObjectsManager.StatesToJSON();
		string missionObjectTeleportNames = MissionObjectsManager.TeleportsToJSON();
		string missionObjectives = MissionObjectivesController.ToJSON();
		
		SaveDataContainer saveDataContainer = new SaveDataContainer()
		{
			CurrentLevel = currentLevel,
			MissionName = missionName,
			SubMissionName = subMissionName,
			MissionObjectStates = missionObjectStates,
			MissionObjectTeleportNames = missionObjectTeleportNames,
			MissionObjectives = missionObjectives,
			PlayerData = PlayerValues.GetSaveData(),
            hudFlag = (int)PlayerValues.hudFlag,
        };
	
        string jsonString = JsonUtil.ToJson(saveDataContainer);
        string path = SavePath;
		
		// This runs before and outside the try below, so the fog PNG is written even when the main
		// file write then fails.
		SaveFogTexture();

        try
        {
			using (StreamWriter outputFile = new StreamWriter(path))
			{
          	  outputFile.WriteLine(jsonString);
			}
			// Analytics hears of the save only after the file write succeeds, while SaveUserStats
			// below runs in either case.
			AnalyticsWrapper.OnMissionSaved(missionName, subMissionName);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("There was an error in saving process with the exception: " + ex.ToString());
        }

        AchievementsController.SaveUserStats();
    }

    private void LoadFogTexture()
    {
        if (File.Exists(FogSavePath))
        {
            byte[] fogData = File.ReadAllBytes(FogSavePath);
            // LoadImage resizes the 1x1 texture to the PNG's own dimensions.
            Texture2D fogTexture = new Texture2D(1,1);
            fogTexture.LoadImage(fogData);

            PlayerValues.fogTexture = fogTexture;
            PlayerValues.fogTexture.Apply();

            m_IsFogTextureLoaded = true;
        }
        else
        {
            // Something went wrong and there isn't a fog of war save.
            Debug.LogError("Could not load fog of war texture");
        }
    }

    private void InitializeFogTexture(Color initializationColor)
    {
        // Each of the 512 x 512 = 262144 pixels gets the same color.
        Texture2D fogTexture = new Texture2D(512, 512);
        Color[] pixels = fogTexture.GetPixels();

        for (int index = 0; index < pixels.Length; ++index)
        {
            pixels[index] = initializationColor;
        }

        fogTexture.SetPixels(pixels);

        PlayerValues.fogTexture = fogTexture;
        PlayerValues.fogTexture.Apply();
    }

    private void SaveFogTexture()
    {
        // Do not overwrite the saved fog texture with one that hasn't been initialized
        if (PlayerValues.fogTexture == null)
        {
            Debug.LogError("Fog of war texture should not be null!");
            return;
        }

        byte[] fogData = PlayerValues.fogTexture.EncodeToPNG();
        File.WriteAllBytes(FogSavePath, fogData);
    }

    /// <summary>
    /// The ref outputs are assigned only when the method returns true; on every false path the
    /// caller's values stay as they were. A missing save file also installs a fresh fog texture,
    /// while a read error or an empty first line returns false and leaves the fog texture alone.
    /// </summary>
    public bool LoadGameData(ref string missionName, ref string subMissionName, ref string levelName)
    {
        string path = SavePath;
        if (!File.Exists(path))
        {
			InitializeFogTexture(SOGameSettings.Instance.fogOfWarColor);
			
            return false;
        }
		
		string json = null;
        try
        {
            using(StreamReader inputFile = new StreamReader(path))
            {
                // Only the first line is read, matching the single WriteLine in SaveGameData.
                json = inputFile.ReadLine();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("There was an error in loading process with the exception: " + ex.ToString());
            return false;
        }

        if (string.IsNullOrEmpty(json)) //error loading the saved data.  Possibly the file is corrupt
        {
            return false;
        }

        // Ending an earlier WaitForPlayerRoutine here keeps two loads from both applying player
        // data.
        StopAllCoroutines();

        SaveDataContainer saveDataContainer = JsonUtil.FromJson<SaveDataContainer>(json);

        missionName = saveDataContainer.MissionName;
        subMissionName = saveDataContainer.SubMissionName;
        levelName = saveDataContainer.CurrentLevel;
        PlayerValues.hudFlag = (TSHUD.HUDPartFlags)saveDataContainer.hudFlag;
		string playerData = saveDataContainer.PlayerData;

        // Player data and fog wait until the player exists, while the mission managers below are
        // restored right away in this call.
        StartCoroutine(WaitForPlayerRoutine(playerData));

        MissionObjectsManager.StatesFromJSON(saveDataContainer.MissionObjectStates);
        MissionObjectsManager.TeleportsFromJSON(saveDataContainer.MissionObjectTeleportNames);
        MissionObjectivesController.FromJSON(saveDataContainer.MissionObjectives);

        return true;
    }

    /// <summary>
    /// PlayerValues.LoadData runs once immediately and again after CharactersController has a
    /// player, so values apply both before and after the player appears. The fog texture and the
    /// dialog language follow only the second load.
    /// </summary>
    IEnumerator WaitForPlayerRoutine(string json)
    {
        PlayerValues.LoadData(json);

        while (Singleton<CharactersController>.Instance.player == null)
        {
            yield return null;
        }

        PlayerValues.LoadData(json);

        LoadFogTexture();
        
        DialogCenter.localizationLanguage = PlayerValues.selectedLanguage;
    }

    #endregion

    #region properties
	    public bool EnableControls
    {
        get { return m_EnableControls; }
        set { m_EnableControls = value; }
    }

    public string SavePath
    {
		get { return Path.Combine(Application.persistentDataPath, "SaveData.cotd"); }
    }

    public string FogSavePath
    {
        get { return Application.persistentDataPath + "/fogofwar.png"; }
    }

    public bool IsFogTextureLoaded
    {
        get { return m_IsFogTextureLoaded; }
    }
    #endregion
}

/// <summary>
/// Flat JSON shape of one save. The mission fields hold nested JSON strings, and hudFlag is a
/// TSHUD.HUDPartFlags value stored as an int.
/// </summary>
[System.Serializable]
public class SaveDataContainer
{
    public string CurrentLevel;
    public string MissionName;
    public string SubMissionName;
    public string MissionObjectStates;
    public string MissionObjectTeleportNames;
    public string MissionObjectives;
    public string PlayerData;
    public int hudFlag;
}
