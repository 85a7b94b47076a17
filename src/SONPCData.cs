using UnityEngine;

/// <summary>
/// Tuning shared by the NPCs: how far they see, reach and hit, and how often.
/// </summary>
[System.Serializable]
public class SONPCData : ScriptableObject
{
	public float viewRange = 10.0f;
	public float attackRange = 1.5f;
	public float attackDamage = 10.0f;
	public float attackCoolDown = 1.0f;

	/// <summary>
	/// Width in degrees of the cone in front of the NPC in which it sees its enemy well enough to
	/// strike; 120 means up to 60 degrees either side of its facing.
	/// </summary>
	public float visualRange = 120.0f;

	/// <summary>
	/// Distance up to which an NPC chases its enemy before it gives up.
	/// </summary>
	public float persuitRange = 20.0f;

	public float walkSpeed = 1.5f;
	public float runSpeed = 4.0f;
}
