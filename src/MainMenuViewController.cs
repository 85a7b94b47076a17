/*
 * Runs the main menu. Start begins the menu music if it is not already playing and disables
 * continue when no save exists. It then checks, one frame after loading save data, whether the
 * demo was finished, and if so clears the save and shows a popup. isStarting stops every button
 * once a game start has begun. New game with a save, and quit, both ask for confirmation through
 * messagePopupViewController.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;
using System.Collections.Generic;

public class MainMenuViewController : ViewController {
	private bool isStarting;
	private bool isQuitting;

	private InteractableElement continueInteractableElement, newgameInteractableElement, quitInteractableElement;
	
	public ViewController demoCompletedController;
	public MainMenuConfirmNewGameViewController newGameViewController;
	public GameSettingsViewController gameSettingsViewController;
	public MessagesPopupViewController messagePopupViewController;

	public AnimationCurve fadeOutCurve;
	public Texture fadeTexture;

	public string musicTrack = "Main_Theme_Menu";

	void Start()
	{
		if (!AudioController.IsPlaying(musicTrack))
		{
			AudioController.PlayMusic(musicTrack);
		}

		continueInteractableElement = FindChildWithName<InteractableElement>("btn_continue");
		newgameInteractableElement = FindChildWithName<InteractableElement>("btn_newgame");
		quitInteractableElement = FindChildWithName<InteractableElement>("btn_quit");

		SetButtonSelection();

		StartCoroutine(CheckIsDemoCompleted());
	}

	/// <summary>
	/// Only acts when there is no save. It greys out continue and takes it out of tab navigation,
	/// renumbers new game and quit, and moves default focus to new game. With a save, nothing
	/// changes.
	/// </summary>
	private void SetButtonSelection()
	{
		if (!Singleton<GameState>.Instance.SaveDataExits)
		{
			SelectableImageButton continueButton = FindChildWithName<SelectableImageButton>("btn_continue");
			continueButton.isEnabled = false;
			continueButton.selectedSprite = continueButton.disabledSprite;
			
			continueInteractableElement.GetComponent<SelectableImageButton>().SetEnabled("btn_continue", false);
			continueInteractableElement.tabIndex = -1;
			
			newgameInteractableElement.tabIndex = 0;
			quitInteractableElement.tabIndex = 1;
			
			UpdateInteractableElements();

			defaultFocus = newgameInteractableElement;
			SelectDefault();
		}
	}
	
	/// <summary>
	/// Loads save data only for its side effects and waits one frame before reading
	/// PlayerValues.didFinishDemo.
	/// </summary>
	private IEnumerator CheckIsDemoCompleted()
	{
		string missionName = string.Empty;
		string subMissionName = string.Empty;
		string levelToLoad = string.Empty;
		
		Singleton<GameState>.Instance.LoadGameData(ref missionName, ref subMissionName, ref levelToLoad);
		
		Debug.Log("loaded game data");
		yield return 0;
		
		Debug.Log("checking if demo is finished");
		if (PlayerValues.didFinishDemo)
		{
			Singleton<GameState>.Instance.ClearSaveGame();
			Singleton<GameState>.Instance.ResetGameStates();

			// Runs again because the save was just cleared, so continue must now be disabled.
			SetButtonSelection();
			
			AnalyticsWrapper.OnDemoFinishReturnToMenu();
		
			messagePopupViewController.forceUppercaseMessage = false;
			messagePopupViewController.SetOnOk(this, DemoComplete_Ok, PopupMessagesKeys.CompletedDemo);
			TransitionToViewController(messagePopupViewController);
			yield break;
		}
	}

	void DemoComplete_Ok()
	{
		Singleton<GameState>.Instance.ClearSaveGame();
		Singleton<GameState>.Instance.ResetGameStates();
		
		AudioController.Play("ButtonPress");
		messagePopupViewController.TransitionToViewController(messagePopupViewController.backViewController);
	}

	/// <summary>
	/// Loads the saved game as it is, without clearing anything.
	/// </summary>
	void btn_continue_OnClick()
	{
		if (isStarting)
		{
			return;
		}

		isStarting = true;

		AudioController.Play("ButtonPress");
		
		LoadLevelStartGame.CreateAndLoadScene(fadeTexture);
		AnalyticsWrapper.OnGameContinued();
	}
	
	void btn_newgame_OnClick()
	{
		if (isStarting)
		{
			return;
		}
		
		AudioController.Play("ButtonPress");
		
		// With a save, the popup decides through ResetSave_Yes or ResetSave_No, and default focus
		// is set to new game. Without one, game state is reset and the game starts at once.
		if (Singleton<GameState>.Instance.SaveDataExits)
		{
			var btn_newgame = FindChildWithName<InteractableElement>("btn_newgame");
			defaultFocus = btn_newgame;

			messagePopupViewController.forceUppercaseMessage = true;
			
			messagePopupViewController.SetOnOkAndCancel(this, ResetSave_Yes, ResetSave_No, PopupMessagesKeys.ConfirmNewGame);
			TransitionToViewController(messagePopupViewController);
		}
		else
		{
			isStarting = true;
			Singleton<GameState>.Instance.ResetGameStates();
			LoadLevelStartGame.CreateAndLoadScene(fadeTexture);
			AnalyticsWrapper.OnGameStarted(false);
		}
	}

	void btn_options_OnClick()
	{
		if (isStarting)
		{
			return;
		}
		
		AudioController.Play("ButtonPress");
		
		gameSettingsViewController.backViewController = this;
		TransitionToViewController(gameSettingsViewController);
	}

	void ResetSave_No()
	{
		if (isStarting)
		{
			return;
		}
		
		AudioController.Play("ButtonPress");
		messagePopupViewController.TransitionToViewController(messagePopupViewController.backViewController);
	}


	/// <summary>
	/// Checks isStarting again, so a second confirmation after a start has begun is ignored.
	/// </summary>
	void ResetSave_Yes()
	{
		if (isStarting)
		{
			return;
		}

		isStarting = true;

		AudioController.Play("ButtonPress");

		Singleton<GameState>.Instance.ClearSaveGame();
		Singleton<GameState>.Instance.ResetGameStates();

		LoadLevelStartGame.CreateAndLoadScene(fadeTexture);
		AnalyticsWrapper.OnGameStarted(true);
	}
	
    void btn_quit_OnClick()
	{
        if (isStarting)
		{
            return;
        }
		
		AudioController.Play("ButtonPress");

        var btn_quit = FindChildWithName<InteractableElement>("btn_quit");
        defaultFocus = btn_quit;

        messagePopupViewController.forceUppercaseMessage = true;
        // Passes the iterator objects made by calling OnQuit_Yes and OnQuit_No. Their bodies run
        // only when the popup enumerates or starts them.
        messagePopupViewController.SetOnOkAndCancel(this, OnQuit_Yes(), OnQuit_No(), PopupMessagesKeys.ConfirmQuit);
        TransitionToViewController(messagePopupViewController);
    }

	IEnumerator OnQuit_No()
	{
		if (isQuitting)
		{
			yield break;
		}
		
		AudioController.Play("ButtonPress");
		messagePopupViewController.TransitionToViewController(messagePopupViewController.backViewController);
	}

	/// <summary>
	/// One-shot quit. It requests a fade to fadeTexture, waits NGUIFade.FadeDuration, and exits the
	/// application.
	/// </summary>
	IEnumerator OnQuit_Yes()
	{
		if (isQuitting)
		{
			yield break;
		}

		isQuitting = true;
		AudioController.Play("ButtonPress");

		ApplicationQuitTracker.isExitButtonClicked = true;
		
		Hashtable table = new Hashtable();
		table[0] = NGUIFade.FadeDirection.FadeToTexture;
		table[1] = fadeTexture;
		
		NotificationCenter.PostNotification("FadeScreen", this, table);
		
		// Adds up unscaledDeltaTime, so the wait still ends when timeScale is 0.
		float timer = 0;
		while (timer < NGUIFade.FadeDuration)
		{
			timer += Time.unscaledDeltaTime;
			yield return 0;
		}

		Application.Quit();
	}
}
