using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Added to a dead character's hips by Character.Die: once the ragdoll has had its time to fall,
/// its bodies stop and its colliders go off.
/// </summary>
public class RagDollDisabler : MonoBehaviour
{
	public void StartDisablerTimer(float seconds, List<Collider> colliders)
	{
		StartCoroutine(DisablerRoutine(seconds, colliders));
	}

	private IEnumerator DisablerRoutine(float seconds, List<Collider> colliders)
	{
		yield return new WaitForSeconds(seconds);

		foreach(Collider col in colliders)
		{
			col.rigidbody.isKinematic = true;
			col.rigidbody.detectCollisions = false;
			col.enabled = false;
		}
	}
}
