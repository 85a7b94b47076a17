using UnityEngine;
using System.Collections;

/// <summary>
/// Hit reaction of a character that survives a blow: plays the "knockedback" animation and keeps
/// it stunned for stunTime; a new hit starts the stun again.
/// </summary>
public class NPCKnockback : MonoBehaviour
{
	public float stunTime = 0.5f;

	public bool IsStunned { get; private set; }

	public void Knockback()
	{
		StopCoroutine("KnockbackRoutine");
		StartCoroutine("KnockbackRoutine");
	}

	private IEnumerator KnockbackRoutine()
	{
		Animator animator = GetComponent<Animator>();

		IsStunned = true;
		animator.SetBool(AnimatorHashes.knockedbackHash, true);

		yield return new WaitForSeconds(stunTime);

		animator.SetBool(AnimatorHashes.knockedbackHash, false);
		IsStunned = false;
	}
}
