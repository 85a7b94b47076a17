/*
 * Checks the context hint HUD: which button icon and description its primary and secondary slots
 * show. It covers the player nearing a chest, being hit and opening a shop, and how the icon
 * follows the active device and the saved bindings. Build sets up a camera, a player, the context
 * tracker and the hint screen with two slots made by View. Each test then drives the state through
 * trigger messages, damage and notifications, and reads the slots through AssertShows.
 */
using System.Collections;
using InControl;
using UnityEngine;
using Xunit;

public class HintTests : SceneTest
{
	/// <summary>
	/// Set by Build; every test calls Build before reading it.
	/// </summary>
	ContextSenstiveHelperViewController hints;

	static ContextSenstiveHelperViewController.HelperView View(Component hud, string name)
	{
		UIWidget widget = Menus.Add<UIWidget>(hud, name);
		// Each slot starts hidden, so an activeSelf of true shows that the controller switched it
		// on.
		widget.gameObject.SetActive(false);
		return new ContextSenstiveHelperViewController.HelperView
		{
			widget = widget,
			sprite = Menus.Add<UISprite>(widget, "img_button"),
			buttonLabel = Menus.Add<UILabel>(widget, "lbl_button"),
			descriptionLabel = Menus.Add<UILabel>(widget, "lbl_description")
		};
	}

	/// <summary>The player, the hint tracker and the HUD's two hint slots.</summary>
	Player Build()
	{
		Scene.Camera();
		Player player = Scene.Player(Vector3.zero);
		new GameObject("ContextTracker").AddComponent<ContextSensitivityTracker>();
		hints = Menus.Screen<ContextSenstiveHelperViewController>("ContextHelper");
		// The hint definitions come from this asset in Resources, and the icon and text keys
		// compared below are expected to match it.
		hints.contextSensitiveHelper = Resources.Load<SOContextSensitiveHelper>("ContextSensitiveHelper");
		hints.primaryObject = View(hints, "primary");
		hints.secondaryObject = View(hints, "secondary");
		hints.gameObject.SetActive(true);
		// Two frames let the screen and the tracker wake before the tests drive them.
		EngineLoop.RunFrames(2);
		return player;
	}

	void AssertShows(ContextSenstiveHelperViewController.HelperView view, string icon, string text)
	{
		Assert.True(view.widget.gameObject.activeSelf);
		Assert.Equal(icon, view.sprite.spriteName);
		Assert.Equal(Menus.Text(text), view.descriptionLabel.text);
	}

	[Fact]
	public void NearAChestOrAnEnemyTheHintShowsThePadIconOfTheCurrentBinding()
	{
		Player player = Build();
		TreasureChest chest = Scene.Chest("Chest_1", Vector3.forward);
		chest.SendMessage("OnTriggerEnter", player.collider);
		// Before the device switches to gamepad, the chest's slot is shown with an empty icon and
		// empty text.
		AssertShows(hints.primaryObject, "", "");

		PlayerValues.ActiveControllerType = ControllerType.Gamepad;
		NotificationCenter.PostNotification(ContextSenstiveHelperViewController.NotificationOnActiveDeviceChanged, chest);
		AssertShows(hints.primaryObject, "gamepad_Action4", "gui_hint_interact");

		CotDActionSet bindings = CotDActionSet.LoadActionSet();
		// Interact is moved to Action3 and saved. The trigger is then left and re-entered after
		// the bindings notification before Action3 is expected.
		bindings.Interact.ClearBindings();
		bindings.Interact.AddBinding(new DeviceBindingSource(InputControlType.Action3));
		CotDActionSet.SaveActionSet(bindings);
		NotificationCenter.PostNotification("NotificationKeyBindingsChanged", chest);
		chest.SendMessage("OnTriggerExit", player.collider);
		Assert.False(hints.primaryObject.widget.gameObject.activeSelf);
		chest.SendMessage("OnTriggerEnter", player.collider);
		AssertShows(hints.primaryObject, "gamepad_Action3", "gui_hint_interact");

		// A hit from an enemy pushes the attack hint into the primary slot. Interact moves to the
		// secondary slot and keeps its rebound Action3 icon.
		player.Damage(5, 0, Scene.Swordsman(Vector3.back));
		AssertShows(hints.primaryObject, "gamepad_Action1", "gui_hint_simple_attack");
		AssertShows(hints.secondaryObject, "gamepad_Action3", "gui_hint_interact");
	}

	[Fact]
	public void TheInteractHintMakesWayForTheAttackHintAndComesBack()
	{
		PlayerValues.ActiveControllerType = ControllerType.Gamepad;
		Player player = Build();
		Scene.Chest("Chest_1", Vector3.forward).SendMessage("OnTriggerEnter", player.collider);
		// Damage with no attacker still raises the attack hint.
		player.Damage(5, 0, null);
		AssertShows(hints.secondaryObject, "gamepad_Action4", "gui_hint_interact");

		EngineLoop.RunFrames(300); // the attack hint goes 4 s after the last hit
		AssertShows(hints.primaryObject, "gamepad_Action4", "gui_hint_interact");
		Assert.False(hints.secondaryObject.widget.gameObject.activeSelf);

		// A new hit restores the same two-slot order as before the timeout.
		player.Damage(5, 0, null);
		AssertShows(hints.primaryObject, "gamepad_Action1", "gui_hint_simple_attack");
		AssertShows(hints.secondaryObject, "gamepad_Action4", "gui_hint_interact");
	}

	[Fact]
	public void TheOpenShopShowsTheBuyAndCloseHintsUntilItCloses()
	{
		PlayerValues.ActiveControllerType = ControllerType.Gamepad;
		Build();
		// The shop type travels in the notification data. A Health shop shows close in the primary
		// slot and buy in the secondary.
		NotificationCenter.PostNotification("NotificationOpenShop", hints, new Hashtable { { "shopType", "Health" } });
		AssertShows(hints.primaryObject, "gamepad_Action2", "gui_hint_close_upgrade");
		AssertShows(hints.secondaryObject, "gamepad_Action1", "gui_hint_buy_upgrade");

		// Closing the panel hides both slots rather than just clearing their text.
		NotificationCenter.PostNotification(UpgradesViewController.NotificationCloseUpgradesPanel, hints);
		Assert.False(hints.primaryObject.widget.gameObject.activeSelf);
		Assert.False(hints.secondaryObject.widget.gameObject.activeSelf);
	}
}
