using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Upgrades view controller.
/// </summary>
public class UpgradesViewController : FENRIREX.ViewController
{
	/// <summary>
	/// The notification bought bonus upgrade.
	/// </summary>
	public const string NotificationBoughtBonusUpgrade = "NotificationBoughtBonusUpgrade";
	/// <summary>
	/// The notification bought special.
	/// </summary>
	public const string NotificationBoughtSpecial = "NotificationBoughtSpecial";
	/// <summary>
	/// The notification close upgrades panel.
	/// </summary>
	public const string NotificationCloseUpgradesPanel = "NotificationCloseUpgradesPanel";

	/// <summary>
	/// The shop type.
	/// </summary>
	public UpgradeShopType shopType;

	/// <summary>
	/// Upgrade field list controller.
	/// </summary>
	public List<UpgradeField> upgradeFields = new List<UpgradeField>();

	/// <summary>
	/// The currently selected item index.
	/// </summary>
	public int currentlySelectedItem = 0;
	/// <summary>
	/// The selected sprite color.
	/// </summary>
	public Color selectedSpriteColor;
	/// <summary>
	/// The mouse over sprite color.
	/// </summary>
	public Color mouseOverSpriteColor;

	public UIWidget upgradePanel;
	public FENRIREX.InteractableElement buyButton;
	public FENRIREX.InteractableElement closeButton;
	public SelectableImageButton buyImgButton;

	bool dontShowUpgrades = false;
	
	/// <summary>
	/// Gets the count of the unlocked fields.
	/// </summary>
	/// <value>The count of the unlocked fields.</value>
	public int UnlockedFieldsCount
	{
		get
		{
			int count = 0;
			foreach (UpgradeField field in upgradeFields)
			{
				count += field.isUnlocked ? 1 : 0;
			}

			return count;
		}
	}

	// Start this instance.
	void Start()
	{
		// Input is read in Update only while the panel is shown; enabled is switched by Show and
		// Hide.
		actionSet = CotDActionSet.LoadActionSet(string.Empty);
		upgradePanel.alpha = 0;
		upgradePanel.gameObject.SetActive(false);
		
		NotificationCenter.AddObserver(this, "NotificationOpenShop", OnOpenShop);
		NotificationCenter.AddObserver(this, "NotificationShowPausePanel", OnPause);
		NotificationCenter.AddObserver(this, "NotificationShowWorldMap", ShowWorldMap);
		NotificationCenter.AddObserver(this, "NotificationShowDialog", OnDialogShowing);
		NotificationCenter.AddObserver(this, "NotificationDialogDone", OnDialogDone);
		
		enabled = false;
	}

	/// <summary>
	/// Selects the first unlocked field.
	/// </summary>
	private void SelectFirstUnlockedField()
	{
		// Leaves currentlySelectedItem at -1 when no field is unlocked, so buying does nothing.
		int i;
		for (i = 0; i < upgradeFields.Count; i++)
		{
			UpgradeField field = upgradeFields[i];
			if (field.isUnlocked)
			{
				break;
			}
		}

		if (i < upgradeFields.Count)
		{
			currentlySelectedItem = i;
			SelectItem(currentlySelectedItem);
		}
		else
		{
			currentlySelectedItem = -1;
		}
	}

	bool dpadPressed = false;
	private CotDActionSet actionSet;

