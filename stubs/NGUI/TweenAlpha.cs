// Stand-in for NGUI's TweenAlpha: fades the alpha of the widget or panel on its object (or below it) over time, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public float tweenFactor;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	UIRect mRect;

	UIRect Rect
	{
		get
		{
			if (mRect == null)
				mRect = GetComponent<UIRect>();
			if (mRect == null)
				mRect = GetComponentInChildren<UIRect>(true);
			return mRect;
		}
	}

	public float value
	{
		get { return Rect != null ? Rect.alpha : 1f; }
		set
		{
			if (Rect != null)
				Rect.alpha = value;
		}
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		tweenFactor = duration > 0f ? Mathf.Clamp01(tweenFactor + delta / duration) : 1f;
		value = Mathf.Lerp(from, to, tweenFactor);
		if (tweenFactor >= 1f)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	/// <summary>Fades the object's alpha from where it is now to alpha in duration seconds.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null)
			tween = go.AddComponent<TweenAlpha>();
		tween.from = tween.value;
		tween.to = alpha;
		tween.duration = duration;
		tween.tweenFactor = 0f;
		tween.enabled = true;
		if (duration <= 0f)
		{
			tween.value = alpha;
			tween.enabled = false;
		}
		return tween;
	}
}
