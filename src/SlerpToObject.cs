using UnityEngine;
using System.Collections;

/// <summary>
/// Eases its object to the target's position and rotation over duration seconds, then posts
/// "NotificationSlerpObjectFinished".
/// </summary>
public class SlerpToObject : MonoBehaviour
{
	public Transform target;
	public float duration = 1.0f;

	public void StartSlerp()
	{
		StopAllCoroutines();
		StartCoroutine(Slerp());
	}

	private IEnumerator Slerp()
	{
		Vector3 startPosition = transform.position;
		Quaternion startRotation = transform.rotation;
		for (float time = 0.0f; time < duration; time += Time.deltaTime)
		{
			// Smoothstep: slow at both ends.
			float t = time / duration;
			t = t * t * (3.0f - 2.0f * t);
			transform.position = Vector3.Lerp(startPosition, target.position, t);
			transform.rotation = Quaternion.Slerp(startRotation, target.rotation, t);
			yield return null;
		}

		transform.position = target.position;
		transform.rotation = target.rotation;
		NotificationCenter.PostNotification("NotificationSlerpObjectFinished", this);
	}
}
