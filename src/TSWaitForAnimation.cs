using UnityEngine;

/// <summary>
/// Continues the chain when an "AnimationDone" carrying this clip name arrives; other clips are
/// ignored.
/// </summary>
public class TSWaitForAnimation : TSBaseScript 
{
	public string animationName;
	
	private string notificationDoneName = "AnimationDone";
	
	public override void FireAction ()
	{
		// Listens only from this point, so a clip that finished earlier is never seen.
		NotificationCenter.AddObserver (this, notificationDoneName,null);
	}
	
	void OnDestroy ()
	{
		NotificationCenter.RemoveObserver (this, notificationDoneName, null);
	}
	
	void AnimationDone (Notification notification)
	{
		// Check invalid notification 
		if(notification.Data == null || notification.Data.Count == 0)
			return;
		
		string playAnimation = notification.Data [0] as string;
		if(playAnimation != animationName)
			return;
		
		// Listens no more, so a later end of the same clip does not continue the chain again.
		NotificationCenter.RemoveObserver (this, notificationDoneName, null);
		FireNext();
	}
}
