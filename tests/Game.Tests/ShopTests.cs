/*
 * Builds health and stamina upgrade panels as the HUD prefab holds them. Using a shopkeeper must
 * open only its matching shop and turn off controls, and a selected upgrade must sell when the
 * gold covers it. A dialog shown while the shop is closed must not turn controls back on.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShopTests : SceneTest
{
	/// <summary>A shop panel of the type with two fields, as the HUD prefab holds it.</summary>
	static UpgradesViewController Shop(UpgradeShopType type)
	{
		// The screen is made with buy and close buttons, which the next lines look up by name to
		// fill the controller's fields.
		var shop = Menus.Screen<UpgradesViewController>("Upgrades" + type, "btn_buy", "btn_close");
		shop.shopType = type;
		shop.upgradePanel = Menus.Add<UIWidget>(shop, "upgrade_panel");
		shop.buyButton = Menus.Find<FENRIREX.InteractableElement>(shop, "btn_buy");
		shop.closeButton = Menus.Find<FENRIREX.InteractableElement>(shop, "btn_close");
		shop.buyImgButton = Menus.Find<SelectableImageButton>(shop, "btn_buy");
		for (int i = 0; i < 2; i++)
		{
			UpgradeField field = Menus.Add<UpgradeField>(shop.upgradePanel, "upgrade_field_" + i);
			field.upgradesViewController = shop;
			// Each field shows the player-data upgrade with the same index, so field 0 shows the
			// first upgrade added in the test.
			field.upgradeIndexIntoPlayerData = i;
			field.upgradeNameLabel = Menus.Add<UILabel>(field, "lbl_name");
			field.purchaseCostLabel = Menus.Add<UILabel>(field, "lbl_cost");
			field.percentageLabel = Menus.Add<UILabel>(field, "lbl_percentage");
			field.texIcon = Menus.Add<UITexture>(field, "tex_icon");
			field.selectSprite = Menus.Add<UISprite>(field, "img_selected");
			field.sliders = new List<UpgradeField.Slider>();
			shop.upgradeFields.Add(field);
		}
		shop.gameObject.SetActive(true);
		return shop;
	}

	[Fact]
	public void UsingTheTraderOpensItsShopWhereEnoughGoldBuysAnUpgrade()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		player.data.upgrades.Add(new SOPlayerData.UpgradeData { name = "Tough", cost = 60, newMaxValue = 150 });
		player.data.upgrades.Add(new SOPlayerData.UpgradeData { name = "Tougher", cost = 100, newMaxValue = 200 });
		Villager trader = Scene.Npc<Villager>("Shopkeeper", Vector3.forward, false);
		Menus.Add<PlayerUseRadiusInformer>(trader, "UseRadius");
		trader.gameObject.AddComponent<Shopkeeper>().shopType = UpgradeShopType.Health;
		UpgradesViewController health = Shop(UpgradeShopType.Health), stamina = Shop(UpgradeShopType.Stamina);
		PlayerValues.SetBonusUnlocked(PlayerValues.BonusType.HpUpgrade);
		PlayerValues.GoldCurrency = 100;
		EngineLoop.RunFrames(2);

		// The trigger message puts the player inside the trader's use radius, so the posted use
		// input reaches the trader.
		trader.GetComponentInChildren<PlayerUseRadiusInformer>().SendMessage("OnTriggerEnter", player.collider);
		NotificationCenter.PostNotification(PlayerMotionScript.NotificationUseInput, player);
		EngineLoop.RunFrames(20);
		Assert.Equal(1f, health.upgradePanel.alpha);
		Assert.False(stamina.upgradePanel.gameObject.activeSelf);
		Assert.False(GameState.Instance.EnableControls);
		UpgradeField tough = health.upgradeFields[0];
		Assert.Equal("TOUGH", tough.upgradeNameLabel.text);
		// The new maximum of 150 over the 100 before gives +50%; after buying, health stays at
		// 100, which is 100/150 of the new maximum.
		Assert.Equal("+50%", tough.percentageLabel.text);

		Menus.Click(tough, "upgrade_field_0", 1);
		Menus.Click(health, "btn_buy", 1);
		// The first upgrade costs 60 of the 100 gold, leaving 40.
		Assert.Equal(40, PlayerValues.GoldCurrency);
		Assert.True(PlayerValues.IsBonusBought(PlayerValues.BonusType.HpUpgrade));
		Assert.Equal(100f / 150f, player.GetHealthPercentage(), 3);
		Assert.Equal("---", tough.purchaseCostLabel.text);

		Menus.Click(health, "upgrade_field_1", 1);
		Menus.Click(health, "btn_buy", 1);
		// The second upgrade costs 100 against the 40 left, so the buy changes nothing.
		Assert.Equal(40, PlayerValues.GoldCurrency);
		Assert.False(PlayerValues.IsBonusBought(PlayerValues.BonusType.HP1));
	}

	[Fact]
	public void ADialogWhileTheShopIsClosedLeavesTheControlsOff()
	{
		UpgradesViewController shop = Shop(UpgradeShopType.Health);
		EngineLoop.RunFrames(2);
		GameState.Instance.EnableControls = false;
		NotificationCenter.PostNotification("NotificationShowDialog", shop);
		EngineLoop.RunFrames(20);
		Assert.False(GameState.Instance.EnableControls);
	}
}
