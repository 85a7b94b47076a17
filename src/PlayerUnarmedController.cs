/*
 * Resolves the player's fist attacks on top of PlayerCombatController. Start must run first,
 * because it initialises the base class and fetches the player that receives hit callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Character/Player/PlayerUnarmedController")]
public class PlayerUnarmedController : PlayerCombatController {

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
		// AttackType is a 1-based index into quickFistAttacks.
		if (player == null || player.data.quickFistAttacks == null || AttackType > player.data.quickFistAttacks.Count)
			return;

		SOPlayerData.QuickAttackData data = player.data.quickFistAttacks[AttackType-1];
		player.CurrentAttack = Player.AttackType.QuickAttack;
		
		Vector3 pos = transform.TransformPoint(data.spherePosition);
		Collider[] hitColliders = Physics.OverlapSphere(pos, data.range, player.data.playerHitLayerMask);

        // A second sphere 2 units higher, this one without a layer mask, is merged in; Contains
        // keeps a collider found by both spheres from being counted twice.
        Vector3 posEnemies = transform.TransformPoint(data.spherePosition + Vector3.up * 2.0f);
        Collider[] hitEnemies = Physics.OverlapSphere(posEnemies, data.range);

        List<Collider> aggregated = new List<Collider>(hitColliders);

        foreach (var collider in hitEnemies)
        {
            if(!aggregated.Contains(collider))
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
