/*
 * Drives the options and key-binding screens by clicking named buttons and checks what
 * GameSettings holds after LoadSavedSettings, so the assertions cover saved values and not only
 * the ones in memory. BuildOptions creates the options screen and wires its fields. OpenOptions
 * adds the main menu, shares its popup and clicks through, so it must follow BuildOptions.
 * OpenKeyBindings builds the key screen, then opens the options and clicks into it. The fields
 * options, popup and keys are shared by these helpers and the tests.
 */
using System.Linq;
using FENRIREX;
using InControl;
using UnityEngine;
using Xunit;

public class OptionsTests : SceneTest
{
	GameSettingsViewController options;
	MessagesPopupViewController popup;

	/// <summary>The options screen with its rows.</summary>
	void BuildOptions()
	{
		options = Menus.Screen<GameSettingsViewController>("Options", "btn_apply", "btn_default", "btn_back", "btn_key_binding", "btn_quality_arrow_right", "arrow_right", "btn_windowed_checkbox_unchecked", "resolution", "quality", "language");
		options.gameObject.AddComponent<UIPanel>();
		// The language arrow is created as "arrow_right" but carries the identifier
		// btn_language_arrow_right; the tests still click it by its object name.
		Menus.Find<InteractableElement>(options, "arrow_right").elementIdentifier = "btn_language_arrow_right";
		options.applyButton = Menus.Find<SelectableImageButton>(options, "btn_apply");
		options.resolutionElement = Menus.Find<InteractableElement>(options, "resolution");
		options.qualityElement = Menus.Find<InteractableElement>(options, "quality");
		options.languageElement = Menus.Find<InteractableElement>(options, "language");
		options.resolutionLabel = Menus.Add<UILabel>(options, "lbl_resolution");
		options.qualityLabel = Menus.Add<UILabel>(options, "lbl_quality");
		options.languageLabel = Menus.Add<UILabel>(options, "lbl_language");
		options.musicValueLabel = Menus.Add<UILabel>(options, "lbl_music");
		options.sfxValueLabel = Menus.Add<UILabel>(options, "lbl_sfx");
		options.sprite_windowed_checked = Menus.Add<UISprite>(options, "img_windowed_checked");
		options.musicSlider = Menus.Add<UISlider>(options, "sld_music");
		options.sfxSlider = Menus.Add<UISlider>(options, "sld_sfx");
		foreach (UISlider slider in new[] { options.musicSlider, options.sfxSlider })
			slider.thumb = Menus.Child(slider.gameObject, "thumb", typeof(UISprite), typeof(SelectableImageButton), typeof(InteractableElement)).transform;
		// Only the music slider forwards changes to OnMusicValueChanged, reading
		// UIProgressBar.current.value, which is what makes its value label follow the slider.
		EventDelegate.Add(options.musicSlider.onChange, () => options.OnMusicValueChanged(UIProgressBar.current.value));
	}

	/// <summary>The options screen, opened from the main menu.</summary>
	MainMenuViewController OpenOptions()
	{
		BuildOptions();
		MainMenuViewController menu = Menus.MainMenu(options);
		// The main menu's popup serves the options screen too, so the prompts are read from the
		// same object.
		popup = options.messagesPopupViewController = menu.messagePopupViewController;
		options.mainMenuViewController = menu;
		Menus.Click(menu, "btn_options");
		return menu;
	}

	[Fact]
	public void ApplySavesVolumeQualityAndLanguageAfterTheKeepPrompt()
	{
		OpenOptions();
		string language = GameSettings.Instance.Localization;
		int quality = GameSettings.Instance.QualityIndex;
		// Apply stays disabled until something changes.
		Assert.False(options.applyButton.isEnabled);

		options.musicSlider.value = 0.4f;
		Menus.Click(options, "btn_quality_arrow_right", 0);
		Menus.Click(options, "arrow_right", 0);
		// Volume 0.4 shows as the percentage "40".
		Assert.Equal("40", options.musicValueLabel.text);
		Assert.True(options.applyButton.isEnabled);
		Menus.Click(options, "btn_apply");
		Assert.Equal(Menus.Text("menu_messagepopup_savesettings_title"), Menus.Find<UILabel>(popup, "lbl_popup_title").text);
		Menus.Click(popup, "btn_yes");

		GameSettings.Instance.LoadSavedSettings();
		Assert.Equal(0.4f, GameSettings.Instance.MusicVolume);
		// Quality wraps around; with 6 names at index 5, the next is (5 + 1) % 6 = 0.
		Assert.Equal((quality + 1) % QualitySettings.names.Length, GameSettings.Instance.QualityIndex);
		Assert.NotEqual(language, GameSettings.Instance.Localization);
		Assert.True(options.gameObject.activeSelf);
		// After saving, the options screen stays open and Apply is disabled again.
		Assert.False(options.applyButton.isEnabled);
	}

