/*
 * Marks each index in the special list and then each index in the bonus list as bought in
 * PlayerValues, then fires the next scripted action.
 */
using UnityEngine;
using System.Collections.Generic;

public class CDBoughtUpgrade : TSBaseScript
{
    public List<int> specialUnlocks = new List<int>();
    public List<int> bonusUnlocks = new List<int>();
    public bool setBought = true;

    public override void FireAction()
    {
        foreach (int index in specialUnlocks)
        {
            PlayerValues.SetSpecialBought(index, true);
        }

        foreach (int index in bonusUnlocks)
        {
            PlayerValues.SetBonusBought(index, true);
        }

        FireNext();
    }
}
