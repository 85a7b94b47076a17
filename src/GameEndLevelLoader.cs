/*
 * Listens for end-of-game and quit-to-menu notifications and runs the matching sequence as a
 * coroutine. Each game-over sequence shows the game-over panel, waits four seconds and then for a
 * key press, hides the panel and hands off to the restart loader. Quitting fades to fadeTexture,
 * keeps this object alive through the load of Main_Menu, resets game state and then destroys the
 * object. Observers are added in Awake and removed in OnDestroy, so the two lists must stay
 * paired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEndLevelLoader : MonoBehaviour
{
    public const string NotificationEndGame = "NotificationEndGame";
    public const string NotificationQuitToMainMenu = "NotificationQuitToMainMenu";

    public AnimationCurve fadeOutCurve;
    public AnimationCurve fadeInCurve;
    public Texture fadeTexture;

	private FullScreenTexture fullScreenTexture;

	private void Awake ()
    {
        // LoadMenuScene uses this component to keep the screen covered by fadeTexture while the
        // menu scene loads.
        fullScreenTexture = this.gameObject.AddComponent<FullScreenTexture>();
        NotificationCenter.AddObserver(this, GameEndLevelLoader.NotificationEndGame, OnGameEndNotification);
		NotificationCenter.AddObserver (this, GameEndLevelLoader.NotificationQuitToMainMenu, QuitToMainMenu);
    }
	
	private void OnDestroy ()
    {
		NotificationCenter.RemoveObserver (this, GameEndLevelLoader.NotificationEndGame, OnGameEndNotification);
		NotificationCenter.RemoveObserver (this, GameEndLevelLoader.NotificationQuitToMainMenu, QuitToMainMenu);
    }

    private void OnGameEndNotification (Notification notification)
    {
        if (!notification.Data.ContainsKey ("gameEndType"))
        {
            return;
        }

		// A value that is missing or not a string becomes null and, like any unknown type, falls
		// to the default branch, which plays the killed sequence.
		string gameEndType = notification.Data["gameEndType"] as string;
		switch (gameEndType)
		{
			case "PlayerLost" :
				base.StartCoroutine(this.PlayerLostSequens(notification));
				break;   


			case "PlayerCaptured" :
				base.StartCoroutine(this.PlayerCapturedSequens());
				break;


			
			case "PlayerKilled":
			default:    
				base.StartCoroutine(this.PlayerKilledSequens());
				break;

		}
    }

   IEnumerator PlayerLostSequens(Notification notification)
    {
        float waitTime = 4f;
        
		Hashtable table = new Hashtable();
		table ["show"] = true;
		// Forwards the type and gameOverText from the incoming notification; the panel gets the
		// same waitTime that is waited on below.
		table ["gameEndType"] = notification.Data["gameEndType"];
		table ["gameOverText"] = notification.Data["gameOverText"];
		table ["waitTime"] = waitTime;
		NotificationCenter.PostNotification ("NotificationShowGameOverPanel", this, table);
		
		// This is the only sequence that turns player controls off.
		Singleton<GameState>.Instance.EnableControls = false;

        yield return new WaitForSeconds(waitTime);

        // Keys are not polled during the wait, so only a press made after it continues.
        while (!Input.anyKeyDown)
        {
            yield return null;
        }

        table.Clear();
        table["show"] = false;
        NotificationCenter.PostNotification("NotificationShowGameOverPanel", this, table);

        LoadRestartMissionScene.CreateRestartMissionLevelLoader(this.fadeTexture);
    }

    IEnumerator PlayerCapturedSequens()
    {
        // capture/restart...
        float waitTime = 4f;
        
        Hashtable table = new Hashtable();
        table["show"] = true;
		table["gameEndType"] = "PlayerCaptured";
		table["waitTime"] = waitTime;
        NotificationCenter.PostNotification("NotificationShowGameOverPanel", this, table);
              
        yield return new WaitForSeconds(waitTime);

        while (!Input.anyKeyDown)
        {
            yield return null;
        }

        table.Clear();
        table["show"] = false;
        NotificationCenter.PostNotification("NotificationShowGameOverPanel", this, table);

        LoadRestartMissionScene.CreateRestartMissionLevelLoader(this.fadeTexture);
    }

    IEnumerator PlayerKilledSequens()
    {
        float waitTime = 4f;
        
        Hashtable table = new Hashtable();
        table["show"] = true;
		table["gameEndType"] = "PlayerKilled";
		table["waitTime"] = waitTime;
        NotificationCenter.PostNotification("NotificationShowGameOverPanel", this, table);
              
        yield return new WaitForSeconds(waitTime);

        while (!Input.anyKeyDown)
        {
            yield return null;
        }

        table.Clear();
        table["show"] = false;
        NotificationCenter.PostNotification("NotificationShowGameOverPanel", this, table);

        LoadRestartMissionScene.CreateRestartMissionLevelLoader(this.fadeTexture);
    }

    private void QuitToMainMenu(Notification notification)
    {
		base.StartCoroutine(this.LoadMenuScene());
    }

   private IEnumerator LoadMenuScene ()
    {
        // Keeps this object, and with it this coroutine, alive through the scene change; the
        // object destroys itself at the end.
        Object.DontDestroyOnLoad(this.gameObject);
        string loadSceneName = "Main_Menu";
        Hashtable fadeOutTable = new Hashtable();
        fadeOutTable[0] = NGUIFade.FadeDirection.FadeToTexture;
        fadeOutTable[1] = this.fadeTexture;

        NotificationCenter.PostNotification("FadeScreen", this, fadeOutTable);
        NotificationCenter.PostNotification("NotificationOnFadeOutSFX", this);
        yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(NGUIFade.FadeDuration));

		// From here the texture is drawn on every GUI pass, which hides the scene swap.
		this.fullScreenTexture.ScreenTexture = this.fadeTexture;

		MissionManager.Instance.DestroyMissionObject();
		// Unpauses before the load so the menu scene is not entered paused.
		if (Singleton<GameController>.Instance.isPaused)
		{
			Singleton<GameController>.Instance.TogglePause();
		}

        AsyncOperation async = Singleton<LevelLoader>.Instance.LoadLevelASync(loadSceneName);
        while (!async.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
		
        // Game state is reset only once the menu scene has fully loaded.
        Singleton<GameState>.Instance.ResetGameStates();
		
        yield return new WaitForEndOfFrame();

        NotificationCenter.PostNotification("NotificationOnStartPlayingSounds", this, null);      
		
        Object.Destroy(this.gameObject);
    }
}
