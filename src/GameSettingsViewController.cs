/*
 * Edits resolution, quality, fullscreen, audio volumes and language in a local Settings copy that
 * is taken from the GameSettings singleton each time the view transitions in. The apply button is
 * enabled only while that copy differs from GameSettings. Volume edits are sent to
 * GameSettings.SetAudioSettings at once as a preview, while the other edits wait for apply.
 * ApplySettings copies the local values into GameSettings: if resolution, quality or fullscreen
 * changed, it applies them and opens a 15-second countdown popup whose yes saves and whose no
 * restores the previous screen values, otherwise it saves at once. Leaving with unapplied changes
 * asks whether to apply them first, and declining reloads the saved settings.
 */
using UnityEngine;
using System.Collections.Generic;
using FENRIREX;

public class GameSettingsViewController : ViewController
{
	public MainMenuViewController mainMenuViewController;
	public KeyBindingViewController keyBindingViewController;
	public ViewController backViewController;
	public MessagesPopupViewController messagesPopupViewController;

	/// <summary>
	/// Snapshot of the editable values; because it is built from GameSettings, IsThereSettingChange
	/// starts out false right after construction.
	/// </summary>
	class Settings
	{
		public Settings(GameSettings gameSettings)
		{
			Localization	= gameSettings.Localization;
			ResolutionIndex	= gameSettings.ResolutionIndex;
			QualityIndex	= gameSettings.QualityIndex;
			IsFullScreen	= gameSettings.IsFullScreen;
			SfxVolume		= gameSettings.SfxVolume;
			MusicVolume		= gameSettings.MusicVolume;
		}

		public string	Localization	{ get; set; }
		public int 		ResolutionIndex	{ get; set; }
		public int 		QualityIndex	{ get; set; }
		public bool 	IsFullScreen	{ get; set; }
		public float 	SfxVolume		{ get; set; }
		public float 	MusicVolume		{ get; set; }
	}

	private GameSettings	gameSettings;
	/// <summary>
	/// When true, an apply that saves without screen changes also leaves this view;
	/// ApplySettingsFromBack sets it and WillTransitionIn clears it.
	/// </summary>
	private bool			goBackAfterSettingRenderSettings;
	/// <summary>
	/// The working copy edited by the UI, while GameSettings holds the committed values.
	/// </summary>
	private Settings		localSettings;

	public SelectableImageButton applyButton;

	[Header("Resolution")]
	[Space(4)]
#region Options UI References
	[Space(4)]
	[Header("Options UI References")]
	public UILabel resolutionLabel;

	public InteractableElement decreaseResolutionButton;
	public InteractableElement increaseResolutionButton;
	public InteractableElement resolutionElement;

	/// <summary>
	/// Filled from Screen.resolutions in WillTransitionIn; ResolutionIndex indexes into this list.
	/// </summary>
	List<Resolution> supportedResolutions = new List<Resolution>();

	[Header("Quality")]
	[Space(4)]
	public UILabel qualityLabel;

	public InteractableElement decreaseQualityButton;
	public InteractableElement increaseQualityButton;
	public InteractableElement qualityElement;

	[Space(4)]

	[Header("Fullscreen")]
	public InteractableElement windowedButton;
	public UISprite sprite_windowed_checked;

	[Header("Audio")]
	[Space(4)]
	public UISlider musicSlider;
	public UISlider sfxSlider;
	public UILabel musicValueLabel;
	public UILabel sfxValueLabel;
#endregion

	[Header("Language")]	
	public InteractableElement languageElement;
	public UILabel languageLabel;

	/// <summary>
	/// Filled from QualitySettings.names; QualityIndex indexes into this list.
	/// </summary>
	private List<string> qualityNames = new List<string>();

	// Apply button confirm
	private bool	applyingFromBack;
	/// <summary>
	/// Committed screen values saved by ApplySettings before it overwrites them;
	/// KeepResolutionSettings_No restores them.
	/// </summary>
	private int		previousResolutionIndex;
	private int		previousQualityIndex;
	private bool	previousFullScreen;

