/*
 * Holds a script chain until the player presses use while inside a named trigger volume.
 * FireAction only subscribes to the enter, exit and use-input notifications. Enter and exit set
 * and clear a flag. The first use press with the flag set unsubscribes all three and continues
 * with the next script.
 */
using UnityEngine;

public class CDUseKeyContinueTrigger : TSBaseScript 
{
	public string triggerName;
	public string sceneName;

	private string notificationNameEnter;
	private string notificationNameExit;
	
	private bool enableUseKey;
	
	void Awake ()
	{
		enableUseKey = false;
		// The names read TSTrigger_scene_trigger_Enter and _Exit and are built from the inspector
		// values in Awake, so later changes to sceneName or triggerName are not picked up.
		notificationNameEnter = string.Format("TSTrigger_{0}_{1}_{2}", sceneName, triggerName,TSTriggerNotification.TriggerType.Enter.ToString());
		notificationNameExit = string.Format("TSTrigger_{0}_{1}_{2}", sceneName, triggerName, TSTriggerNotification.TriggerType.Exit.ToString());
	}
	
	void OnDestroy ()
	{
		NotificationCenter.RemoveObserver (this, notificationNameEnter, TriggerEnter);
		NotificationCenter.RemoveObserver (this, notificationNameExit, TriggerExit);
		NotificationCenter.RemoveObserver (this, "NotificationUseInput", OnUsePressed);
	}
	
	public override void FireAction ()
	{
		NotificationCenter.AddObserver (this, notificationNameEnter, TriggerEnter);
		NotificationCenter.AddObserver (this, notificationNameExit, TriggerExit);
		NotificationCenter.AddObserver (this, "NotificationUseInput", OnUsePressed);
	}
	
	void TriggerEnter(Notification notification)
	{
		enableUseKey = true;
	}
	
	void TriggerExit(Notification notification)
	{
		enableUseKey = false;
	}
	
	void OnUsePressed(Notification notification)
	{
		// A press before any enter notification, or after leaving the volume, is ignored.
		if(enableUseKey)
		{
			enableUseKey = false;
			NotificationCenter.RemoveObserver (this, notificationNameEnter, TriggerEnter);
			NotificationCenter.RemoveObserver (this, notificationNameExit, TriggerExit);
			NotificationCenter.RemoveObserver (this, "NotificationUseInput", OnUsePressed);

			FireNext();
		}
	}
}
