/*
 * Marks the specials at indices 0 and 4 as bought, then fires the next scripted action.
 */
using UnityEngine;

public class CDUnlockHeavyAttack : TSBaseScript
{
    public bool enableHeavyAttack = false;

    public override void FireAction()
    {
        PlayerValues.SetSpecialBought(0, true);
        PlayerValues.SetSpecialBought(4, true);
        FireNext();
    }
}
