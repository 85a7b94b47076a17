using UnityEngine;
using System.Collections;

/// <summary>
/// Created at runtime by CreateRestartMissionLevelLoader rather than placed in a scene; it outlives
/// the scene change, then destroys itself once controls are re-enabled.
/// </summary>
public class LoadRestartMissionScene : MonoBehaviour
{
	// Static function because we aren't persistent throughout the scenes so the dependency injection needs to happen differently
    public static void CreateRestartMissionLevelLoader(Texture fadeTexture)
    {
        // A fresh root object, so DontDestroyOnLoad and the final Destroy affect only this loader.
        GameObject crsGO = new GameObject("RestartMissionScene");
        
        LoadRestartMissionScene crs = crsGO.AddComponent<LoadRestartMissionScene>();
        
        // The coroutine runs on the new component, so it lives and dies with this object.
        crs.StartCoroutine(crs.LoadScene(fadeTexture));
    }
    
    IEnumerator LoadScene(Texture fadeTexture)
    {
        // We need to be persistent so the coroutine continues when loading the new scene
        DontDestroyOnLoad(transform.root.gameObject);
        
        SOGameSettings soGameSettings = Resources.Load<SOGameSettings>("GameSettings");

        Hashtable hashtable = new Hashtable();
        // Keys 0 and 1 carry the fade direction and the texture as separate entries of the
        // notification data.
        hashtable[0] = NGUIFade.FadeDirection.FadeToTexture;
        hashtable[1] = fadeTexture;
        NotificationCenter.PostNotification("FadeScreen", this, hashtable);
        
        NotificationCenter.PostNotification("NotificationShowLoadingSpinner", this);
        NotificationCenter.PostNotification("NotificationOnFadeOutSFX", this);
        
        // Unscaled wait, so the fade still completes while the game is paused and timeScale may be
        // zero.
        yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(NGUIFade.FadeDuration));
        
        if (Singleton<GameController>.Instance.isPaused)
        {
            // Don't pause the game when we just start it again
            Singleton<GameController>.Instance.TogglePause();
        }
        
        // Reset player values (this will reset the player's health to max which you should only do when
        // the player actually dies)
        Singleton<GameState>.Instance.ResetGameStates();        
        
        // These start empty and are filled through ref by LoadGameData when a save exists.
        string missionName = string.Empty;
        string subMissionName = string.Empty;
        string levelToload = string.Empty;
        bool saveGameLoaded = Singleton<GameState>.Instance.LoadGameData(ref missionName, ref subMissionName, ref levelToload);
        // With no save and no level name, the game falls back to the configured start scene.
        if (!saveGameLoaded && string.IsNullOrEmpty(levelToload))
        {
            // Saved game files not found (New Game -> no mission was set) so set the scene accordingly
            levelToload = soGameSettings.StartMissionScene;
        }
        // LevelLoader may switch scenes only once allowSceneActivation is set to true below.
        AsyncOperation async = Singleton<LevelLoader>.Instance.LoadLevelASync(levelToload);
        
        // Don't allow the scene to be activaten until we say so
        async.allowSceneActivation = false;
        
        // Load the scene from Unity a little bit before quiting to enforce that everything has loaded
        while (!(async.progress >= 0.9f))
        {
            // While activation is held back, Unity stops reporting progress at 0.9, so waiting for
            // exactly 1 would never finish.
            yield return null;
        }
        // Now allow the scene to become active after the fade has completed
        async.allowSceneActivation = true;
		
		// Wait until the MissionManager has been initialized before we call the start of the mission
		// This is important because we destroy all persistent game objects, including the MissionManager
		// We do not invoke CreateInstance on the MissionManager because it already exists at this point
		while (!MissionManager.IsInitialized())
		{
			// Polled once per frame; if the MissionManager never initializes, this loops forever.
			yield return null;
		}
		
        if (saveGameLoaded)
        {
            // Runs before PlayerValues.SetupPlayerToSaveData, so the mission is set up first and
            // the saved player values are applied on top.
            MissionManager.Instance.StartSavedMission(missionName, subMissionName);
            
            // Set the current player values to what we saved
            PlayerValues.SetupPlayerToSaveData();
            
            // The music restarts only if a track was saved, it is not already playing, and it is
            // not a mission-completed battle track.
            if (!string.IsNullOrEmpty(PlayerValues.MusicTrackName) &&
                    !AudioController.IsPlaying(PlayerValues.MusicTrackName) &&
                    !PlayerValues.MusicTrackName.StartsWith("MissionCompletedBattle"))
            {
                // Start the saved music track if it's not already playing
                AudioController.PlayMusic(PlayerValues.MusicTrackName);
            }
        }
        else
        {
            // Only called when New Game has been pressed i.e. we DIDN'T load a mission save game
            MissionManager.Instance.StartMission(soGameSettings.StartMissionName);
        }
        
        // Wait until the end of a frame so we give something time to set EnableControls to false
        // because controls are enabled again when the first view is shown from the mission events
        yield return new WaitForEndOfFrame();

        // Start the soundscape since we have everything to start playing
        NotificationCenter.PostNotification("NotificationOnStartPlayingSounds", this, null);
        
        // Scaled time: if the game stays paused with timeScale zero, this wait never ends.
        yield return new WaitForSeconds(1f);

        // Enable the controls after we give the GameState some time to reset
        Singleton<GameState>.Instance.EnableControls = true;

        // Then get rid of us since we've completed the task at hand
        Destroy(transform.root.gameObject);
    }
}
