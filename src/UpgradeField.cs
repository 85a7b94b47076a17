using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Upgrade field.
/// </summary>
public class UpgradeField : MonoBehaviour
{
	/// <summary>
	/// The upgrades view controller.
	/// </summary>
	public UpgradesViewController upgradesViewController;

	/// <summary>
	/// The upgrade name label.
	/// </summary>
	public UILabel upgradeNameLabel;

	/// <summary>
	/// The purchase cost label.
	/// </summary>
	public UILabel purchaseCostLabel;

	/// <summary>
	/// The tex icon.
	/// </summary>
	public UITexture texIcon;

	/// <summary>
	/// The select sprite.
	/// </summary>
	public UISprite selectSprite;

	/// <summary>
	/// The array of locked sprites.
	/// </summary>
	public List<UISprite> lockedSprites = new List<UISprite>();

	/// <summary>
	/// The array of unlocked sprites.
	/// </summary>
	public List<UISprite> unlockedSprites = new List<UISprite>();

	/// <summary>
	/// Hide The name of this instance.
	/// </summary>
	[HideInInspector] public string upgradeName = "Not Found";
	// Hide The purchase cost for this instance.
	[HideInInspector] public int purchaseCost = -1;

	/// <summary>
	/// The sliders.
	/// </summary>
	public List<Slider> sliders;

	public UILabel percentageLabel;
	public string percentageText;

	/// <summary>
	/// The special weapon type.
	/// </summary>
	public SpecialWeaponType weaponType;

	/// <summary>
	/// The upgrade index into player data.
	/// </summary>
	public int upgradeIndexIntoPlayerData;

	/// <summary>
	/// The texture.
	/// </summary>
	public Texture texture;

	/// <summary>
	/// The is selected.
	/// </summary>
	public bool isSelected = false;
	/// <summary>
	/// The is unlocked.
	/// </summary>
	public bool isUnlocked = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	IEnumerator Start()
	{
		// The unlock state depends only on saved values, so it is set before waiting for the
		// player to exist.
		UpgradeShopType shopType = upgradesViewController.shopType;
		UpdateUnlocks();

		Player player = Singleton<CharactersController>.Instance.player;
		float defaultValue = -1;
		int index = upgradeIndexIntoPlayerData;
		// Waits frame by frame until the player has spawned; its data supplies the names, costs
		// and stats shown here.
		while (player == null)
		{
			yield return null;
			player = Singleton<CharactersController>.Instance.player;
		}
		
		if (player != null)
		{
			if (shopType == UpgradeShopType.Health || shopType == UpgradeShopType.Stamina)
			{
				if (shopType == UpgradeShopType.Health)
				{
					defaultValue = player.data.maxHealth0;
				}
				else if (shopType == UpgradeShopType.Stamina)
				{
					defaultValue = player.data.maxStamina0;
				}
				
				// An empty upgrade list leaves the name "Not Found" and the cost -1.
				if (player.data.upgrades.Count > 0)
				{
					// Shows the gain over the base value. A base of 100 and a new max of 125 gives
					// "+25%".
					float percentage = ((player.data.upgrades[index].newMaxValue / defaultValue) - 1) * 100;
					percentageText = string.Format("+{0:0}%", percentage);
					upgradeName = player.data.upgrades[index].name;
					purchaseCost = player.data.upgrades[index].cost;
				}
			}

			// Slider 0 is total damage, 1 is stamina cost and 2 is range, each divided by the
			// player's maximum so the bar shows a fraction.
			if (shopType == UpgradeShopType.SpecialAttacks)
			{
				SOPlayerData.SpecialAttackData specialAttackData = null;
				float maxDamage = player.data.maxDamage;
				float maxStamina = player.data.maxStamina;
				float maxRange = player.data.maxSpecialAttackRange;
				float sliderValue = 0;

				if (weaponType == SpecialWeaponType.Fist)
				{
					specialAttackData = player.data.specialFistAttacks[index];
				}
				else if (weaponType == SpecialWeaponType.Swords)
				{
					specialAttackData = player.data.specialSwordAttacks[index];
				}

				upgradeName = specialAttackData.name;
				purchaseCost = specialAttackData.price;

				for (int i = 0; i < sliders.Count; i++)
				{
					if (i == 0)
					{
						float summedDamage = GetSummedDamage(specialAttackData);
						sliderValue = summedDamage / maxDamage;
					}
					else if (i == 1)
					{
						float stamina = specialAttackData.staminaCost;
						sliderValue = stamina / maxStamina;
					}
					else if (i == 2)
					{
						float range = specialAttackData.range;
						sliderValue = range / maxRange;
					}
					sliders[i].bar.value = sliderValue;
				}
			}
			else if(upgradesViewController.shopType == UpgradeShopType.Stamina || upgradesViewController.shopType == UpgradeShopType.Health)
			{
				percentageLabel.text = percentageText;
			}
		}
		
		// Runs for every shop type; the observer is only added here, so updates that come before
		// the player spawns are missed.
		upgradeNameLabel.text = upgradeName.ToUpper();
		texIcon.mainTexture = texture;
		UpdateCostLabel();
		
		if (isSelected)
		{
			// A field marked selected in the editor tells the controller to select it once its
			// name is known.
			upgradesViewController.OnSelectItem(upgradeName);
		}
		
		NotificationCenter.AddObserver(this, NotificationUpdatedUnlocks, OnUpdateUnlocks);
	}

