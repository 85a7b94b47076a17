using UnityEngine;

/// <summary>
/// Where a character is between its animation and its ragdoll; the stand-up animation's
/// OnStandUpDone event (Character) sets it back to animated.
/// </summary>
public class RagdollHelper : MonoBehaviour
{
	public enum RagdollState
	{
		animated,
		ragdolled,
		blendToAnim
	}

	public RagdollState state = RagdollState.animated;
}
