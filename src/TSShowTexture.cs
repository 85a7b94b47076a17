/*
 * Posts ShowTexture with curve, texture, depth and stretch flag under keys 0 to 3, then continues
 * the chain at once or after the curve's last key time.
 */
using UnityEngine;
using System.Collections;

public class TSShowTexture : TSBaseScript
{
	public const string NotificationShowTexture = "NotificationShowTexture";
	
	public AnimationCurve fadeCurve;
	public Texture fadeTexture;
	public bool stretch;
	public int displayDepth;
	
	public bool waitForFinished = true;
	
	public override void FireAction ()
	{
		Hashtable table = new Hashtable ();
		table[0] = fadeCurve;
		table[1] = fadeTexture;
		table[2] = displayDepth;
		table[3] = this.stretch;
	
		
		NotificationCenter.PostNotification (NotificationShowTexture, this, table );
		
		StartCoroutine (WaitRoutine () );
	}
	
	IEnumerator WaitRoutine ()
	{
		if(waitForFinished)
		{
			 // The last key's time is taken as the display length; a curve with no keys throws
			 // here.
			 yield return new WaitForSeconds (fadeCurve.keys[fadeCurve.keys.Length -1].time);
			FireNext ();
		}
		else
		{
			FireNext ();
		}
	}
}
