using UnityEngine;
using System.Collections;

/// <summary>
/// Moves the player camera onto this object when a "SwitchCamera" names it, and back otherwise.
/// </summary>
public class CDCameraCompent : MonoBehaviour
{
	private PlayerCamera playerCamera;
	private string notificationName = "SwitchCamera";
	
	void Awake ()
	{
		NotificationCenter.AddObserver (this, notificationName, null);
	}
	
	/// <summary>
	/// Waits for the player camera to exist; notifications arriving before then find it unset.
	/// </summary>
	IEnumerator Start ()
	{
		while(!Singleton<CharactersController>.Instance.playerCamera)
		{
			yield return new WaitForEndOfFrame ();
		}
		playerCamera = Singleton<CharactersController>.Instance.playerCamera;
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
		if(name == null || name != this.name)
		{
			// A name that no camera has, including empty, returns the camera to the player once it is
			// found; another camera's name is left to that camera.
			if(playerCamera && !System.Array.Exists(FindObjectsOfType<CDCameraCompent>(), camera => camera.name == name))
			{
				playerCamera.TransferCameraFromObject();
			}
		}
		else
		{		
			if(playerCamera)
			{
				playerCamera.TransferCameraToObject(this.transform);
			}
		}		
	}
}