	// Use this for initialization
	void Start ()
	{
		// Sets this NGUI panel's draw-order depth to 10.
		GetComponent<UIPanel>().depth = 10;

		// Music navigation
		InteractableElement musicThumbInteractableElement = musicSlider.thumb.GetComponent<InteractableElement>();
		// Each left or right navigation event on the slider thumb moves the volume by 0.01.
		musicThumbInteractableElement.onDirectionalNavigate += (newDir, prevDir) =>
		{
			if (newDir == InteractableElement.DirectionalElement.Direction.Left)
			{
				musicSlider.value = MusicVolume - 0.01f;
			}

			if (newDir == InteractableElement.DirectionalElement.Direction.Right)
			{
				musicSlider.value = MusicVolume + 0.01f;
			}
		};

		// Sfx navigation
		InteractableElement sfxThumbInteractableElement = sfxSlider.thumb.GetComponent<InteractableElement>();
		sfxThumbInteractableElement.onDirectionalNavigate += (newDir, prevDir) =>
		{
			if (newDir == InteractableElement.DirectionalElement.Direction.Left)
			{
				sfxSlider.value = SfxVolume - 0.01f;
			}
			
			if (newDir == InteractableElement.DirectionalElement.Direction.Right)
			{
				sfxSlider.value = SfxVolume + 0.01f;
			}
		};

		// Resolution navigation
		resolutionElement.onDirectionalNavigate += (newDir, prevDir) =>
		{
			// Resolution, quality and language change only on a new press into Left or Right, not
			// when the previous direction was already the same, unlike the sliders.
			if (newDir == InteractableElement.DirectionalElement.Direction.Left && prevDir != InteractableElement.DirectionalElement.Direction.Left)
			{
				btn_res_arrow_left_OnClick();
			}

			if (newDir == InteractableElement.DirectionalElement.Direction.Right && prevDir != InteractableElement.DirectionalElement.Direction.Right)
			{
				btn_res_arrow_right_OnClick();
			}
		};

		// Quality navigation
		qualityElement.onDirectionalNavigate += (newDir, prevDir) =>
		{
			if (newDir == InteractableElement.DirectionalElement.Direction.Left && prevDir != InteractableElement.DirectionalElement.Direction.Left)
			{
				btn_quality_arrow_left_OnClick();
			}
			
			if (newDir == InteractableElement.DirectionalElement.Direction.Right && prevDir != InteractableElement.DirectionalElement.Direction.Right)
			{
				btn_quality_arrow_right_OnClick();
			}
		};

		// Langauge navigation
		languageElement.onDirectionalNavigate += (newDir, prevDir) =>
		{
			if (newDir == InteractableElement.DirectionalElement.Direction.Left && prevDir != InteractableElement.DirectionalElement.Direction.Left)
			{
				btn_language_arrow_left_OnClick();
			}
			
			if (newDir == InteractableElement.DirectionalElement.Direction.Right && prevDir != InteractableElement.DirectionalElement.Direction.Right)
			{
				btn_language_arrow_right_OnClick();
			}
		};

		// Falls back to a scene search when no popup was assigned in the inspector.
		if (messagesPopupViewController == null)
		{
			messagesPopupViewController = FindObjectOfType<MessagesPopupViewController>();
		}
	}

	/// <summary>
	/// Runs each time the view appears, so any unapplied edits from an earlier visit are dropped
	/// for a fresh copy.
	/// </summary>
	protected override void WillTransitionIn()
	{
		base.WillTransitionIn();

		// Get the game settings
		gameSettings = Singleton<GameSettings>.Instance;

		// Get a list of supported resolutions
		supportedResolutions = new List<Resolution>(Screen.resolutions);

		qualityNames = new List<string>(QualitySettings.names);

		goBackAfterSettingRenderSettings = false;

		// Must come before the UI update below, because every display property reads
		// localSettings.
		localSettings = new Settings(gameSettings);

		// Update UI
		resolutionLabel.text		= Resolution;
		qualityLabel.text			= QualityLocalized;
		sprite_windowed_checked.gameObject.SetActive(!FullScreen);
		musicValueLabel.text		= MusicVolumePercent;
		sfxValueLabel.text			= SfxVolumePercent;
		musicSlider.value			= MusicVolume;
		sfxSlider.value				= SfxVolume;
		languageLabel.text			= LanguageText;

		// Save the current screen settings
		previousResolutionIndex		= gameSettings.ResolutionIndex;

		// Recomputes the apply button against the fresh copy.
		UpdateApplyButtonState();
	}

#region Resolution

