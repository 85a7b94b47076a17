using UnityEngine;

/// <summary>
/// Armed guard. In a stealth patrol's search mode it looks out for the player and, once it has
/// found them, runs to capture them instead of fighting.
/// </summary>
[AddComponentMenu("Scripts/Character/Swordsman")]
public class Swordsman : NPC
{
	protected override void Awake()
	{
		base.Awake();

		Type = CharacterType.Swordsman;
	}

	public void StartSearchMode()
	{
		searchingPlayer = true;
		CharacterAnimator.SetBool(AnimatorHashes.searchingHash, true);
	}

	public void StopSearchMode()
	{
		searchingPlayer = false;
		playerFound = false;
		CharacterAnimator.SetBool(AnimatorHashes.searchingHash, false);
		CharacterAnimator.SetBool("foundPlayer", false);
	}
}
