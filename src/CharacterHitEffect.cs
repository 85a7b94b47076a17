/*
 * Flashes a character by driving the _Power float on each renderer found at Start along glowCurve,
 * then sets it to 0. Start must run before PlayHit; Die calls it by hand on an added copy.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Character/Character Hit Effect")]
public class CharacterHitEffect : MonoBehaviour
{
	public AnimationCurve glowCurve;

	private Renderer[] renderers;

	public void Start()
	{
		renderers = GetComponentsInChildren<Renderer>();
	}

	public void PlayHit()
	{
		StopCoroutine("PlayHitRoutine");
		StartCoroutine("PlayHitRoutine");
	}

	private IEnumerator PlayHitRoutine()
	{
		float startTime = Time.time;
		float endTime = Time.time + glowCurve[glowCurve.length - 1].time;

		while(Time.time < endTime)
		{
			float value = glowCurve.Evaluate(Time.time - startTime);

			foreach(Renderer r in renderers)
			{
				r.material.SetFloat("_Power", value);
			}

			yield return null;
		}

		foreach(Renderer r in renderers)
		{
			r.material.SetFloat("_Power", 0);
		}
	}
}
