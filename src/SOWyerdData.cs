/*
 * Serializable tuning data for the Wyerd. It holds highlight colors for its enemy and ally states,
 * impact force directions, and fist and sword damage and range; SetWeapon copies one of these
 * pairs into the shared NPC data.
 */
using UnityEngine;

[System.Serializable]
public class SOWyerdData : SONPCData
{
    public Color enemyHighlightColor;    
    public Color allyHighlightColor;        

    public Vector3 swordImpactForceDirection;
    public Vector3 fistImpactForceDirection;

    public float fistAttackDamage = 10.0f;
    public float swordAttackDamage = 15.0f;

    public float fistAttackRange = 1.5f;
    public float swordAttackRange = 3;     
}
