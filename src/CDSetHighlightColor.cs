using UnityEngine;
using System.Collections;

/// <summary>
/// Sets the highlight colours of a named object in the loaded level and continues at once.
/// </summary>
public class CDSetHighlightColor : TSBaseScript 
{
	public const string NotificationSetHighlightColor = "NotificationSetHighlightColor";
	
	public string objectName;
	public Color mouseOverColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color enterTriggerColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	
	public override void FireAction()
	{
		Hashtable notificationTable = new Hashtable();
		
		// Listeners compare it with "level_object" made from their own name, the form MissionObject
		// uses for its identifier (not their suffixed state identifier).
		string targetName = string.Format("{0}_{1}", LevelLoader.LoadedLevelName, objectName);
		notificationTable["name"] = targetName;
		notificationTable["mouseOverColor"] = mouseOverColor;
		notificationTable["enterTriggerColor"] = enterTriggerColor;
		
		NotificationCenter.PostNotification(NotificationSetHighlightColor, this, notificationTable);
		
		FireNext ();
	}
}
