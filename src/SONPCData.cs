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
}