	/// <summary>
	/// Outside play mode it returns a fixed editor placeholder. The Windows web player format
	/// leaves out the refresh rate.
	/// </summary>
	public string Resolution
	{
		get
		{
			if (!Application.isPlaying)
			{
				// Editor dummy data
				return "1920 X 1080 60HZ";
			}
			else
			{
				// Assumes ResolutionIndex lies within this device's supportedResolutions list.
				int width	= supportedResolutions[localSettings.ResolutionIndex].width;
				int height	= supportedResolutions[localSettings.ResolutionIndex].height;
				int hertz 	= supportedResolutions[localSettings.ResolutionIndex].refreshRate;

	            if (Application.platform == RuntimePlatform.WindowsWebPlayer)
	            {
					return string.Format("{0} X {1}", width, height);
				}
				else
				{
					return string.Format("{0} X {1} {2}HZ", width, height, hertz);
				}
			}
		}
	}

	public void btn_res_arrow_left_OnClick()
	{
		PreviousResolution();
		resolutionLabel.text = Resolution;
	}

	public void btn_res_arrow_right_OnClick()
	{
		NextResolution();
		resolutionLabel.text = Resolution;
	}

	/// <summary>
	/// Wraps to the first entry; with 5 resolutions, index 4 steps to 0.
	/// </summary>
	public void NextResolution()
	{
		++localSettings.ResolutionIndex;

		if (localSettings.ResolutionIndex >= supportedResolutions.Count)
		{
			localSettings.ResolutionIndex = 0;
		}

		UpdateApplyButtonState();
	}

	/// <summary>
	/// Wraps to the last entry; with 5 resolutions, index 0 steps to 4.
	/// </summary>
	public void PreviousResolution()
	{
		--localSettings.ResolutionIndex;

		if (localSettings.ResolutionIndex < 0)
		{
			localSettings.ResolutionIndex = supportedResolutions.Count - 1;
		}

		UpdateApplyButtonState();
	}

#endregion Resolution

#region Quality

	public void btn_quality_arrow_left_OnClick()
	{
		PreviousQuality();
		qualityLabel.text = QualityLocalized;
	}

	public void btn_quality_arrow_right_OnClick()
	{
		NextQuality();
		qualityLabel.text = QualityLocalized;
	}

	public string Quality
	{
		get
		{
			return (!Application.isPlaying) ? "Very High" : qualityNames[localSettings.QualityIndex];
		}
	}

	/// <summary>
	/// Quality indices 0 to 4 map to translation keys; any higher index shows the raw
	/// QualitySettings name.
	/// </summary>
	public string QualityLocalized
	{
		get
		{
			if (!Application.isPlaying)
			{
				return "Very High";
			}

			switch (localSettings.QualityIndex)
			{
				case 0:		return Singleton<TSLocalization>.Instance.GetTranslation("menu_options_quality_value_verylow");
				case 1:		return Singleton<TSLocalization>.Instance.GetTranslation("menu_options_quality_value_low");
				case 2:		return Singleton<TSLocalization>.Instance.GetTranslation("menu_options_quality_value_medium");
				case 3:		return Singleton<TSLocalization>.Instance.GetTranslation("menu_options_quality_value_high");
				case 4:		return Singleton<TSLocalization>.Instance.GetTranslation("menu_options_quality_value_veryhigh");
				
				default:	return qualityNames[localSettings.QualityIndex];
			}
		}
	}

	/// <summary>
	/// Wraps around qualityNames the same way NextResolution wraps around resolutions.
	/// </summary>
	public void NextQuality()
	{
		++localSettings.QualityIndex;
			
		if (localSettings.QualityIndex >= qualityNames.Count)
		{
			localSettings.QualityIndex = 0;
		}

		UpdateApplyButtonState();
	}
	
