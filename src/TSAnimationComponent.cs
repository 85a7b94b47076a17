/*
 * Plays a clip on this object's legacy Animation component when a PlayAnimation notification names
 * it. Once the clip stops, it posts AnimationDone with the clip name under key 0. Every such
 * component hears each request, but Play returns false for a clip it lacks, so only holders of the
 * clip respond.
 */
using UnityEngine;
using System.Collections;

public class TSAnimationComponent : MonoBehaviour 
{
	private string notificationName = "PlayAnimation";
	private string notificationDoneName = "AnimationDone";
	
	void Awake ()
	{
		if(!animation)
			return;
		
		animation.playAutomatically = false;
		NotificationCenter.AddObserver (this, notificationName, null);
	}	
	void OnDestroy ()
	{
		NotificationCenter.RemoveObserver (this, notificationName, null);
	}
	
	void PlayAnimation (Notification notification)
	{
		if(!animation)
		{
			Debug.LogError(string.Format ("There is no animation component on game object: {0}", this.name));
			return;
		}
		
		// Check invalid notification 
		if(notification.Data == null || notification.Data.Count == 0)
			return;
		
		string playAnimation = notification.Data [0] as string;
		if(playAnimation == null)
			return;
		
		if(animation.Play (playAnimation))
		{
			StartCoroutine ( CheckIfDone (playAnimation) );
		}
	}
	
	IEnumerator CheckIfDone(string playAnimation)
	{
		while ( animation.IsPlaying(playAnimation) )
		{
			// Polled at each frame end; the done notice also goes out if the clip is stopped or
			// replaced early.
			yield return new WaitForEndOfFrame ();
		}		
		
		Hashtable table = new Hashtable ();
		table[0] = playAnimation;
		NotificationCenter.PostNotification (notificationDoneName, this, table);
	}
}
