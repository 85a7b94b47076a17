/*
 * Copies the inspector flag into the quick attack unlock state, so leaving it false locks the
 * attack, then fires the next action.
 */
using UnityEngine;

public class CDUnlockQuickAttack : TSBaseScript
{
    public bool enableQuickAttack = false;

    public override void FireAction()
    {
        PlayerValues.QuickAttackUnlocked = enableQuickAttack;
        FireNext();
    }
}