	[Fact]
	public void UnansweredScreenChangeRevertsWhenTheCountdownRunsOut()
	{
		OpenOptions();

		Menus.Click(options, "btn_windowed_checkbox_unchecked", 0);
		Menus.Click(options, "btn_apply", 60);
		Assert.False(GameSettings.Instance.IsFullScreen);
		Assert.Equal(string.Format(Menus.Text("menu_messagepopup_savesettings_text"), 14), Menus.Find<UILabel>(popup, "lbl_popup_message").text);
		EngineLoop.RunFrames(15 * 60);

		// When the countdown runs out after 15 * 60 frames, the screen must still be open and the
		// saved setting must be fullscreen again.
		Assert.True(options.gameObject.activeSelf);
		GameSettings.Instance.LoadSavedSettings();
		Assert.True(GameSettings.Instance.IsFullScreen);
	}

	[Fact]
	public void FromThePausePanelTheScreenChangeStillRevertsWhenTheCountdownRunsOut()
	{
		Scene.Camera();
		Scene.Player(Vector3.zero);
		BuildOptions();
		// There is no main menu on this path, so the popup is created on its own.
		popup = options.messagesPopupViewController = Menus.Popup();
		var pause = Menus.Screen<PauseViewController>("PausePanel", "btn_options");
		pause.confirmQuitViewController = Menus.Screen<ConfirmQuitViewController>("ConfirmQuit");
		pause.gameSettingsViewController = options;
		pause.gameObject.SetActive(true);
		Menus.Press(KeyCode.Escape);
		EngineLoop.RunFrames(30);
		Menus.Click(pause, "btn_options");

		Menus.Click(options, "btn_windowed_checkbox_unchecked", 0);
		Menus.Click(options, "btn_apply", 60);
		// The game is paused here, and the revert must still happen in the frames that follow.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(GameSettings.Instance.IsFullScreen);
		EngineLoop.RunFrames(15 * 60);

		Assert.True(GameSettings.Instance.IsFullScreen);
	}

	[Fact]
	public void ResetAsksThenRestoresTheDefaults()
	{
		// Saving 0.3 before opening makes the screen start at "30".
		GameSettings.Instance.MusicVolume = 0.3f;
		GameSettings.Instance.SaveCurrentSettings();
		OpenOptions();
		Assert.Equal("30", options.musicValueLabel.text);

		Menus.Click(options, "btn_default");
		Assert.Equal(Menus.Text("menu_messagepopup_resetsettings_title"), Menus.Find<UILabel>(popup, "lbl_popup_title").text);
		Menus.Click(popup, "btn_yes");

		// The default music volume is 1, shown as "100".
		Assert.Equal(1f, GameSettings.Instance.MusicVolume);
		Assert.Equal("100", options.musicValueLabel.text);
	}

	[Fact]
	public void BackWithUnsavedChangesAsksToSave()
	{
		MainMenuViewController menu = OpenOptions();
		options.musicSlider.value = 0.5f;

		// Leaving with an unsaved slider change brings up the keep-settings prompt, and "yes"
		// saves and returns to the menu.
		Menus.Click(options, "btn_back");
		Assert.Equal(Menus.Text("menu_messagepopup_keepsettings_title"), Menus.Find<UILabel>(popup, "lbl_popup_title").text);
		Menus.Click(popup, "btn_yes");

		Assert.True(menu.gameObject.activeSelf);
		GameSettings.Instance.LoadSavedSettings();
		Assert.Equal(0.5f, GameSettings.Instance.MusicVolume);

		// A later screen change still asks to be kept, and reverts unanswered.
		Menus.Click(menu, "btn_options");
		Menus.Click(options, "btn_windowed_checkbox_unchecked", 0);
		Menus.Click(options, "btn_apply", 60);
		Assert.True(popup.gameObject.activeSelf);
		EngineLoop.RunFrames(15 * 60);
		Assert.True(GameSettings.Instance.IsFullScreen);
	}

	KeyBindingViewController keys;

