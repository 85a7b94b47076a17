/*
 * Loads the first gameplay scene from a temporary object made by CreateAndLoadScene. It resumes a
 * saved game when one loads, and otherwise starts the start mission from GameSettings. The load
 * fades out, holds scene activation until progress reaches 0.9, waits for MissionManager to
 * initialize in the new scene, starts the mission and then destroys the loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Class to load the first level as soon as the game begins.
//Require:
//An object with attached script LoadLevelStartGame (Done already in the Loading scene)
//A Scene in the game with name StartMissionScene found in GameSettings it will be loaded when this script is fired

public class LoadLevelStartGame : MonoBehaviour
{
    private Texture fadeTexture;

    public LoadLevelStartGame()
    {
    }

    private void Awake()
    {
        // Static mission state is cleared whenever this component wakes, including when
        // CreateAndLoadScene adds it, which happens before fadeTexture is assigned.
        PlayerValues.Reset();
        MissionObjectsManager.Clear();
        MissionObjectivesController.Clear();
        MissionTimerController.Clear();
        if (MissionManager.IsInitialized())
        {
            MissionManager.Instance.DestroyMissionObject();
        }
    }

    public static void CreateAndLoadScene(Texture fadeTexture)
    {
        Singleton<GameState>.Instance.EnableControls = false;
        GameObject loaderObject = new GameObject("LoadLevelStartGame");
        LoadLevelStartGame loadLevelStartGame = loaderObject.AddComponent<LoadLevelStartGame>();
        loadLevelStartGame.fadeTexture = fadeTexture;
        // The coroutine is started by its name as a string, so renaming LoadScene breaks this
        // call.
        loadLevelStartGame.StartCoroutine("LoadScene");
    }

    private IEnumerator LoadScene()
    {
        Object.DontDestroyOnLoad(base.transform.root.gameObject);
        SOGameSettings soGameSettings = Resources.Load<SOGameSettings>("GameSettings");

		string missionName = string.Empty;
        string subMissionName = string.Empty;
        string levelToload = string.Empty;
        bool saveGameLoaded = Singleton<GameState>.Instance.LoadGameData(ref missionName, ref subMissionName, ref levelToload);
        // If no save loaded but a level name was still returned, that level is loaded and the else
        // branch below starts the start mission in it.
        if (!saveGameLoaded && string.IsNullOrEmpty(levelToload))
        {
            levelToload = soGameSettings.StartMissionScene;
        }

        NotificationCenter.PostNotification("NotificationShowLoadingSpinner", this);
        NotificationCenter.PostNotification("NotificationOnFadeOutSFX", this);
        this.SendFadeOutNotification();
        yield return new WaitForSeconds(NGUIFade.FadeDuration);
        AsyncOperation async = Singleton<LevelLoader>.Instance.LoadLevelASync(levelToload);
        // While activation is off, progress stops at 0.9, so this loop waits for loading to finish
        // before the scene is switched in.
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        {
            yield return null;
        }
        async.allowSceneActivation = true;
        // MissionManager is initialized by the new scene, so starting the mission has to wait for
        // it.
        while (!MissionManager.IsInitialized())
        {
            yield return null;
        }

        yield return new WaitForSeconds(SOGameSettings.Instance.LoadingFadeWaitingTime);
        if (saveGameLoaded)
        {
            MissionManager.Instance.StartSavedMission(missionName, subMissionName);
            PlayerValues.SetupPlayerToSaveData();

            Singleton<GameState>.Instance.EnableControls = true;
			// Only the saved-game branch turns controls back on; the new-mission branch below
			// leaves them disabled.
			if (!string.IsNullOrEmpty(PlayerValues.MusicTrackName) && !PlayerValues.MusicTrackName.StartsWith ("MissionCompletedBattle"))
			{
				AudioController.PlayMusic(PlayerValues.MusicTrackName);
			}		
        }
        else
        {
            MissionManager.Instance.StartMission(soGameSettings.StartMissionName);
        }
        yield return new WaitForEndOfFrame();
        NotificationCenter.PostNotification("NotificationOnStartPlayingSounds", this, null);
        // The root object was kept alive for the load and is destroyed once sounds restart.
        Object.Destroy(base.transform.root.gameObject);
    }

    private void SendFadeOutNotification()
    {
        Hashtable table = new Hashtable();
        table[0] = NGUIFade.FadeDirection.FadeToTexture;
        table[1] = this.fadeTexture;
        NotificationCenter.PostNotification("FadeScreen", this, table);
    }

    private void SendFadeInNotification()
    {
        Hashtable table = new Hashtable();
        table[0] = NGUIFade.FadeDirection.FadeTextureAway;
        table[1] = this.fadeTexture;
        NotificationCenter.PostNotification("FadeScreen", this, table);
    }
}