	public void PreviousQuality()
	{
		--localSettings.QualityIndex;
		
		if (localSettings.QualityIndex < 0)
		{
			localSettings.QualityIndex = qualityNames.Count - 1;
		}

		UpdateApplyButtonState();
	}

#endregion Quality

#region Fullscreen

	public void btn_windowed_checkbox_unchecked_OnClick()
	{
		AudioController.Play("ButtonPress");

		// The checkmark marks windowed mode, so it is shown when the new value is not fullscreen.
		bool isFullscreen = !FullScreen;		// Flip it
		sprite_windowed_checked.gameObject.SetActive(!isFullscreen);
		FullScreen = isFullscreen;

		UpdateApplyButtonState();
	}

	public bool FullScreen
	{
		get
		{
			return (!Application.isPlaying) ? true : localSettings.IsFullScreen;
		}
		set
		{
			if (localSettings.IsFullScreen != value)
			{
				localSettings.IsFullScreen = value;
			}
		}
	}

#endregion Fullscreen

#region Audio

	/// <summary>
	/// Stores the value through the MusicVolume setter, which also previews it, then refreshes the
	/// percent label.
	/// </summary>
	public void OnMusicValueChanged(float val)
	{
		MusicVolume = val;
		musicValueLabel.text = MusicVolumePercent;
	}

	public void OnSfxValueChanged(float val)
	{
		SfxVolume = val;
		sfxValueLabel.text = SfxVolumePercent;
	}

	public float SfxVolume
	{
		get
		{
			return (!Application.isPlaying) ? 1.0f : localSettings.SfxVolume;
		}
		set
		{
			// Out-of-range values leave the stored volume unchanged, but audio is still re-sent
			// and the apply button refreshed. The live preview means unapplied volumes are audible
			// until GoBackFromMessagesPopup or btn_key_binding_OnClick reload the saved settings.
			if (value >= 0.0f && value <= 1.0f && localSettings.SfxVolume != value)
			{
				localSettings.SfxVolume = value;
			}

			gameSettings.SetAudioSettings(localSettings.MusicVolume, localSettings.SfxVolume);

			UpdateApplyButtonState();
		}
	}

	public string SfxVolumePercent
	{
		get
		{
			if (!Application.isPlaying)
			{
				return "100";
			}
			else
			{
				// A value of 0.001 or below shows "OFF"; otherwise it is a truncated percent, so
				// 0.456 shows "45".
				return (localSettings.SfxVolume <= 0.001f) ? "OFF" : ((int)(localSettings.SfxVolume * 100.0f)).ToString();
			}
		}
	}

	public float MusicVolume
	{
		get
		{
			return (!Application.isPlaying) ? 1.0f : localSettings.MusicVolume;
		}
		set
		{
			if (value >= 0.0f && value <= 1.0f && localSettings.MusicVolume != value)
			{
				localSettings.MusicVolume = value;
			}

			gameSettings.SetAudioSettings(localSettings.MusicVolume, localSettings.SfxVolume);

			UpdateApplyButtonState();
		}
	}

	public string MusicVolumePercent
	{
		get
		{
			if (!Application.isPlaying)
			{
				return "100";
			}
			else
			{
				return (localSettings.MusicVolume <= 0.001f) ? "OFF" : ((int)(localSettings.MusicVolume * 100.0f)).ToString();
			}
		}
	}
#endregion

#region Language
	
	public string LanguageText
	{
		get
		{
			if (!Application.isPlaying)
			{
				return "ENGLISH";
			}
			else
			{
				// An index of -1 means the stored language is not in the localization list; the
				// error is logged and "ENGLISH" is shown.
				int index = Singleton<TSLocalization>.Instance.GetLanguageIndex(localSettings.Localization);
				if (index == -1)
				{
					Debug.LogError("Something went wrong with setting local localization setting!");
					return "ENGLISH";
				}
				return Singleton<TSLocalization>.Instance.GetAllLanguagesNames[index].settingsName;
			}
		}
	}

