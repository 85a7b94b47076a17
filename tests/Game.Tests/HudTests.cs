/*
 * Exercises the HUD's view controllers: the health and stamina bars with their upgrade variants,
 * the blood overlay, the gold roll-up, the chest counter and the version label. It also checks how
 * a HUD step and the pause panel hide and show the HUD's parts. Curves builds the animation curves
 * these screens need from (time, value) keys. Bars makes the three inactive bar variants that a
 * controller chooses between. Each test wires a screen by hand, wakes it, then steps the engine
 * loop before reading widget state.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>A curve through (time, value) pairs, flat at each key.</summary>
static class Curves
{
	/// <summary>
	/// Numbers are read in pairs, so Of(0, 0, 1, 1) gives keys (0,0) and (1,1). An odd trailing
	/// number is dropped by the integer division.
	/// </summary>
	public static AnimationCurve Of(params float[] pairs)
	{
		var keys = new Keyframe[pairs.Length / 2];
		for (int i = 0; i < keys.Length; i++)
			keys[i] = new Keyframe { time = pairs[2 * i], value = pairs[2 * i + 1] };
		return new AnimationCurve { keys = keys };
	}
}

public class HudTests : SceneTest
{
	/// <summary>The three variants of a bar, each an inactive widget holding its progress bar.</summary>
	static UIWidget[] Bars(Component hud, string name)
	{
		var bars = new UIWidget[3];
		for (int i = 0; i < 3; i++)
		{
			// Names end in the variant index, giving prg_player_health_0 to prg_player_health_2.
			GameObject bar = Menus.Child(hud.gameObject, name + i, typeof(UIWidget), typeof(UIProgressBar));
			bar.SetActive(false);
			bars[i] = bar.GetComponent<UIWidget>();
		}
		return bars;
	}

	[Fact]
	public void BarsFollowThePlayerAndTheVariantFollowsTheBoughtUpgrades()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		// One upgrade entry with a new maximum of 150. The later bar value of 0.4 is 60 / 150.
		player.data.upgrades.Add(new SOPlayerData.UpgradeData { newMaxValue = 150 });
		var hud = Menus.Screen<HealthStaminaViewController>("HealthStamina");
		hud.healthWidgets = Bars(hud, "prg_player_health_");
		hud.staminaWidgets = Bars(hud, "prg_player_stamina_");
		hud.gameObject.SetActive(true);
		EngineLoop.RunFrames(2);

		player.health = 60;
		player.curStamina = 25;
		EngineLoop.RunFrames(1);
		// With no bonus bought, variant 0 is used. Health 60 giving 0.6 and stamina 25 giving 0.25
		// put both base maximums at 100.
		Assert.Equal(0.6f, hud.healthWidgets[0].GetComponent<UIProgressBar>().value, 2);
		Assert.Equal(0.25f, hud.staminaWidgets[0].GetComponent<UIProgressBar>().value, 2);

		// Marking the HP bonus bought and posting the bought notification swaps the health bar to
		// variant 1. That variant is scaled to the upgrade's maximum: 60 / 150 = 0.4.
		PlayerValues.SetBonusBought(PlayerValues.BonusType.HpUpgrade);
		NotificationCenter.PostNotification(UpgradesViewController.NotificationBoughtBonusUpgrade, hud);
		EngineLoop.RunFrames(1);
		Assert.False(hud.healthWidgets[0].gameObject.activeSelf);
		Assert.True(hud.healthWidgets[1].gameObject.activeSelf);
		Assert.Equal(0.4f, hud.healthWidgets[1].GetComponent<UIProgressBar>().value, 2);
	}

	[Fact]
	public void BloodOverlayEasesToTheHealthLeftAfterAHit()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		var blood = Menus.Screen<BloodFadeViewController>("BloodFade");
		var fade = new BloodFadeViewController.FadeTexture { Texture = Menus.Add<UITexture>(blood, "tex_blood"), FadeCurve = Curves.Of(0, 0, 1, 1) };
		blood.FadeTextures.Add(fade);
		// Every curve is the line from (0,0) to (1,1), so the texture's alpha is the curve taken
		// at the overlay's eased value.
		blood.getHitCurve = blood.animadedCurve = blood.soundCurve = Curves.Of(0, 0, 1, 1);
		blood.getHitTexture = Menus.Add<UITexture>(blood, "tex_hit");
		blood.gameObject.SetActive(true);
		EngineLoop.RunFrames(2);

		player.health = 45;
		EngineLoop.RunFrames(60);

		// 0.55 is 1 − 45 / 100, the share of health lost, so after 60 frames the overlay is
		// expected to have eased fully there.
		Assert.Equal(fade.FadeCurve.Evaluate(0.55f), fade.Texture.alpha, 3);
	}

	[Fact]
	public void GoldRollsUpTheChestsAreCountedAndTheVersionShows()
	{
		// One of two chests is already opened, so the counter reads 1/2 as soon as it activates,
		// without running a frame.
		Scene.Chest("Chest_1", Vector3.zero).isOpened = true;
		Scene.Chest("Chest_2", Vector3.right);
		var counter = Scene.Make("treasure", Vector3.zero).AddComponent<TreasureChestCounter>();
		counter.treasureCountLabel = counter.gameObject.AddComponent<UILabel>();
		counter.gameObject.SetActive(true);
		Assert.Equal("1/2", counter.treasureCountLabel.text);

		var gold = Menus.Screen<GoldViewController>("gold");
		UILabel goldLabel = Menus.Add<UILabel>(gold, "lbl_gold");
		Menus.Add<UISprite>(gold, "img_gold_icon");
		// The gold icon's curve stays flat at 0 for its whole half second.
		gold.goldIconAnimationCurve = Curves.Of(0, 0, 0.5f, 0);
		var version = Menus.Screen<VersionViewController>("version");
		version.versionLabel = Menus.Add<UILabel>(version, "lbl_version");
		gold.gameObject.SetActive(true);
		version.gameObject.SetActive(true);
		EngineLoop.RunFrames(2);

		PlayerValues.GoldCurrency += 50;
		EngineLoop.RunFrames(2);
		// Two frames in, the label is partway through rolling up to 50, so any value from 1 to 49
		// passes. 60 frames later it must read exactly 50.
		Assert.InRange(int.Parse(goldLabel.text), 1, 49);
		EngineLoop.RunFrames(60);
		Assert.Equal("50", goldLabel.text);
		Assert.Equal("v 0.9.4", version.versionLabel.text);
	}

	[Fact]
	public void TheHudStepHidesAndShowsItsParts()
	{
		// The saved flags start with Player and Gold shown and Minimap hidden. The panel is
		// expected to apply them to hud_topleft, gold and hud_topright.
		PlayerValues.hudFlag = TSHUD.HUDPartFlags.Player | TSHUD.HUDPartFlags.Gold;
		GameObject panel = Scene.Make("MainHUDPanel", Vector3.zero);
		panel.AddComponent<HUDViewController>();
		UIWidget player = Menus.Add<UIWidget>(panel.transform, "hud_topleft");
		UIWidget gold = Menus.Add<UIWidget>(panel.transform, "gold");
		UIWidget minimap = Menus.Add<UIWidget>(panel.transform, "hud_topright");
		panel.SetActive(true);
		EngineLoop.RunFrames(20);
		Assert.True(gold.gameObject.activeSelf);
		Assert.False(minimap.gameObject.activeSelf);

		var step = new GameObject("HUD").AddComponent<TSHUD>();
		step.hudPartFlags = TSHUD.HUDPartFlags.Gold;
		// With show left false, the step hides Gold and removes it from the saved flags, leaving
		// Player alone.
		step.FireAction();
		EngineLoop.RunFrames(20);
		Assert.False(gold.gameObject.activeSelf);
		Assert.Equal(TSHUD.HUDPartFlags.Player, PlayerValues.hudFlag);

		step.hudPartFlags = TSHUD.HUDPartFlags.Minimap;
		step.show = true;
		// With show set, Minimap is added. The 20 frames also let its widget reach alpha 1.
		step.FireAction();
		EngineLoop.RunFrames(20);
		Assert.Equal(1f, minimap.alpha);
		Assert.True(player.gameObject.activeSelf && minimap.gameObject.activeSelf);

		// Pausing hides the flagged parts too, and unpausing brings them back.
		NotificationCenter.PostNotification(PauseViewController.NotificationShowPausePanel, step, new Hashtable { { "show", true } });
		EngineLoop.RunFrames(20);
		Assert.False(player.gameObject.activeSelf || minimap.gameObject.activeSelf);
		NotificationCenter.PostNotification(PauseViewController.NotificationShowPausePanel, step, new Hashtable { { "show", false } });
		EngineLoop.RunFrames(20);
		Assert.True(player.gameObject.activeSelf && minimap.gameObject.activeSelf);

		NotificationCenter.PostNotification(PauseViewController.NotificationShowPausePanel, step, new Hashtable { { "show", true } });
		// The pause panel is shown again, and answering No in the quit confirmation must bring the
		// HUD parts back.
		var confirm = Menus.Screen<ConfirmQuitViewController>("ConfirmQuit", "btn_yes", "btn_no");
		confirm.gameObject.SetActive(true);
		Menus.Click(confirm, "btn_no", 20);
		Assert.True(player.gameObject.activeSelf && minimap.gameObject.activeSelf);
	}
}