	/// <summary>
	/// The notification updated unlocks.
	/// </summary>
	public const string NotificationUpdatedUnlocks = "NotificationUpdatedUnlocks";

	/// <summary>
	/// Updates the cost label.
	/// </summary>
	public void UpdateCostLabel()
	{
		// Shows "---" for bought items. Unaffordable costs are shown in dark red.
		if (IsBought() == true)
		{
			purchaseCostLabel.text = "---";
			purchaseCostLabel.color = Color.white;
		}
		else
		{
			purchaseCostLabel.text = purchaseCost.ToString();
			if (purchaseCost > PlayerValues.GoldCurrency)
			{
				purchaseCostLabel.color = new Color(140.0f / 255.0f, 12.0f / 255.0f, 32.0f / 255.0f);
			}
			else
			{
				purchaseCostLabel.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Determines whether this instance is bought.
	/// </summary>
	/// <returns><c>true</c> if this instance is bought; otherwise, <c>false</c>.</returns>
	private bool IsBought()
	{
		// The slot number is the last character of the GameObject name, so names must end in a
		// single digit 0-9, or int.Parse throws.
		int boughtID = int.Parse(this.name[this.name.Length-1].ToString());
		UpgradeShopType shopType = upgradesViewController.shopType;

		switch (shopType)
		{
			case UpgradeShopType.Health:
			case UpgradeShopType.Stamina:
			{
				return PlayerValues.IsBonusBought(boughtID);
			}
			// Slots 0-2 map to fist IDs 1-3 and slots 3-5 map to sword IDs 5-7. For example, slot
			// 4 gives 4 % 3 + 1 + 4 = 6. This must stay in step with SaveBoughtUpgrade.
			case UpgradeShopType.SpecialAttacks:
			{
				int weaponTypeID = 0;
				if (boughtID > 2)
				{
					weaponTypeID = 1;
				}
				boughtID = boughtID % 3 + 1;
				boughtID += weaponTypeID * 4;
				return PlayerValues.IsSpecialBought(boughtID);
			}
			default:
				return false;
		}
	}

	/// <summary>
	/// The special weapon type.
	/// </summary>
	public enum SpecialWeaponType
	{
		/// <summary>
		/// The fist.
		/// </summary>
		Fist,
		/// <summary>
		/// The swords.
		/// </summary>
		Swords
	}

	/// <summary>
	/// Gets the summed damage.
	/// </summary>
	/// <returns>The summed damage.</returns>
	/// <param name="data">Data.</param>
	private float GetSummedDamage(SOPlayerData.SpecialAttackData data)
	{
		// A missing attack counts as zero damage.
		if (data == null)
		{
			return 0.0f;
		}

		float sum = 0.0f;
		
		for (int i = 0; i < data.phases.Count; i++)
		{
			SOPlayerData.SpecialAttackData.AttackPhase phase = data.phases[i];
			sum += phase.damage;
		}

		return sum;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, NotificationUpdatedUnlocks, OnUpdateUnlocks);
	}

	/// <summary>
	/// Raises the update unlocks event.
	/// </summary>
	/// <param name="notification">Notification.</param>
	void OnUpdateUnlocks(Notification notification)
	{
		UpdateUnlocks();
	}

	/// <summary>
	/// Updates the unlocks.
	/// </summary>
	void UpdateUnlocks()
	{
		int boughtID = int.Parse(this.name[this.name.Length - 1].ToString());
		UpgradeShopType shopType = upgradesViewController.shopType;

		if (shopType == UpgradeShopType.SpecialAttacks)
		{
			int weaponTypeID = 0;
			if (boughtID > 2)
			{
				weaponTypeID = 1;
			}
			boughtID = boughtID % 3 + 1;
			boughtID += weaponTypeID * 4;


			if (PlayerValues.IsSpecialBought(boughtID) == true)
			{
				isUnlocked = false;
			}
			else if (PlayerValues.IsSpecialUnlocked(boughtID) == true)
			{
				isUnlocked = true;
			}
			else
			{
				isUnlocked = false;
			}
		}
		else if (shopType == UpgradeShopType.Stamina || shopType == UpgradeShopType.Health)
		{
			if (PlayerValues.IsBonusBought(boughtID) == true)
			{
				isUnlocked = false;
			}
			else if (PlayerValues.IsBonusUnlocked(boughtID) == true)
			{
				isUnlocked = true;
			}
			else
			{
				isUnlocked = false;
			}
		}

		SetItemLock(!isUnlocked);

		// Selection is applied again because the controller's buy button state depends on
		// isUnlocked.
		if (isSelected)
		{
			upgradesViewController.OnSelectItem(upgradeName);
		}
	}

	/// <summary>
	/// Sets the item lock.
	/// </summary>
	/// <param name="locked">If set to <c>true</c> locked.</param>
	public void SetItemLock(bool locked)
	{
		foreach (UISprite sprite in lockedSprites)
		{
			sprite.enabled = locked;
		}
		
		foreach (UISprite sprite in unlockedSprites)
		{
			sprite.enabled = !(locked);
		}

		// Locked fields are shown in the hover color with a dark grey icon; unlocked ones use the
		// selected color.
		if (locked == true)
		{
			upgradeNameLabel.color = upgradesViewController.mouseOverSpriteColor;
			texIcon.color = new Color(64.0f / 255.0f, 64.0f / 255.0f, 64.0f / 255.0f, 1.0f);
		}
		else
		{
			upgradeNameLabel.color = upgradesViewController.selectedSpriteColor;
			texIcon.color = Color.white;
		}

		foreach (Slider slider in sliders)
		{
			UIProgressBar bar = slider.bar;
			UISprite sprite = bar.foregroundWidget.GetComponent<UISprite>();
			if (!locked)
			{
				sprite.color = upgradesViewController.selectedSpriteColor;
			}
			else
			{
				sprite.color = upgradesViewController.mouseOverSpriteColor;
			}
		}

		UILabel[] labels = this.GetComponentsInChildren<UILabel>();

		if (labels != null && labels.Length > 0)
		{
			foreach (UILabel label in labels)
			{
				// The name label keeps the color set above; every other child label follows the
				// lock state.
				if (label == upgradeNameLabel)
				{
					continue;
				}
				if (!locked)
				{
					label.color = Color.white;
				}
				else
				{
					label.color = upgradesViewController.mouseOverSpriteColor;
				}
			}
		}

		if (upgradesViewController.shopType == UpgradeShopType.Stamina || upgradesViewController.shopType == UpgradeShopType.Health)
		{
			if (!locked)
			{
				percentageLabel.color = upgradesViewController.selectedSpriteColor;
			}
			else
			{
				percentageLabel.color = upgradesViewController.mouseOverSpriteColor;
			}
		}
	}

	/// <summary>
	/// Sets the color of the selection.
	/// </summary>
	/// <param name="selectionColor">Selection color.</param>
	public void SetSelectionColor(Color selectionColor)
	{
		// Black means no highlight, so the sprite is hidden instead of being drawn black.
		if (selectionColor == Color.black)
		{
			selectSprite.enabled = false;
		}
		else
		{
			selectSprite.enabled = true;
		}

		selectSprite.color = selectionColor;
	}

	/// <summary>
	/// Raises the hover event.
	/// </summary>
	void OnHover(bool isOver)
	{
		upgradesViewController.OnHoverItem(upgradeName, isOver);
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick()
	{
		upgradesViewController.OnSelectItem(upgradeName);
	}

	/// <summary>
	/// Marks this instance as bought and locks it.
	/// </summary>
	public void SetBought()
	{
		isSelected = false;
		isUnlocked = false;
		SetItemLock(true);
		SetSelectionColor(upgradesViewController.mouseOverSpriteColor);
	}

	/// <summary>
	/// A slider showing one stat of a special attack.
	/// </summary>
	[System.Serializable]
	public class Slider
	{
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The value.
		/// </summary>
		public float val;
		/// <summary>
		/// The max value.
		/// </summary>
		public float maxVal;
		/// <summary>
		/// The bar.
		/// </summary>
		public UIProgressBar bar;
	}
}