	public void btn_language_arrow_left_OnClick()
	{
		// An unknown current language logs a warning and leaves both the setting and the label
		// unchanged.
		int index = Singleton<TSLocalization>.Instance.GetLanguageIndex(localSettings.Localization);

		if (index == -1)
		{
			Debug.LogWarning("Unexpected error, current language name [" + localSettings.Localization + "] doesn't exist in list of languages!");
			return;
		}

		string prevLang = Singleton<TSLocalization>.Instance.GetPreviousLanguage(index);
		localSettings.Localization = prevLang;
		languageLabel.text = LanguageText;

		UpdateApplyButtonState();
	}

	public void btn_language_arrow_right_OnClick()
	{
		int index = Singleton<TSLocalization>.Instance.GetLanguageIndex(localSettings.Localization);

		if (index == -1)
		{
			Debug.LogWarning("Unexpected error, current language name [" + localSettings.Localization + "] doesn't exist in list of languages!");
			return;
		}

		string nextLang = Singleton<TSLocalization>.Instance.GetNextLanguage(index);
		localSettings.Localization = nextLang;
		languageLabel.text = LanguageText;

		UpdateApplyButtonState();
	}

#endregion Language

#region Key bindings

	/// <summary>
	/// Reloads the saved settings and re-applies audio before leaving, so previewed volumes revert.
	/// </summary>
	public void btn_key_binding_OnClick()
	{
		AudioController.Play("ButtonPress");

		gameSettings.LoadSavedSettings();
		gameSettings.SetAudioSettings();

		// Relagate control to key binding
		keyBindingViewController.backViewController = this;
		TransitionToViewController(keyBindingViewController);
	}

#endregion Key bindings

#region Reset to default

	public void btn_default_OnClick()
	{
		AudioController.Play("ButtonPress");

		// Yes resets GameSettings to defaults, and either answer returns to the view behind the
		// popup.
		messagesPopupViewController.SetOnOkAndCancel(	this,
														ResetToDefault_Yes,
														ResetToDefault_No,
														PopupMessagesKeys.ConfirmResetSettings);

		TransitionToViewController(messagesPopupViewController);
	}

	public void btn_reset_achievement_OnClick()
	{
		Debug.Log("reset achievemnt clicked");
		AchievementsController.ResetAchievements();
	}

	public void btn_get_achievement_OnClick()
	{
		Debug.Log("get achievement clicked");
		AchievementsController.AwardAchievement("achievement_get_sword", 0);
	}

	void ResetToDefault_Yes()
	{
		gameSettings.ResetGameSettings();
		messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
	}

	void ResetToDefault_No()
	{
		messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
	}

#endregion Reset to default

#region Apply

	/// <summary>
	/// Does nothing when the local copy matches GameSettings.
	/// </summary>
	public void btn_apply_OnClick()
	{
		AudioController.Play("ButtonPress");

		if (IsThereSettingChange())
		{
			ApplySettings();
			UpdateApplyButtonState();
		}
	}

#endregion Apply

#region Back

	/// <summary>
	/// Runs when the countdown popup is confirmed; it saves whatever GameSettings now holds. After
	/// a back-prompt apply, if the three screen values match, it leaves to the main menu when one
	/// is set, otherwise it unlocks the pause panel and goes to backViewController. A normal apply
	/// returns to the view behind the popup.
	/// </summary>
	void KeepResolutionSettings_Yes()
	{
		gameSettings.SaveCurrentSettings();

		if (applyingFromBack)
		{
			bool areResolutionSettingsChanged = 
				gameSettings.ResolutionIndex != localSettings.ResolutionIndex ||
				gameSettings.QualityIndex != localSettings.QualityIndex ||
				gameSettings.IsFullScreen != localSettings.IsFullScreen;

			if (!areResolutionSettingsChanged)
			{
				if (mainMenuViewController != null)
				{
					messagesPopupViewController.TransitionToViewController(mainMenuViewController);
				}
				else
				{
					NotificationCenter.PostNotification(PauseViewController.NotificationUnlockPausePanel, this);
					messagesPopupViewController.TransitionToViewController(backViewController);
				}
			}
		}
		else
		{
			messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
		}

		// Cleared on every outcome, so the next apply starts as a normal apply.
		applyingFromBack = false;
	}

