/*
 * Shows the current level's title in a child label, fading it in after a one-second delay and out
 * again after displayTime seconds; levels not listed in scenes show nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneTitle : MonoBehaviour
{
	[HideInInspector]
	public List<SceneTitleInfo> scenes;

	public float displayTime = 3f;

	IEnumerator Start ()
	{
		string sceneTitle = GetSceneTitle ();
		if (!string.IsNullOrEmpty (sceneTitle)) {
			UILabel label = this.GetComponentInChildren<UILabel> ();
			if (label != null) {
				label.text = sceneTitle;
				yield return new WaitForSeconds (1f);
				// Fades the whole object in over 0.33 seconds to full alpha.
				TweenAlpha.Begin (this.gameObject, 0.33f, 1f);
				yield return new WaitForSeconds (displayTime);
				TweenAlpha.Begin (this.gameObject, 0.33f, 0f);
			}
		}
	}

	/// <summary>
	/// Returns the first matching entry's title, or an empty string when none matches, which skips
	/// the display.
	/// </summary>
	string GetSceneTitle ()
	{
		string scene = LevelLoader.LoadedLevelName;

		foreach (SceneTitleInfo sceneInfo in scenes) {
			if (sceneInfo.sceneName == scene) {
				return sceneInfo.sceneTitle;
			}
		}

		return string.Empty;
	}
}

[System.Serializable]
public class SceneTitleInfo
{
	public string sceneName;
	public string sceneTitle;
}
