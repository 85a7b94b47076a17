using UnityEngine;

/// <summary>
/// Marks a character the player can trade with; the cursor offers the shop on it while canTrade
/// is set.
/// </summary>
[AddComponentMenu("Scripts/Character/Shopkeeper")]
public class Shopkeeper : MonoBehaviour
{
	public bool canTrade = true;
}
