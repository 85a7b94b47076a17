/*
 * Asset storing two fire damage tuning values, defaulting to 5 and 0.5.
 */
using UnityEngine;

[System.Serializable]
public class SOFireDamage : ScriptableObject 
{
    public float damage = 5f;
    public float dealDamageTime = 0.5f;
}
