/*
 * Confirms starting a new game. No returns to backViewController. Yes fades this widget along
 * fadeOutCurve, clears the save and game state, loads the start scene with fadeTexture, and
 * reports analytics. isExiting lets yes run only once and blocks no after it.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;
using System.Collections.Generic;

public class MainMenuConfirmNewGameViewController : ViewController
{
	public ViewController backViewController;
	
	public AnimationCurve fadeOutCurve;

	public Texture fadeTexture;
	
	private bool isExiting;
	
	void btn_no_OnClick()
	{
		if (isExiting)
		{
			return;
		}

		AudioController.Play("ButtonPress");
		TransitionToViewController(backViewController);
	}

	void btn_yes_OnClick()
	{
		if (isExiting)
		{
			return;
		}
		
		isExiting = true;
		
		AudioController.Play("ButtonPress");

		StartCoroutine(FadeOutMainMenu());

		Singleton<GameState>.Instance.ClearSaveGame();
		Singleton<GameState>.Instance.ResetGameStates();
		LoadLevelStartGame.CreateAndLoadScene(fadeTexture);
		AnalyticsWrapper.OnGameStarted(true);
	}

	private IEnumerator FadeOutMainMenu()
	{
		var startTime = Time.unscaledTime;
		// The fade lasts as long as the curve's last key time, so the curve needs at least one
		// key.
		var endTime = Time.unscaledTime + fadeOutCurve[fadeOutCurve.length - 1].time;

		UIWidget menuWidget = GetComponent<UIWidget>();

		while (Time.unscaledTime < endTime)
		{
			menuWidget.alpha = fadeOutCurve.Evaluate(Time.unscaledTime - startTime);
			yield return null;
		}

		// Sets the final key's value, because the last loop frame may stop short of the curve's
		// end.
		menuWidget.alpha = fadeOutCurve[fadeOutCurve.length - 1].value;
	}
}
