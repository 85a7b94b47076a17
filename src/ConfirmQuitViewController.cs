/*
 * Runs the quit confirmation panel. "No" resumes the game, hides the panel and unlocks the world
 * map. "Yes" fades the panel out and posts a quit-to-main-menu notification.
 */
using System.Collections;
using FENRIREX;
using UnityEngine;

public class ConfirmQuitViewController : ViewController
{
	private bool isQuitting;
	
	void btn_no_OnHover(object value)
	{
		OnHover(value);
	}

	void btn_yes_OnHover(object value)
	{
		OnHover(value);
	}

	void OnHover(object value)
	{
		SelectableImageButton button = (SelectableImageButton)value;
		GameObject go = button.gameObject;
		CurrentlySelectedElement = go.GetComponent<InteractableElement>();
	}

	void btn_no_OnClick()
	{
		if (isQuitting)
		{
			return;
		}
		AudioController.Play("ButtonPress");
		GameController.Instance.Unpause();
		gameObject.SetActive(false);
		NotificationCenter.PostNotification("NotificationUnlockWorldMap", this, null);
	}

    void btn_yes_OnClick()
	{
		if (isQuitting)
		{
			return;
		}
		// Set before anything else, so repeated clicks on either button do nothing once quitting
		// has begun.
		isQuitting = true;
		
		AudioController.Play("ButtonPress");
		StartCoroutine(FadeAwayRoutine());

		NotificationCenter.PostNotification("NotificationQuitToMainMenu", this);

		AnalyticsWrapper.OnGameQuit();
	}
	
	private IEnumerator FadeAwayRoutine()
	{
		float time = 0f;
		float duration = 0.2f;
		
		while (time < duration)
		{
			// Uses unscaled time, so the fade still runs while the game is paused. The squared
			// progress eases the fade in: at 0.1 s, progress is 0.5, which squares to 0.25 and
			// gives alpha 0.75.
			time += Time.unscaledDeltaTime;
			
			float progress = time / duration;
			progress *= progress;
			Widget.alpha = Mathf.Lerp(1f, 0f, progress);
			yield return 0;
		}
		
		Widget.alpha = 0f;
	}
}
