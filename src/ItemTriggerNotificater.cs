/*
 * Posts an item pickup notification whose data holds this GameObject's name under the key
 * "ItemTriggerNotificater". ItemTrigger calls it on its parent.
 */
using UnityEngine;
using System.Collections;

public class ItemTriggerNotificater : MonoBehaviour {
	
	public const string NotificationItemPickUp   = "NotificationItemPickUp";
	
	public void PostItemTriggerNotification(){
		
		Hashtable notificationData = new Hashtable();
		notificationData["ItemTriggerNotificater"] = name;
		
		
		NotificationCenter.PostNotification(NotificationItemPickUp ,this , notificationData);
	}
	
}
