/*
 * Opens a fixed web page in the default browser from a click handler.
 */
using UnityEngine;
using FENRIREX;

public class FacebookViewController : ViewController
{
	public void btn_facebook_OnClick()
	{
		Application.OpenURL("https://www.facebook.com/examplegamepage");
	}
}