	/// <summary>
	/// Restores only the screen values saved by ApplySettings, then applies and saves them, so
	/// audio and language from the same apply stay committed.
	/// </summary>
	void KeepResolutionSettings_No()
	{
		gameSettings.ResolutionIndex	= previousResolutionIndex;
		gameSettings.QualityIndex		= previousQualityIndex;
		gameSettings.IsFullScreen		= previousFullScreen;
		gameSettings.SetResolutionSettings();
		gameSettings.SaveCurrentSettings();

		messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);

		applyingFromBack = false;
	}

	/// <summary>
	/// With pending changes, a popup offers ApplySettingsFromBack for yes and
	/// GoBackFromMessagesPopup for no. With none, it leaves to the main menu when one is set,
	/// otherwise it unlocks the pause panel and returns to backViewController.
	/// </summary>
	void btn_back_OnClick()
	{
		AudioController.Play("ButtonPress");

		if (IsThereSettingChange())
		{
			messagesPopupViewController.SetOnOkAndCancel(	this,
															ApplySettingsFromBack,
															GoBackFromMessagesPopup,
															PopupMessagesKeys.ConfirmSaveSettings);

			TransitionToViewController(messagesPopupViewController);
		}
		else if (mainMenuViewController != null)
		{
			TransitionToViewController(mainMenuViewController);
		}
		else
		{
			NotificationCenter.PostNotification(PauseViewController.NotificationUnlockPausePanel, this);
			TransitionToViewController(backViewController);
		}
	}

	/// <summary>
	/// Marks the apply as coming from back and sets goBackAfterSettingRenderSettings, so
	/// ApplySettings leaves the view once it saves without screen changes. With screen changes, the
	/// countdown popup reuses the popup already on screen through FakeTransitionIn.
	/// </summary>
	void ApplySettingsFromBack()
	{
		applyingFromBack = true;

		// Save local settings
		Settings cache = localSettings;

		// Reload
		localSettings = cache;

		// Update UI
		resolutionLabel.text	= Resolution;
		qualityLabel.text		= QualityLocalized;
		sprite_windowed_checked.gameObject.SetActive(!FullScreen);
		musicValueLabel.text	= MusicVolumePercent;
		sfxValueLabel.text		= SfxVolumePercent;
		musicSlider.value		= MusicVolume;
		sfxSlider.value			= SfxVolume;

		goBackAfterSettingRenderSettings = true;
		ApplySettings();
	}

	/// <summary>
	/// Declining: it reloads the saved settings and re-applies audio to undo the volume previews,
	/// then returns behind the popup.
	/// </summary>
	void GoBackFromMessagesPopup()
	{
		gameSettings.LoadSavedSettings();
		gameSettings.SetAudioSettings();

		messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
	}

#endregion Back

