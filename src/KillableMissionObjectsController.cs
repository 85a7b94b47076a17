/*
 * Counts the KillableMissionObject components beneath it, inactive ones included. It posts
 * ObjectsCounter with counterName under key 0 once all of them have reported being killed, or
 * right away if there are none. Each started controller is also added to a shared list that
 * GetActivatedControllers returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillableMissionObjectsController : MonoBehaviour
{
	public const string NotificationObjectsCounter = "ObjectsCounter";
	
	public string counterName;
	private int   count;

	public bool IsTriggered()
	{
		return count <= 0;
	}

	public void Start ()
	{
		KillableMissionObjectsControllerManager.Instance.activatedControllers.Add(this);
		
		KillableMissionObject[] objects = GetComponentsInChildren<KillableMissionObject>( true );
		foreach (KillableMissionObject missionObject in objects)
		{
			// Assignment, not +=, so each object reports to a single controller; an object under
			// two nested controllers reports to whichever Start ran last.
			missionObject.OnObjectKilled = OnObjectKilled;
		}
		count = objects.Length;
		
		if ( count == 0 )
		{
			Hashtable table = new Hashtable ();
			table[0] = counterName;
			NotificationCenter.PostNotification(NotificationObjectsCounter, this, table );
		}
	}

	public void OnObjectKilled ()
	{
		--count;
		// Example: with 3 objects, the third report takes count to 0 and posts the notification.
		if (count < 1)
		{
			Hashtable table = new Hashtable ();
			table[0] = counterName;
			NotificationCenter.PostNotification(NotificationObjectsCounter, this, table );
		}
	}
	
	private class KillableMissionObjectsControllerManager : Singleton< KillableMissionObjectsControllerManager > 
	{
		public List<KillableMissionObjectsController> activatedControllers = new List<KillableMissionObjectsController>();	
	}
	
	public static List<KillableMissionObjectsController> GetActivatedControllers()
	{
		return KillableMissionObjectsControllerManager.Instance.activatedControllers;
	}
}
