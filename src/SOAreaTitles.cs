/*
 * Stores area title entries, each listing scene names, and turns a level name into an area key by
 * checking its prefix.
 */
using UnityEngine;

[System.Serializable]
public class SOAreaTitles : ScriptableObject
{
	[System.Serializable]
	public class AreaTitle
	{
		public string[] Scenes;
	}
	public AreaTitle[] AreaTitles = new AreaTitle[0];
	
	/// <summary>
	/// Prefixes are matched case-sensitively, so a name such as Crossroads_ plus any suffix returns
	/// crossroads; a name with no listed prefix logs an error and returns an empty string.
	/// </summary>
	internal static string GetKey(string levelName)
	{
		if (levelName.StartsWith("Piers_Farm_"))
		{
			return "piersfarm";
		}
		else if (levelName.StartsWith("Arum_"))
		{
			return "arum";
		}
		else if (levelName.StartsWith("Road_To_Arum_"))
		{
			return "roadtoarum";
		}
		else if (levelName.StartsWith("Crossroads_"))
		{
			return "crossroads";
		}
		else if (levelName.StartsWith("Road_To_Kimswerd_"))
		{
			return "roadtokimswerd";
		}
		else if (levelName.StartsWith("Kimswerd_"))
		{
			return "kimswerd";
		}
		Debug.LogError("Something went horribly wrong!");
		return string.Empty;
	}
}
