/*
 * Resolves the player's sword attacks on top of PlayerCombatController. Start must run first,
 * because it initialises the base class and fetches the player that receives hit callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Character/Player/PlayerSwordController")]
public class PlayerSwordController : PlayerCombatController 
{
	Player player;

	public void Start()
	{
		isPlayer = true;
		Init();
		player = CharactersController.Instance.player;
	}

	public override void OnEnemyHit()
	{
		player.OnEnemyHit();
	}

	void OnDoDamage(int AttackType)
	{
		// AttackType is a 1-based index into quickSwordAttacks.
		if (player == null || player.data.quickSwordAttacks == null || AttackType > player.data.quickSwordAttacks.Count)
			return;

		SOPlayerData.QuickAttackData data = player.data.quickSwordAttacks[AttackType - 1];
		player.CurrentAttack = Player.AttackType.QuickAttack;

		Vector3 pos = transform.TransformPoint(data.spherePosition);
		Collider[] hitColliders = Physics.OverlapSphere(pos, data.range);

        // A second sphere 2 units higher, limited to the hit layer mask, is merged in; Contains
        // keeps a collider found by both spheres from being counted twice.
        Vector3 posEnemies = transform.TransformPoint(data.spherePosition + Vector3.up * 2.0f);
        Collider[] hitEnemies = Physics.OverlapSphere(posEnemies, data.range, player.data.playerHitLayerMask);

        List<Collider> aggregated = new List<Collider>(hitColliders);

        foreach (var collider in hitEnemies)
        {
            if (!aggregated.Contains(collider))
            {
                aggregated.Add(collider);
            }
        }

        hitColliders = aggregated.ToArray();

		shakeValues = data.hitShakeValues;
		float damage = data.damage;

		base.DoDamage(AttackType, damage, hitColliders, data.enemyHitAudioClipID);
	}

	void OnDoHeavyDamage(int AttackType)
	{
		int hits = 0;
		// Each division by 10 counts one hit: 312 becomes attack 3 with 2 hits, and 7 stays attack
		// 7 with 0 hits.
		while(AttackType >= 10)
		{
			hits++;
			AttackType /= 10;
		}
		
		base.DoHeavyDamage(AttackType, hits);
	}
}
