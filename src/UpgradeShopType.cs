/// <summary>
/// The shops that sell upgrades; NotificationOpenShop names one by its name.
/// </summary>
public enum UpgradeShopType
{
	Health,
	Stamina,
	SpecialAttacks
}
