/*
 * Writes the game's version string, prefixed with "v ", into a label at start.
 */
using UnityEngine;

public class VersionViewController : FENRIREX.ViewController
{
	public UILabel versionLabel;

	void Start ()
	{
		versionLabel.text = "v " + SOGameSettings.Instance.VersionString;
	}
}
