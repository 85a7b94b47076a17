/*
 * Draws a line of text near the bottom of the screen until waitingTime passes or Space is held,
 * whichever comes first, then continues the chain.
 */
using UnityEngine;
using System.Collections;

public class TSShowSimpleText : TSBaseScript
{
	public string messages;
	public float waitingTime;
	
	bool showMessages;
	
	public override void FireAction ()
	{
		showMessages = true;
		StartCoroutine (Timer ());
		StartCoroutine (InputCheck ());
	}
	
	IEnumerator Timer ()
	{
		yield return new WaitForSeconds(waitingTime);
		showMessages = false;
	} 
	
	IEnumerator InputCheck ()
	{
		while(showMessages)
		{
			// GetKey reports a held key, so Space still held from an earlier step ends the text at
			// once.
			if(Input.GetKey (KeyCode.Space))
				break;

			yield return new WaitForEndOfFrame ();
		}
		
		showMessages = false;
		FireNext ();
	} 
	
	void OnGUI ()
	{
		if(!showMessages)
			return;
		
		GUI.Label( new Rect(20, Screen.height - 40, Screen.width - 40, 20), messages );
	}
}
