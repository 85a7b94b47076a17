/*
 * Drives a full-screen fade by easing a widget's alpha toward 0 or 1 over FadeDuration of unscaled
 * time. It starts opaque, then after the loading wait fades its texture away. Later FadeScreen
 * notifications carry a direction, a texture and an optional delay under keys 0, 1 and 2. A new
 * fade stops the running one and continues from the current alpha. At the end any collider is
 * disabled if the screen is fully transparent.
 */
using UnityEngine;
using System.Collections;

public class NGUIFade : MonoBehaviour
{
	public static float FadeDuration = 0.7f;
	
	public enum FadeDirection
	{
		FadeToTexture,
		FadeTextureAway
	}
	
	private UIWidget	panel;
	private UITexture	uiTexture;
	
	private float		targetAlpha;
	
	void Awake()
	{
		panel = GetComponentInChildren<UIWidget> ();
		uiTexture = GetComponentInChildren<UITexture> ();
		
		panel.alpha = 1.0f;
	}

	IEnumerator Start() 
	{
		NotificationCenter.AddObserver (this, "FadeScreen", OnFadeScreen);
		
		yield return new WaitForSeconds(SOGameSettings.Instance.LoadingFadeWaitingTime);
		StartFade(FadeDirection.FadeTextureAway, uiTexture.mainTexture, 0f);
	}
	
	void OnDestroy() 
	{
		NotificationCenter.RemoveObserver (this, "FadeScreen", OnFadeScreen);
	}


	void OnFadeScreen(Notification notification)
	{
		if (notification.Data == null || notification.Data.Count < 2)
		{
			Debug.LogWarning("NGUIFade: notifcation data is too small");
			return;
		}
		
		// TSPlayFade stores a boxed FadeDirection; unboxing it as int works because int is the
		// enum's underlying type, while a value of another type throws.
		FadeDirection fadeDirection = (FadeDirection) (int) notification.Data[0];
		Texture fadeTexture = notification.Data[1] as Texture;
		
		if (fadeTexture == null)
		{
			Debug.LogWarning("NGUIFade: fadetexture is null");
			return;
		}
		
		float waitTimeBeforeFade = 0;
		if(notification.Data.ContainsKey (2))
		{
			// Must be a boxed float, as TSPlayFade supplies.
			waitTimeBeforeFade = (float) notification.Data[2];
		}
		
		StopAllCoroutines();
		StartFade(fadeDirection, fadeTexture, waitTimeBeforeFade);
	}

	Coroutine StartFade(FadeDirection fadeDirection, Texture fadeTexture, float waitTimeBeforeFade)
	{
		targetAlpha = 1;
		if (fadeDirection == FadeDirection.FadeTextureAway)
			targetAlpha = 0;

		uiTexture.mainTexture = fadeTexture;

		StopAllCoroutines();
		return  StartCoroutine(FadeRoutine(FadeDuration, waitTimeBeforeFade));
	}
	
	IEnumerator FadeRoutine(float duration, float waitTimeBeforeFade)
	{
		if(waitTimeBeforeFade > 0)
		{
			// Wait
			yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(waitTimeBeforeFade));
		}

		float time = 0;
		float startAlpha = panel.alpha;

		while (time < duration)
		{
			time += Time.unscaledDeltaTime;
			float progress = time / duration;

			float omv = 1 - progress;
			// Ease-out: at progress 0.5, omv is 0.5 and the eased progress is 0.75, so most of the
			// change happens early.
			float easedOutProgress = 1 - (omv * omv);

			panel.alpha = Mathf.Lerp(startAlpha, targetAlpha, easedOutProgress);
			yield return 0;
		}
		panel.alpha = targetAlpha;
		
		bool isInvisible = panel.alpha <= 0;

		if(collider != null)
		{
			collider.enabled = !isInvisible;
		}
	}
}
