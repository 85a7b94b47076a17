/*
 * Removes a dead object when NotificationCleanScene arrives, registering on Start and
 * unregistering on destroy; it is either destroyed at once or sinks its renderers every frame for
 * ten seconds first.
 */
using UnityEngine;
using System.Collections;

public class DeadObject : MonoBehaviour {
	
	public Vector3 sink = new Vector3(0, -0.01f, 0);

	private void Start()
	{
		NotificationCenter.AddObserver(this, "NotificationCleanScene", OnCleanScene);
	}
	
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "NotificationCleanScene", OnCleanScene);
	}

	void OnCleanScene(Notification notification)
	{
		// The notification data must hold a bool under cleanInstantly, or the cast throws.
		bool cleanInstantly = (bool) notification.Data["cleanInstantly"];

		if (cleanInstantly)
		{
			Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject, 10f);
			StartCoroutine(SinkRoutine());
		}
	}
	
	IEnumerator SinkRoutine()
	{
		var allRenderers = GetComponentsInChildren<Renderer>();
		while(gameObject.activeSelf)
		{
			foreach(var renderer in allRenderers)
			{
				renderer.transform.position += sink;
			}
			yield return 0;
		}
	}
}
