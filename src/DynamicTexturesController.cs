/*
 * Shows a texture on screen for a timed fade whenever NotificationShowTexture is posted.
 * OnShowTexture reads four positional entries from the notification data and starts
 * FadeTextureRoutine, which instantiates fadableTexturePrefab under this object, optionally
 * stretches it over the screen, drives its panel alpha from the curve for the curve's length and
 * then destroys it.
 */
using UnityEngine;
using System.Collections;

public class DynamicTexturesController : MonoBehaviour
{
	/// <summary>
	/// Must carry a UIPanel and a UITexture, both of which the routine uses.
	/// </summary>
	public GameObject fadableTexturePrefab;

	public void Awake ()
	{
		NotificationCenter.AddObserver (this, "NotificationShowTexture", OnShowTexture);
	}

	public void OnDestroy ()
	{
		NotificationCenter.RemoveObserver (this, "NotificationShowTexture", OnShowTexture);
	}

	private void OnShowTexture (Notification notification)
	{
		// Expects a curve at key 0, a texture at 1, an int depth at 2 and a bool stretch at 3;
		// data with fewer than four entries is ignored.
		if (notification == null || notification.Data == null || notification.Data.Count < 4) {
			return;
		}
		AnimationCurve curve = notification.Data [0] as AnimationCurve;
		Texture texture = notification.Data [1] as Texture;
		int displayDepth = (int)notification.Data [2];
		bool stretch = (bool)notification.Data [3];

		StartCoroutine (FadeTextureRoutine (curve, texture, displayDepth, stretch));
	}

	IEnumerator FadeTextureRoutine (AnimationCurve curve, Texture texture, int displayDepth, bool stretch)
	{
		GameObject fadableTextureObject = Instantiate (fadableTexturePrefab) as GameObject;

		if (stretch) {
			UIStretch uiStretch = fadableTextureObject.AddComponent<UIStretch> ();
			uiStretch.style = UIStretch.Style.Both;
		}

		fadableTextureObject.layer = LayerMask.NameToLayer ("NGUI");
		fadableTextureObject.transform.parent = transform;
		// displayDepth sets both the local z position and the widget depth.
		fadableTextureObject.transform.localPosition = new Vector3 (0, 0, displayDepth);
		UIPanel panel = fadableTextureObject.GetComponent<UIPanel> ();
		UITexture uiTexture = fadableTextureObject.GetComponent<UITexture> ();
		uiTexture.mainTexture = texture;
		uiTexture.MakePixelPerfect ();
		uiTexture.depth = displayDepth;

		float startTime = Time.time;
		// The fade lasts until the curve's last key time; a last key at 2.5 gives 2.5 seconds.
		float endTime = Time.time + curve [curve.length - 1].time;

		while (Time.time < endTime) {
			// The curve value, sampled at the elapsed time, is used directly as the panel alpha.
			panel.alpha = curve.Evaluate (Time.time - startTime);
			yield return null;
		}

		yield return new WaitForEndOfFrame ();
		Destroy (fadableTextureObject);
	}
}
