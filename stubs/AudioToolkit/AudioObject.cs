// Stand-in for ClockStone's AudioObject: one played item; counts down to its end and fades over frames (unscaled time), no sound device.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	float length;
	bool loop;
	bool playing;
	float fade = 1f;
	float fadeFrom;
	float fadeTo = 1f;
	float fadeLength;
	float fadeElapsed;
	bool stopAtFadeEnd;

	public bool stopAfterFadeOut = true;

	public string audioID { get; private set; }
	internal string category { get; private set; }
	public float timeUntilEnd { get; private set; }
	public float volumeItem { get; set; }

	/// <summary>
	/// what it would sound at: item volume, fade, category and global volume
	/// </summary>
	public float volume
	{
		get { return volumeItem * fade * AudioController.VolumeFactor(category); }
	}

	public AudioSource primaryAudioSource
	{
		get { return GetComponent<AudioSource>(); }
	}

	// one source per item here; the second one is only made for cross-fading items
	public AudioSource secondaryAudioSource
	{
		get { return null; }
	}

	internal void Begin(string id, string itemCategory, float itemLength, bool loops)
	{
		audioID = id;
		category = itemCategory;
		length = timeUntilEnd = itemLength;
		loop = loops;
		playing = true;
		volumeItem = fade = 1f;
		fadeLength = 0f;
		stopAtFadeEnd = false;
	}

	public bool IsPlaying()
	{
		return playing;
	}

	public void FadeOut(float fadeOutLength)
	{
		FadeTo(0f, fadeOutLength, stopAfterFadeOut);
	}

	public void Stop()
	{
		Stop(0f);
	}

	public void Stop(float fadeOutLength)
	{
		if (!playing)
			return;
		if (fadeOutLength > 0f)
		{
			FadeTo(0f, fadeOutLength, true);
			return;
		}
		playing = false;
		timeUntilEnd = 0f;
		transform.parent = null;
		gameObject.SetActive(false);
		AudioController.Release(this);
	}

	void FadeTo(float target, float time, bool stop)
	{
		if (!playing)
			return;
		stopAtFadeEnd = stop;
		fadeFrom = fade;
		fadeTo = target;
		fadeElapsed = 0f;
		fadeLength = time;
		if (time <= 0f)
			EndFade();
	}

	void EndFade()
	{
		fade = fadeTo;
		fadeLength = 0f;
		if (stopAtFadeEnd)
			Stop();
	}

	void Update()
	{
		if (!playing)
			return;
		float dt = Time.unscaledDeltaTime;
		if (fadeLength > 0f)
		{
			fadeElapsed += dt;
			fade = Mathf.Lerp(fadeFrom, fadeTo, fadeElapsed / fadeLength);
			if (fadeElapsed >= fadeLength)
			{
				EndFade();
				if (!playing)
					return;
			}
		}
		timeUntilEnd -= dt;
		if (timeUntilEnd <= 0f)
		{
			if (loop)
				timeUntilEnd += length;
			else
				Stop();
		}
	}
}
