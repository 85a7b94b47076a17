/*
 * Precomputes Animator parameter and state identifiers once, as static readonly integers, so
 * callers can pass ints to Animator setters and comparisons instead of strings. Each field is
 * Animator.StringToHash of a fixed string and is computed when the class is first accessed. If a
 * parameter is renamed in an animator controller but its string here is not, the hash points at no
 * parameter. Character uses conversationAnimationHash with SetInteger.
 */
using UnityEngine;

public static class AnimatorHashes 
{
	public static readonly int runHash = Animator.StringToHash ("run");
	public static readonly int walkHash = Animator.StringToHash ("walk");
	public static readonly int searchingHash = Animator.StringToHash ("searching");
	public static readonly int attackHash = Animator.StringToHash ("attack");
	public static readonly int idleValHash = Animator.StringToHash ("idleVal");
	public static readonly int runValHash = Animator.StringToHash ("runVal");
	public static readonly int knockedbackHash = Animator.StringToHash ("knockedback");
	public static readonly int sitHash = Animator.StringToHash ("sit");
	/// <summary>
	/// The field names do not always match the hashed strings: drinkHash hashes hasDrink, and the
	/// job fields below drop their prefix, with jobTalkingHash hashing idleTalking.
	/// </summary>
	public static readonly int drinkHash = Animator.StringToHash ("hasDrink");
	public static readonly int conversationAnimationHash = Animator.StringToHash ("conversationAnimation");
	public static readonly int fidgetHash = Animator.StringToHash ("fidget");

	public static readonly int equippingHash = Animator.StringToHash ("equipping");
	public static readonly int armedHash = Animator.StringToHash ("armed");
	public static readonly int heavyAttackHash = Animator.StringToHash ("heavyAttack");
	public static readonly int holdingAttackHash = Animator.StringToHash ("holdingAttack");

	/// <summary>
	/// Unlike the other fields, these two hash a full layer-and-state path, so they are meant for
	/// comparison with state hashes rather than for use as parameter names.
	/// </summary>
	public static readonly int baseLayerUnarmedRunHash = Animator.StringToHash("Base Layer.Unarmed_Run");
	public static readonly int baseLayerSwordRunHash = Animator.StringToHash("Base Layer.Sword_Run");

	public static readonly int exhaustedHash = Animator.StringToHash ("exhausted");
	public static readonly int nudgedHash = Animator.StringToHash ("nudged");

	public static readonly int turnIntensityHash = Animator.StringToHash ("turnIntensity");

	public static readonly int singingHash = Animator.StringToHash ("singing");

	public static readonly int jobShoutingHash = Animator.StringToHash ("shouting");
	public static readonly int jobCheeringHash = Animator.StringToHash ("cheering");
	public static readonly int jobHammeringHash = Animator.StringToHash ("hammering");
	public static readonly int jobSweepingHash = Animator.StringToHash ("sweeping");
	public static readonly int jobFatSweepingHash = Animator.StringToHash ("fatSweeping");
	public static readonly int jobSellingHash = Animator.StringToHash ("selling");
	public static readonly int jobTalkingHash = Animator.StringToHash ("idleTalking");
	public static readonly int jobAngryHash = Animator.StringToHash ("angry");
	public static readonly int jobAfraidHash = Animator.StringToHash ("afraid");
	public static readonly int jobScaredHash = Animator.StringToHash ("scared");
}
