/*
 * Posts SwitchCamera with cameraName, or, when setMainCamera is set, returns the camera to the
 * player and posts an empty name, which makes CDHideSwitchCamera show its children again. The
 * chain continues at once.
 */
using UnityEngine;
using System.Collections;

public class TSSwitchCamera : TSBaseScript 
{
	public bool setMainCamera;
	public string cameraName;
	private string notificationName = "SwitchCamera";

	
	public override void FireAction ()
	{		
		if(setMainCamera)
		{
			if(Singleton<CharactersController>.Instance.playerCamera)
			{
				Singleton<CharactersController>.Instance.playerCamera.TransferCameraFromObject();
			}
			
			Hashtable table = new Hashtable ();
			table [0] = string.Empty;
			NotificationCenter.PostNotification (notificationName, this, table);
		}
		else
		{
			Hashtable table = new Hashtable ();
			table [0] = cameraName;
			NotificationCenter.PostNotification (notificationName, this, table );
		}
		
		FireNext();	
	}	
}
