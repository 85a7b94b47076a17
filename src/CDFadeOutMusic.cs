/*
 * Clears the remembered music track, fades the music out over fadeOutTime, then fires the next
 * action.
 */
using UnityEngine;


public class CDFadeOutMusic : TSBaseScript
{
	public float fadeOutTime;


	public override void FireAction()
	{
		CDStartMusic.CurrentMusicTrack = string.Empty;
		AudioController.StopMusic(fadeOutTime);
		FireNext();
	}
}