	// Update this instance.
	void Update()
	{
		if (InControl.InputManager.ActiveDevice.Action1.WasPressed)
		{
			btn_buy_OnClick();
		}

		if (InControl.InputManager.ActiveDevice.Action2.WasPressed)
		{
			btn_close_OnClick();
		}

		// Left and right only move between unlocked fields and are ignored when the last input
		// came from the mouse. dpadPressed makes one move per press.
		if (actionSet.MoveLeft.IsPressed && actionSet.LastInputType != InControl.BindingSourceType.MouseBindingSource)
		{
			if (!dpadPressed)
			{
				if (currentlySelectedItem > 0)
				{
					// When no unlocked field lies in that direction, the index stays put and the
					// current item is selected again.
					for (int i = currentlySelectedItem - 1; i >= 0; i--)
					{
						UpgradeField field = upgradeFields[i];
						if (field.isUnlocked)
						{
							currentlySelectedItem = i;
							break;
						}
					}

					SelectItem(currentlySelectedItem);
				}
				dpadPressed = true;
			}
		}
		else if (actionSet.MoveRight.IsPressed && actionSet.LastInputType != InControl.BindingSourceType.MouseBindingSource)
		{
			if (!dpadPressed)
			{
				if (currentlySelectedItem < (upgradeFields.Count - 1))
				{
					for (int i = currentlySelectedItem + 1; i < upgradeFields.Count; i++)
					{
						UpgradeField field = upgradeFields[i];
						if (field.isUnlocked)
						{
							currentlySelectedItem = i;
							break;
						}
					}
					
					SelectItem(currentlySelectedItem);
				}
				dpadPressed = true;
			}
		}
		else
		{
			dpadPressed = false;
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "NotificationOpenShop", OnOpenShop);
		NotificationCenter.RemoveObserver(this, "NotificationShowPausePanel", OnPause);
		NotificationCenter.RemoveObserver(this, "NotificationShowWorldMap", ShowWorldMap);
		NotificationCenter.RemoveObserver(this, "NotificationShowDialog", OnDialogShowing);
		NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
		
		base.OnDestroy();
	}

	/// <summary>
	/// Raises the select item event.
	/// </summary>
	/// <param name="upgradeName">upgrade name.</param>
	public void OnSelectItem(string upgradeName)
	{
		SelectItem(upgradeName);
	}

	/// <summary>
	/// Raises the hover item event.
	/// </summary>
	/// <param name="isOver">Is mouse over item</param>
	/// <param name="upgradeName">upgrade name.</param>
	public void OnHoverItem(string upgradeName, bool isOver)
	{
		for (int i = 0; i < upgradeFields.Count; i++)
		{
			UpgradeField field = upgradeFields[i];
			// The selected field keeps its highlight; every other field either shows the hover
			// color or has its highlight cleared.
			if (currentlySelectedItem != i)
			{
				if(field.upgradeName == upgradeName && isOver)
				{
					field.SetSelectionColor(mouseOverSpriteColor);
				}
				else
				{
					field.SetSelectionColor(Color.black);
				}
			}
		}
	}

	/// <summary>
	/// Selects the item.
	/// </summary>
	/// <param name="name">Name.</param>
	void SelectItem(string name)
	{
		// Fields are matched by their display name, so two fields with the same name resolve to
		// the first one.
		int index = upgradeFields.FindIndex(f => {
			return f.upgradeName == name;
		});

		if (index != -1)
		{
			SelectItem(index);
		}
	}

	/// <summary>
	/// Selects the item.
	/// </summary>
	/// <param name="index">Index.</param>
	void SelectItem(int index)
	{
		if (index == -1)
		{
			return;
		}

		UILabel buyLabel = buyButton.GetComponentInChildren<UILabel>();

		// The buy button is dimmed when the player has too little gold or the item is locked, even
		// though the selection itself then stays where it was.
		if (buyLabel != null)
		{
			if (upgradeFields[index].purchaseCost > PlayerValues.GoldCurrency || !upgradeFields[index].isUnlocked)
			{
				buyImgButton.SetEnabled("btn_buy", false);
				buyLabel.color = new Color(1, 1, 1, 0.5f);
			}
			else
			{
				buyImgButton.GetComponent<SelectableImageButton>().SetEnabled("btn_buy", true);
				buyLabel.color = Color.white;
			}
		}

		if(!upgradeFields[index].isUnlocked)
		{
			return;
		}

		for (int i = 0; i < upgradeFields.Count; i++)
		{
			UpgradeField field = upgradeFields[i];
			if (index == i)
			{
				currentlySelectedItem = index;
				field.isSelected = true;
				field.SetSelectionColor(selectedSpriteColor);
			}
			else
			{
				field.isSelected = false;
				field.SetSelectionColor(Color.black);
			}
		}

		AudioController.Play("UpgradeOver");
	}

	/// <summary>
	/// Raises the NotificationShowPausePanel event.
	/// </summary>
	/// <param name="obj">Notification obj.</param>
	void OnPause(Notification obj)
	{
		if (isShowingUpgrades)
		{
			Hide();
		}
	}

	/// <summary>
	/// Raises the show world map event.
	/// </summary>
	/// <param name="obj">Notification obj.</param>
	void ShowWorldMap(Notification obj)
	{
		if (isShowingUpgrades)
		{
			Hide();
		}
	}

