using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the launch logos one after another, each fading in, staying a while and fading out, in
/// unscaled time; isDoneShowing tells LaunchScene the sequence is over.
/// </summary>
public class LogoViewcontroller : MonoBehaviour
{
	public List<UIWidget> logos = new List<UIWidget>();
	public float fadeTime = 0.5f;
	public float showTime = 2.0f;

	[HideInInspector]
	public bool isDoneShowing = false;

	private IEnumerator Start()
	{
		foreach (UIWidget logo in logos)
		{
			logo.alpha = 0f;
			logo.gameObject.SetActive(true);

			yield return StartCoroutine(FadeRoutine(logo, 1f));
			yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(showTime));
			yield return StartCoroutine(FadeRoutine(logo, 0f));

			logo.gameObject.SetActive(false);
		}

		isDoneShowing = true;
	}

	private IEnumerator FadeRoutine(UIWidget logo, float targetAlpha)
	{
		float startAlpha = logo.alpha;
		float progress = 0f;

		while (progress < 1f)
		{
			progress = Mathf.Clamp01(progress + Time.unscaledDeltaTime / fadeTime);
			logo.alpha = Mathf.Lerp(startAlpha, targetAlpha, progress);
			yield return null;
		}
	}
}
