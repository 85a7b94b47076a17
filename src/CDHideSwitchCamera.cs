/*
 * Hides every object below this one while a camera switch names a camera, and shows them again
 * when the switch carries a null or empty name, which TSSwitchCamera posts on returning to the
 * player camera.
 */
using UnityEngine;

public class CDHideSwitchCamera : MonoBehaviour
{
	private Transform[] childeren;
	private string notificationName = "SwitchCamera";
	
	void Awake ()
	{
		NotificationCenter.AddObserver (this, notificationName, null);
		// Gathered once, so only children active at this moment are toggled later; the array also
		// holds this transform, which EnabledChilderen skips.
		childeren = GetComponentsInChildren<Transform>(  );
	}
	
	void OnDestroy ()
	{
		NotificationCenter.RemoveObserver (this, notificationName, null);
	}

	void SwitchCamera (Notification notification)
	{
		// Check invalid notification 
		if(notification.Data == null || notification.Data.Count == 0)
			return;		
		
		string name = notification.Data [0] as string;
		if(name == null || name == string.Empty)
		{
			EnabledChilderen(true);
		}
		else
		{		
			EnabledChilderen(false);
		}		
	}
	
	void EnabledChilderen (bool enabled)
	{
		foreach(Transform t in childeren)
		{
			if(t != this.transform)
				t.gameObject.SetActive (enabled);
		}
	}
}
