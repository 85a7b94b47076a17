/*
 * Holds the player's tuning data as a ScriptableObject asset: health and stamina limits and
 * regeneration times, upgrade entries, and per-attack data for fist and sword quick and special
 * attacks. The sword and fist controllers index the quick attack lists by 1-based attack number
 * and read the position, radius, damage, shake values and audio ID of each entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SOPlayerData : ScriptableObject {

	/// <summary>
	/// Layer mask applied to one of the two overlap spheres in each quick attack.
	/// </summary>
	public LayerMask playerHitLayerMask;
	//Amount of Health the Player is starting with
	public float maxHealth0 = 100.0f;
	
	public float regenerateHealthAfterLastHitTime = 5.0f;
	
	public float fullHealthRegenerationTime = 10.0f;

	//Amount of Stamina the player is starting with
	public float maxStamina0 = 100.0f;

	public float staminaOnHit = 3.0f;
	public float swordStaminaOnHit = 3.0f;
	
	//Time to regenerate/deplate full stamina
	public float fullStaminaRegenerationTime = 10.0f;
	
	//Percentage of Health Player has to be on to not be EXHAUSTED anymore
	public float exhaustedHealtLevel = 20.0f;

	public Texture noSwordIcon;

	//the range of regular attacks
	public float attackRange = 2.0f;

	//the maximum range of special attacks
	public float maxSpecialAttackRange = 50.0f;

	[Serializable]
	public class UpgradeData
	{
		public string name;
		public float newMaxValue;
		public int cost;
	}
	public float maxDamage = 400f;
	public float maxStamina = 100.0f;
	public List<UpgradeData> upgrades = new List<UpgradeData>();

	[Serializable]
	public class QuickAttackData
	{
		public string name = string.Empty;
		public float damage = 5.0f;
		public float range = 2.0f;
		public float attackAngle = 30.0f;
		public Vector3 impactForceDirection = Vector3.forward;
		/// <summary>
		/// Assigned to the combat controller's shakeValues on each quick attack before damage is
		/// dealt.
		/// </summary>
		public float[] hitShakeValues = new float[] {0.05f, 4.0f, 0.3f};
		public string enemyHitAudioClipID = string.Empty;
		/// <summary>
		/// Local to the attacker and converted with TransformPoint; the default sits 1 up and 1
		/// ahead, and range is the radius of the sphere placed here.
		/// </summary>
		public Vector3 spherePosition = new Vector3( 0.0f, 1.0f, 1.0f);
	}

	[Serializable]
	public class SpecialAttackData
	{
		[Serializable]
		public class AttackPhase
		{
			public float damage = 250.0f;
			public float range = 3.0f;
			public float attackAngle = 30.0f;
			public Vector3 impactForceDirection = Vector3.forward;
			public float[] hitShakeValues = new float[]{0.3f, 4.0f, 0.3f};
			public string enemyHitAudioClipID = "PlayerHeavyAttackImpact_1";
			public Vector3 spherePosition = new Vector3(0.0f, 0.0f, 0.0f);
		}

		public string name = string.Empty;
		public float staminaCost = 30.0f;
		public List<AttackPhase> phases = new List<AttackPhase>();
		public int heavyAttackIndex;
		public int price;
		public int range;
		public Texture hudTexture;
	}

	/// <summary>
	/// Entry 0 serves attack 1, since the controllers read index AttackType - 1.
	/// </summary>
	public List<QuickAttackData> quickFistAttacks = new List<QuickAttackData>();
	public List<QuickAttackData> quickSwordAttacks = new List<QuickAttackData>();

	public List<SpecialAttackData> specialFistAttacks = new List<SpecialAttackData>();
	public List<SpecialAttackData> specialSwordAttacks = new List<SpecialAttackData>();

	public float mouseRotateSpeed = 12.0f;
	public float controllerRotateSpeed = 5.0f;
}
