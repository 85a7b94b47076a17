using UnityEngine;

/// <summary>
/// HUD icons of the special attacks at hand: the selected weapon's and the other weapon's. The
/// other one shows the player's no-sword icon while the sword has no special attack to offer.
/// </summary>
public class SelectedWeaponViewController : MonoBehaviour
{
	public const string NotificationUpdateWeaponTextures = "NotificationUpdateWeaponTextures";

	public UITexture primaryTexture;
	public UITexture secondaryTexture;

	void Awake()
	{
		NotificationCenter.AddObserver(this, NotificationUpdateWeaponTextures, UpdateWeaponTextures);
		NotificationCenter.AddObserver(this, PlayerValues.NotificationSwordSelectedChanged, UpdateWeaponTextures);
		NotificationCenter.AddObserver(this, PlayerValues.NotificationSelectedSpecialFistAttackChanged, UpdateWeaponTextures);
		NotificationCenter.AddObserver(this, PlayerValues.NotificationSelectedSpecialSwordAttackChanged, UpdateWeaponTextures);
	}

	void Start()
	{
		UpdateWeaponTextures(null);
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, NotificationUpdateWeaponTextures, UpdateWeaponTextures);
		NotificationCenter.RemoveObserver(this, PlayerValues.NotificationSwordSelectedChanged, UpdateWeaponTextures);
		NotificationCenter.RemoveObserver(this, PlayerValues.NotificationSelectedSpecialFistAttackChanged, UpdateWeaponTextures);
		NotificationCenter.RemoveObserver(this, PlayerValues.NotificationSelectedSpecialSwordAttackChanged, UpdateWeaponTextures);
	}

	/// <summary>
	/// Does nothing until the player exists.
	/// </summary>
	void UpdateWeaponTextures(Notification notification)
	{
		Player player = Singleton<CharactersController>.Instance.player;
		if (player == null)
		{
			return;
		}

		SOPlayerData.SpecialAttackData primary = player.SelectedPrimarySpecialAttack;
		SOPlayerData.SpecialAttackData secondary = player.SelectedSecondarySpecialAttack;
		primaryTexture.mainTexture = primary != null ? primary.hudTexture : null;
		secondaryTexture.mainTexture = secondary != null ? secondary.hudTexture : player.data.noSwordIcon;
	}
}