	/// <summary>The key-binding screen, opened from the options; each slot button holds its
	/// highlight and its label.</summary>
	void OpenKeyBindings()
	{
		string[] slots = { "btn_binding1_interact", "btn_binding2_interact", "btn_binding1_nextspecialattack", "btn_binding1_previousspecialattack", "btn_binding2_selectspecialattack1" };
		keys = Menus.Screen<KeyBindingViewController>("KeyBinding", slots.Concat(new[] { "btn_apply", "btn_default" }).ToArray());
		keys.gameObject.AddComponent<UIPanel>();
		keys.applyButton = Menus.Find<SelectableImageButton>(keys, "btn_apply");
		// editBlocker is a collider on the key screen itself.
		keys.editBlocker = keys.gameObject.AddComponent<BoxCollider>();
		foreach (string slot in slots)
		{
			GameObject button = Menus.Find<Transform>(keys, slot).gameObject;
			// Each slot's highlight starts hidden.
			Menus.Child(button, "img_selected", typeof(UISprite)).SetActive(false);
			Menus.Child(button, "lbl_key", typeof(UILabel));
		}
		OpenOptions();
		options.keyBindingViewController = keys;
		keys.messagesPopupViewController = popup;
		Menus.Click(options, "btn_key_binding");
	}

	void Bind(string slot, KeyCode key)
	{
		// Clicking a slot puts it into edit mode, and the next key pressed becomes its binding.
		Menus.Click(keys, slot, 1);
		Menus.Press(key);
	}

	static string[] Bindings(PlayerAction action)
	{
		// Binding names in slot order, so index 0 is slot 1.
		return action.Bindings.Select(b => b.Name).ToArray();
	}

	[Fact]
	public void ChosenSlotTakesTheNextKeyAndApplySavesIt()
	{
		OpenKeyBindings();
		bool posted = false;
		NotificationCenter.AddObserver(keys, KeyBindingViewController.NotificationKeyBindingsChanged, n => posted = true);

		Bind("btn_binding2_interact", KeyCode.K);

		// The slot label shows the key with a leading space.
		Assert.Equal(" K", Menus.Find<Transform>(keys, "btn_binding2_interact").GetComponentInChildren<UILabel>().text);
		Assert.True(keys.applyButton.isEnabled);
		Menus.Click(keys, "btn_apply", 1);
		Assert.True(posted);
		// Only slot 2 changes; slot 1 of Interact keeps Mouse0.
		Assert.Equal(new[] { "Mouse0", "K" }, Bindings(CotDActionSet.LoadActionSet().Interact));
	}

	[Fact]
	public void EachRowAndSlotBindsItsOwnActionAndSlot()
	{
		OpenKeyBindings();

		Bind("btn_binding1_nextspecialattack", KeyCode.N);
		Bind("btn_binding1_previousspecialattack", KeyCode.P);
		Bind("btn_binding2_selectspecialattack1", KeyCode.Z);
		Menus.Click(keys, "btn_apply", 1);

		CotDActionSet actions = CotDActionSet.LoadActionSet();
		Assert.Equal("N", Bindings(actions.SelectNextSpecial)[0]);
		Assert.Equal("P", Bindings(actions.SelectPreviousSpecial)[0]);
		// Slot 2 of the first special-attack action takes Z, while slot 1 keeps Alpha1.
		Assert.Equal(new[] { "Alpha1", "Z" }, Bindings(actions.SelectSpecialOne));
	}

	[Fact]
	public void AKeyAlreadyOnTheActionIsRefusedOneOnAnotherActionIsTaken()
	{
		OpenKeyBindings();

		Bind("btn_binding2_interact", KeyCode.Mouse0);
		// Mouse0 is already on Interact, so the edit ends without a change and Apply stays off.
		Assert.False(keys.isEditingKey);
		Assert.False(keys.applyButton.isEnabled);

		Bind("btn_binding2_interact", KeyCode.Tab);
		Menus.Click(keys, "btn_apply", 1);
		Assert.Equal("Tab", Bindings(CotDActionSet.LoadActionSet().Interact)[1]);
	}

	[Fact]
	public void ResetAsksThenRestoresTheDefaultBindings()
	{
		OpenKeyBindings();
		Bind("btn_binding2_interact", KeyCode.K);
		Menus.Click(keys, "btn_apply", 1);

		Menus.Click(keys, "btn_default");
		Assert.Equal(Menus.Text("menu_messagepopup_resetsettings_title"), Menus.Find<UILabel>(popup, "lbl_popup_title").text);
		Menus.Click(popup, "btn_yes");

		// The saved bindings must equal the default set.
		Assert.Equal(CotDActionSet.ResetActionSetToDefault(), GameSettings.Instance.KeyBindingsData);
		Assert.True(keys.gameObject.activeSelf);
	}
}
