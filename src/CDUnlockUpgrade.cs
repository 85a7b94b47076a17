/*
 * Marks each listed special index and then each listed bonus index as unlocked, not bought, in
 * PlayerValues, then fires the next action in the chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDUnlockUpgrade : TSBaseScript
{
    public List<int> specialUnlocks = new List<int>();
    public List<int> bonusUnlocks = new List<int>();
    public bool setUnlocked = true;

    public override void FireAction()
    {
        foreach (int index in specialUnlocks)
        {
            PlayerValues.SetSpecialUnlocked(index, true);
        }

        foreach (int index in bonusUnlocks)
        {
            PlayerValues.SetBonusUnlocked(index, true);
        }

        FireNext();
    }
}