	/// <summary>
	/// Raises the dialog showing event.
	/// </summary>
	/// <param name="notification">Notification.</param>
	void OnDialogShowing(Notification notification)
	{
		// A dialog hides the shop and blocks reopening it until the dialog is done.
		closeButton.SetFocus(false);
		if (isShowingUpgrades)
		{
			Hide();
		}
		dontShowUpgrades = true;
	}

	/// <summary>
	/// Raises the dialog done event.
	/// </summary>
	/// <param name="notification">Notification.</param>
	void OnDialogDone(Notification notification)
	{
		dontShowUpgrades = false;
	}

	bool isShowingUpgrades = false;
	
	/// <summary>
	/// Raises the upgrade shop event.
	/// </summary>
	/// <param name="notification">Notification.</param>
	void OnOpenShop(Notification notification)
	{
		// Data must contain "shopType" naming an UpgradeShopType member; an unknown name makes
		// Enum.Parse throw.
		if (notification.Data == null || notification.Data.Count < 1)
		{
			return;
		}

		// Parse shop type
		UpgradeShopType type = (UpgradeShopType)System.Enum.Parse(typeof(UpgradeShopType), notification.Data["shopType"].ToString());

		// Return if type does not match.
		if (shopType != type)
		{
			return;
		}

		if (dontShowUpgrades)
		{
			return;
		}

		if (upgradePanel.gameObject.activeSelf == true)
		{
			return;
		}
		
		Show();
	}

