/*
 * Shows how many TreasureChest objects in the scene are opened out of the total, as
 * "opened/total", counted again each time the component is enabled.
 */
using UnityEngine;
using System.Linq;

public class TreasureChestCounter : MonoBehaviour
{
	public UILabel treasureCountLabel;

	void OnEnable()
	{
		this.UpdateTreasureChestCount();
	}

	void UpdateTreasureChestCount()
	{
		TreasureChest[] chests = (TreasureChest[])(FindObjectsOfType(typeof(TreasureChest)));
		string count = string.Format("{0}/{1}", chests.Where(t => t.isOpened).Count(), chests.Length);
		treasureCountLabel.text = count;
	}
}
