/*
 * Plays audioID at this object's transform when the start-playing notification arrives, then
 * applies minDistance and maxDistance to its audio sources. The fade-out notification stops the
 * sound, using the fade time from the game settings. Both observers are registered in Awake and
 * removed in OnDestroy, and only when audioID is set. After one successful play, the sound is
 * played again each time the object is re-enabled.
 */
using UnityEngine;


[AddComponentMenu( "Scripts/Audio/Play Sound" )]
public class PlaySoundOnStart : MonoBehaviour
{
	public const string NotifcationSoundFadeOut = "NotifactionSoundFadeOut";
	public const string NotificationOnStartPlayingSounds = "NotificationOnStartPlayingSounds";

	public string audioID;
	public float minDistance;
	public float maxDistance;

	/// <summary>
	/// Set only after a successful play and never cleared, so every later OnEnable replays the
	/// sound.
	/// </summary>
	private bool notifiedToStartPlaying;


	private void Awake()
	{
		if( !string.IsNullOrEmpty( audioID ) )
		{
			NotificationCenter.AddObserver( this, NotificationOnStartPlayingSounds, OnStartPlaying );
			NotificationCenter.AddObserver( this, NotifcationSoundFadeOut, OnFadeOutSound );
		}
	}


	private void OnEnable()
	{
		// resume playing if we were already told to play before being disabled
		if( notifiedToStartPlaying )
			OnStartPlaying( null );
	}


	private void OnDestroy()
	{
		if( !string.IsNullOrEmpty( audioID ) )
		{
			NotificationCenter.RemoveObserver( this, NotificationOnStartPlayingSounds, OnStartPlaying );
			NotificationCenter.RemoveObserver( this, NotifcationSoundFadeOut, OnFadeOutSound );
		}
	}


	private void OnStartPlaying( Notification notification )
	{
		// A null result is logged and returns early, so the distances are not applied and the flag
		// stays false.
		var audioObject = AudioController.Play( audioID, transform );
		if( audioObject == null )
		{
			Debug.Log( "No audioObject(NULL) found: " + audioID );
			return;
		}

		if( audioObject.primaryAudioSource != null )
		{
			audioObject.primaryAudioSource.minDistance = minDistance;
			audioObject.primaryAudioSource.maxDistance = maxDistance;
		}

		if( audioObject.secondaryAudioSource != null )
		{
			audioObject.secondaryAudioSource.minDistance = minDistance;
			audioObject.secondaryAudioSource.maxDistance = maxDistance;
		}

		notifiedToStartPlaying = true;
	}


	private void OnFadeOutSound( Notification notification )
	{
		if( !string.IsNullOrEmpty( audioID ) )
			AudioController.Stop( audioID, SOGameSettings.Instance.fadeOutTimeSFX );
	}


	/// <summary>
	/// Shows both ranges in the editor; a distance of zero or less draws no sphere.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		if( minDistance > 0f )
			Gizmos.DrawWireSphere( transform.position, minDistance );

		if( maxDistance > 0f )
			Gizmos.DrawWireSphere( transform.position, maxDistance );
	}
}