	/// <summary>
	/// Show this instance.
	/// </summary>
	public void Show()
	{
		if (isShowingUpgrades)
		{
			return;
		}

		foreach (UpgradeField field in upgradeFields)
		{
			field.UpdateCostLabel();
		}

		// Player controls stay off while the shop is open and come back only once the hide fade
		// finishes.
		Singleton<GameState>.Instance.EnableControls = false;
		upgradePanel.gameObject.SetActive(true);
		enabled = true;
		isShowingUpgrades = true;

		SelectFirstUnlockedField();
		
		SelectDefault();

		// Fades in from the panel's current alpha over 0.2 s.
		StartCoroutine(ViewControllerFadeRoutine(upgradePanel, 1.0f, null));
	}

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		// isShowingUpgrades stays true until the fade-out ends, so input during the 0.2 s fade
		// still reaches buy and close.
		StartCoroutine(ViewControllerFadeRoutine(upgradePanel, 0.0f,
			() => {
				enabled = false;
				upgradePanel.gameObject.SetActive(false);
				isShowingUpgrades = false;
				Singleton<GameState>.Instance.EnableControls = true;
				NotificationCenter.PostNotification(NotificationCloseUpgradesPanel, this, null);
			}
		));
	}

	/// <summary>
	/// Buys the selected item. Triggered from Editor button OnClick.
	/// </summary>
	void btn_buy_OnClick()
	{
		if (!isShowingUpgrades)
		{
			return;
		}

		// Boundary check since theres a chance that buy is called just before the hide sequence.
		if (upgradeFields.Count <= currentlySelectedItem)
		{
			return;
		}

		if (currentlySelectedItem < 0 || currentlySelectedItem >= upgradeFields.Count)
		{
			return;
		}

		UpgradeField field = upgradeFields[currentlySelectedItem];

		// Gold is taken off before saving, and both happen only for a selected, unlocked field the
		// player can afford.
		if (field.isSelected && field.isUnlocked)
		{
			if (PlayerValues.GoldCurrency >= field.purchaseCost)
			{
				PlayerValues.GoldCurrency -= field.purchaseCost;
				int id;
				
				// Save Bought upgrade
				SaveBoughtUpgrade(field, out id);

				// Appliy changes in game
				ApplyUpgrade(field, id);

				// Costs are refreshed so other items the player can no longer afford turn red.
				foreach (UpgradeField f in upgradeFields)
				{
					f.UpdateCostLabel();
				}

				AudioController.Play("UpgradePress");
			}
			else
			{
				AudioController.Play("NoCoin");
			}
		}
	}

	/// <summary>
	/// Applies the upgrade.
	/// </summary>
	/// <param name="field">The item selected.</param>
	/// <param name="boughtID">Parameter to identify what was bought.</param>
	private void ApplyUpgrade(UpgradeField field, int boughtID)
	{
		// The field is locked before the notification goes out, so listeners see it as already
		// bought.
		field.SetBought();
		Hashtable hash = new Hashtable();
		hash["boughtID"] = boughtID;

		if (shopType == UpgradeShopType.Stamina || shopType == UpgradeShopType.Health)
		{
			NotificationCenter.PostNotification(NotificationBoughtBonusUpgrade, this, hash);
		}
		else
		{
			NotificationCenter.PostNotification(NotificationBoughtSpecial, this, hash);
		}
	}

	/// <summary>
	/// Saves the bought upgrade.
	/// </summary>
	/// <param name="field">Field.</param>
	/// <param name="boughtID">Bought ID.</param>
	private void SaveBoughtUpgrade(UpgradeField field, out int boughtID)
	{
		//Save ID Matrix:
		// Health :		0, 1, 2, 3
		// Stamina:		0, 1, 2, 3
		// Specials :	nr 1, 2, 3, nr 4, 5, 6

		boughtID = -1;

		// Slot indexes map to save IDs the same way as in UpgradeField.IsBought. For example, slot
		// 3 gives 0 + 1 + 4 = 5.
		if (shopType == UpgradeShopType.SpecialAttacks)
		{
			// Select correct weapon
			int weaponType = 0; // fist = ID 1-3, swords = ID 5-7 (offset by 4)
			if (currentlySelectedItem > 2)
			{
				weaponType = 1; // swords
			}

			// Calc saveID specific
			int weaponSpecificID = currentlySelectedItem % 3 + 1;

			// Add weapontype ID
			int saveID = weaponSpecificID + weaponType * 4;

			// Save bought settings
			PlayerValues.SetSpecialBought(saveID, true);
			boughtID = saveID;
		}
		else if  (shopType == UpgradeShopType.Stamina || shopType == UpgradeShopType.Health)
		{
			// Buying slot 0 or 2 unlocks the next slot, and buying slot 1 or 3 clears the unlock
			// flag of the slot before it. Slots form pairs in which the second opens after the
			// first.
			if (currentlySelectedItem == 0 || currentlySelectedItem == 2)
			{
				PlayerValues.SetBonusUnlocked(currentlySelectedItem + 1, true);
			}

			if (currentlySelectedItem == 1 || currentlySelectedItem == 3)
			{
				PlayerValues.SetBonusUnlocked(currentlySelectedItem - 1, false);// may already be unlocked when returning to the upgrade shop
			}

			PlayerValues.SetBonusBought(currentlySelectedItem, true);
			boughtID = currentlySelectedItem;
		}
	}

	/// <summary>
	/// Closes the shop. Triggered from Editor button OnClick.
	/// </summary>
	private void btn_close_OnClick()
	{
		if (!isShowingUpgrades)
		{
			return;
		}

		closeButton.SetFocus(false);
		Hide();
	}

	private void btn_buy_OnHover(object value)
	{
		OnHover(value);
	}

	private void btn_close_OnHover(object value)
	{
		OnHover(value);
	}

	void OnHover(object value)
	{
		// value must be a SelectableImageButton; any other type throws on the cast.
		GameObject go = ((SelectableImageButton)value).gameObject;
		CurrentlySelectedElement = go.GetComponent<FENRIREX.InteractableElement>();
	}

	/// <summary>
	/// Views the controller fade routine.
	/// </summary>
	/// <returns>The controller fade routine.</returns>
	/// <param name="targetWidget">Target widget.</param>
	/// <param name="targetAlpha">Target alpha.</param>
	/// <param name="OnComplete">On complete.</param>
	IEnumerator ViewControllerFadeRoutine(UIWidget targetWidget, float targetAlpha, System.Action OnComplete)
	{
		float duration = 0.2f;
		float time = 0;		
		float initialAlpha = targetWidget.alpha;
		
		while (time < duration)
		{
			time += Time.unscaledDeltaTime;
			// Squaring the progress eases the fade in. At half the time, alpha has moved a quarter
			// of the way.
			float progress = time / duration;
			progress = progress * progress;
			targetWidget.alpha = Mathf.Lerp(initialAlpha, targetAlpha, progress);
			
			yield return 0;
		}
		
		// The loop can stop short of 1, so the final alpha is set exactly before the callback
		// runs.
		targetWidget.alpha = targetAlpha;

		if (OnComplete != null)
		{
			OnComplete();
		}
	}
}
