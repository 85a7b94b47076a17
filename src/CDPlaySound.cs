/*
 * Plays the sound named by audioName, then fires the next action without waiting for the sound to
 * finish.
 */
using UnityEngine;


public class CDPlaySound : TSBaseScript
{
	public string audioName;


	public override void FireAction()
	{
		AudioController.Play( audioName );
		FireNext();
	}
}
