/*
 * When OK is first clicked, clears the save and game state, then fades this dialog along
 * fadeOutCurve while transitioning to backViewController at the same time. clickedOk makes later
 * clicks do nothing.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;
using System.Collections.Generic;

public class MainMenuDemoCompletedViewController : ViewController
{
	 public ViewController backViewController;
	 public AnimationCurve fadeOutCurve;
	 private bool clickedOk;

	 public Texture fadeTexture;

	void btn_ok_OnClick()
	{
		if (clickedOk)
		{
			return;
		}

		Singleton<GameState>.Instance.ClearSaveGame();
		Singleton<GameState>.Instance.ResetGameStates();

		clickedOk = true;

		AudioController.Play("ButtonPress");

		StartCoroutine(FadeOutDialog());

		// transition to main menu
		TransitionToViewController(backViewController);
	}

	private IEnumerator FadeOutDialog()
	{
		var startTime = Time.unscaledTime;
		var endTime = Time.unscaledTime + fadeOutCurve[fadeOutCurve.length - 1].time;

		UIWidget menuWidget = GetComponent<UIWidget>();

		while (Time.unscaledTime < endTime)
		{
			menuWidget.alpha = fadeOutCurve.Evaluate(Time.unscaledTime - startTime);
			yield return null;
		}

		menuWidget.alpha = fadeOutCurve[fadeOutCurve.length - 1].value;
	}
}
