using UnityEngine;
using System.Collections;

/// <summary>
/// Marks a character the player can trade with; the cursor offers the shop on it while canTrade
/// is set, and the player's Use inside its use radius opens the shop of its type.
/// </summary>
[AddComponentMenu("Scripts/Character/Shopkeeper")]
public class Shopkeeper : MonoBehaviour
{
	public bool canTrade = true;
	public UpgradeShopType shopType;

	private void Start()
	{
		GetComponentInChildren<PlayerUseRadiusInformer>().SetOnUseAction(OpenShop);
	}

	private void OpenShop()
	{
		if (canTrade)
		{
			Hashtable data = new Hashtable();
			data["shopType"] = shopType.ToString();
			NotificationCenter.PostNotification("NotificationOpenShop", this, data);
		}
	}
}
