using UnityEngine;
using System.Collections;

/// <summary>
/// Placed in a cutscene level. On StartCutsceneNotification (from TSCutsceneProxy) it runs the
/// level's chain, whose last step, a TSNotifyCutsceneProxy, posts EndCutsceneNotification. Space
/// skips: the chain stops and the end is posted with "skipped" true.
/// </summary>
public class CutsceneProcessor : MonoBehaviour
{
	public const string StartCutsceneNotification = "NotificationStartCutscene";
	public const string EndCutsceneNotification = "NotificationEndCutscene";

	public TSBaseScript startScript;

	private bool isRunning = false;

	private void Awake()
	{
		NotificationCenter.AddObserver(this, StartCutsceneNotification, OnStartCutscene);
		NotificationCenter.AddObserver(this, EndCutsceneNotification, OnEndCutscene);
	}

	private void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, StartCutsceneNotification, OnStartCutscene);
		NotificationCenter.RemoveObserver(this, EndCutsceneNotification, OnEndCutscene);
	}

	private void OnStartCutscene(Notification notification)
	{
		isRunning = true;
		startScript.FireAction();
	}

	private void OnEndCutscene(Notification notification)
	{
		isRunning = false;
	}

	private void Update()
	{
		if (!isRunning || !Input.GetKeyDown(KeyCode.Space))
		{
			return;
		}

		// The chain's steps are this object's children; stopping their coroutines ends the chain.
		foreach (TSBaseScript step in GetComponentsInChildren<TSBaseScript>())
		{
			step.StopAllCoroutines();
		}

		Hashtable data = new Hashtable();
		data["skipped"] = true;
		NotificationCenter.PostNotification(EndCutsceneNotification, this, data);
	}
}
