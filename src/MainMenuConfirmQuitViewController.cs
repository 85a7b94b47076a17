/*
 * Confirms quitting. No returns to backViewController. Yes fades this dialog along fadeOutCurve,
 * asks for a full-screen fade to fadeTexture, waits for it, and quits. isQuitting makes yes
 * one-shot and blocks no after it.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;
using System.Collections.Generic;

public class MainMenuConfirmQuitViewController : ViewController
{
	public ViewController backViewController;

	public AnimationCurve fadeOutCurve;
	public AnimationCurve fadeInCurve;
	public Texture fadeTexture;

	private bool isQuitting;

	void btn_no_OnClick()
	{
		if (isQuitting)
		{
			return;
		}

		AudioController.Play("ButtonPress");
		TransitionToViewController(backViewController);
	}

	void btn_yes_OnClick()
	{
		if (isQuitting)
		{
			return;
		}

		isQuitting = true;
		AudioController.Play("ButtonPress");

		ApplicationQuitTracker.isExitButtonClicked = true;
		StartCoroutine(QuitApp());
	}
	
	/// <summary>
	/// The dialog fade runs alongside as its own coroutine while this one waits
	/// NGUIFade.FadeDuration unscaled seconds.
	/// </summary>
	public IEnumerator QuitApp()
	{
		StartCoroutine(FadeOutMainMenu());
		
		// The FadeScreen notification carries the fade direction under key 0 and the texture under
		// key 1.
		Hashtable table = new Hashtable();
		table[0] = NGUIFade.FadeDirection.FadeToTexture;
		table[1] = fadeTexture;
		
		NotificationCenter.PostNotification("FadeScreen", this, table);
		yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(NGUIFade.FadeDuration));

		Application.Quit();
	}

	private IEnumerator FadeOutMainMenu()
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
