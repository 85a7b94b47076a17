/*
 * Holds only a public notification name constant and no behaviour.
 */
using UnityEngine;

public class GoldCurrencyViewController : MonoBehaviour
{
	public const string NotificationCurrencyUpdated = "NotificationCurrencyUpdated";

}
