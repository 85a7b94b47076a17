/*
 * Posts a localized message, plus an audio name under key 1 when one is set, then continues the
 * chain after waitTime seconds of scaled time.
 */
using UnityEngine;
using System.Collections;

public class TSShowMessage : TSBaseScript
{
	public float waitTime;
	public string message_key = string.Empty;
	public string messageAudio = string.Empty;
	
	public override void FireAction ()
	{
		Hashtable table = new Hashtable ();
		

		string message = Singleton<TSLocalization>.Instance.GetTranslation(message_key);
		table[0] = message;
		// With no audio, key 1 is left out rather than stored empty.
		if(!string.IsNullOrEmpty(messageAudio))
		{
			table[1] = messageAudio;
		}
		
		NotificationCenter.PostNotification ("NotificationShowTitlesMessage", this, table );	
		
		StartCoroutine (WaitRoutine ());	
	}	
	
	 IEnumerator WaitRoutine ()
	{
		yield return new WaitForSeconds (waitTime);
		FireNext ();
	}
}
