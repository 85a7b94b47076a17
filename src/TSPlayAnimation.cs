/*
 * Posts PlayAnimation with animationName under key 0, then continues the chain at once without
 * waiting.
 */
using UnityEngine;
using System.Collections;

public class TSPlayAnimation : TSBaseScript 
{
	public string animationName;
	
	private string notificationName = "PlayAnimation";
	
	public override void FireAction ()
	{
		Hashtable table = new Hashtable ();
		table[0] = animationName;
		NotificationCenter.PostNotification (notificationName, this, table);
		
		FireNext ();
	}
}
