/*
 * The sword combat component that SetWeapon adds to an armed Wyerd. OnDoDamage collects colliders
 * within 0.8 units of a point 1 up and 1 ahead in local space. It hands them to DoDamage with the
 * Wyerd's current attack damage and the sword impact sound; a heavy-damage call only logs an
 * error.
 */
using UnityEngine;

public class WyerdSwordController : PlayerCombatController
{
    private Wyerd wyerd;

    public void Awake()
    {
        Init();
        wyerd = GetComponent<Wyerd>();
    }

    private void OnDoDamage(int AttackType)
    {
        Vector3 attackPosition = transform.TransformPoint(0, 1, 1);
        Collider[] targets = Physics.OverlapSphere(attackPosition, 0.8f);

        DoDamage(AttackType, wyerd.data.attackDamage, targets, "PlayerSwordAttackImpact");
    }

    private void OnDoHeavyDamage()
    {        
        Debug.LogError("Wyerd should not have a special attack!");
    }

    public override void OnEnemyHit()
    {
    }
}
