/*
 * Starts a screen fade by posting FadeScreen with direction, texture and delay under keys 0 to 2,
 * and can first ask for sounds to fade out. The chain continues at once, or after the delay plus
 * NGUIFade.FadeDuration of unscaled time when fireNextAfterPlayTime is set.
 */
using UnityEngine;
using System.Collections;

public class TSPlayFade : TSBaseScript 
{
	public const string NotificationFadeScreen = "FadeScreen";
	
	public bool               fireNextAfterPlayTime;
	public float              waitTimeBeforePlay;
	public NGUIFade.FadeDirection    fadeDirection;
	public Texture            fadeTexture;
	
	public bool fadeOutSounds;

	public override void FireAction()
	{
		Hashtable table = new Hashtable ();
		table [0] = fadeDirection;
		table [1] = fadeTexture;
		table [2] = waitTimeBeforePlay;

		if(fadeOutSounds)
		{
			NotificationCenter.PostNotification ("NotifactionSoundFadeOut",this);
		}
		
		NotificationCenter.PostNotification (NotificationFadeScreen, this, table );
		if (fireNextAfterPlayTime)
			StartCoroutine (TimeToFireNext ());
		else
			FireNext ();
	}
	
	public IEnumerator WaitForUnscaledTimeSeconds (float time)
	{
		float timer = 0.0f;
		while (timer < time)
		{
			timer += Time.unscaledDeltaTime;
			yield return 0;
		}
	}
	
	IEnumerator TimeToFireNext ()
	{
		// Wait for fadeout
		yield return StartCoroutine(WaitForUnscaledTimeSeconds(waitTimeBeforePlay));
		// Matching NGUIFade's delay and duration puts the next step after the fade ends; a 0.5
		// delay plus 0.7 gives 1.2 seconds.
		yield return StartCoroutine(WaitForUnscaledTimeSeconds(NGUIFade.FadeDuration));
		FireNext ();
	}
}