#region Settings Manipulation Logic

	/// <summary>
	/// Linear search that returns the first matching index, or 0 when no entry matches.
	/// </summary>
	int GetSelectedResolutionIndex(Resolution currentResolution, List<Resolution> supportedResolutions)
	{
		for (int i = 0; i < supportedResolutions.Count; ++i)
		{
			if (AreResolutionEqual(supportedResolutions[i], currentResolution))
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// Resolutions count as equal only when width, height and refresh rate all match.
	/// </summary>
	bool AreResolutionEqual(Resolution resolutionA, Resolution resolutionB)
	{
		if (resolutionA.height	!= resolutionB.height)			{ return false; }
		if (resolutionA.width	!= resolutionB.width)			{ return false; }
		if (resolutionA.refreshRate	!= resolutionB.refreshRate)	{ return false; }

		return true;
	}

	void ApplySettings()
	{
		// Must be computed before the copy below, because afterwards GameSettings and
		// localSettings hold the same values.
		bool areResolutionSettingsChanged = 
			gameSettings.ResolutionIndex != localSettings.ResolutionIndex ||
			gameSettings.QualityIndex != localSettings.QualityIndex ||
			gameSettings.IsFullScreen != localSettings.IsFullScreen;

		// Save the current screen settings before we change them, in case we don't accept the changes and need to revert back
		previousResolutionIndex		= gameSettings.ResolutionIndex;
		previousQualityIndex		= gameSettings.QualityIndex;
		previousFullScreen			= gameSettings.IsFullScreen;

		// Set the new settings
		gameSettings.ResolutionIndex	= localSettings.ResolutionIndex;
		gameSettings.QualityIndex		= localSettings.QualityIndex;
		gameSettings.IsFullScreen		= localSettings.IsFullScreen;
		gameSettings.SfxVolume			= localSettings.SfxVolume;
		gameSettings.MusicVolume		= localSettings.MusicVolume;
		gameSettings.Localization		= localSettings.Localization;
		// Language and audio take effect at once, whether or not the screen values changed.
		gameSettings.SetLocalization();
		gameSettings.SetAudioSettings();

		// Only apply resolution settings if they've changed
		if (!areResolutionSettingsChanged)
		{
			// Without screen changes it saves immediately and takes a new snapshot, so
			// IsThereSettingChange becomes false.
			gameSettings.SaveCurrentSettings();
			localSettings = new Settings(gameSettings);

			// Try and transition back to main menu if we had to save audio or screen settings
			if (goBackAfterSettingRenderSettings)
			{
				if (mainMenuViewController != null)
				{
					messagesPopupViewController.TransitionToViewController(mainMenuViewController);
				}
				else
				{
					NotificationCenter.PostNotification(PauseViewController.NotificationUnlockPausePanel, this);
					messagesPopupViewController.TransitionToViewController(backViewController);
				}
			}

			applyingFromBack = false;
			return;
		}

		// Now apply the settings
		gameSettings.SetResolutionSettings();
	
		// Update the UI
		UpdateApplyButtonState();

		messagesPopupViewController.SetOnOkAndCancelWithCountDown(	this,
																	KeepResolutionSettings_Yes,
																	KeepResolutionSettings_No,
																	15.0f,
																	PopupMessagesKeys.ConfirmKeepSettings);

		// In a back-prompt apply the popup is already showing, so it is faked in rather than
		// transitioned to.
		if (applyingFromBack)
		{
			messagesPopupViewController.FakeTransitionIn();
		}
		else
		{
			TransitionToViewController(messagesPopupViewController);
		}
	}

	/// <summary>
	/// Saves the committed values, re-snapshots the local copy so no change is pending, and returns
	/// behind the popup.
	/// </summary>
	void KeepApplySettings()
	{
		gameSettings.SaveCurrentSettings();

		// Take snapshot of current settings
		this.localSettings = new Settings(gameSettings);

		// Go back to the view controller behind the messages popup
		messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
	}

	/// <summary>
	/// Discards committed but unsaved values by reloading the saved ones, re-applies screen and
	/// audio settings, then re-snapshots.
	/// </summary>
	void ReloadOldSettings()
	{
		gameSettings.LoadSavedSettings();
		gameSettings.SetResolutionSettings();
		gameSettings.SetAudioSettings();

		// Take snapshot of current settings
		this.localSettings = new Settings(gameSettings);

		// Go back to the view controller behind the messages popup
		messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
	}

	/// <summary>
	/// Compares field by field. Volumes are compared as exact floats, so any slider movement counts
	/// as a change, and languages are compared as string values.
	/// </summary>
	bool IsThereSettingChange()
	{
		if (gameSettings.ResolutionIndex != localSettings.ResolutionIndex)	{ return true; }
		if (gameSettings.QualityIndex != localSettings.QualityIndex)		{ return true; }
		if (gameSettings.IsFullScreen != localSettings.IsFullScreen)		{ return true; }
		if (gameSettings.SfxVolume != localSettings.SfxVolume)				{ return true; }
		if (gameSettings.MusicVolume != localSettings.MusicVolume)			{ return true; }
		if (gameSettings.Localization != localSettings.Localization)		{ return true; }

		return false;
	}

	/// <summary>
	/// Called after every edit, so the button's enabled state always follows IsThereSettingChange.
	/// </summary>
	void UpdateApplyButtonState()
	{
		if (IsThereSettingChange())		applyButton.SetEnabled("btn_apply", true);
		else							applyButton.SetEnabled("btn_apply", false);
	}

#endregion Settings Manipulation Logic
}
