/*
 * Checks that volume, language and a key binding saved to the settings file come back after a
 * reset, with the music volume also reaching the audio category. An unparsable file yields the
 * defaults and is rewritten with them, and a reset restores the default volume and quality.
 */
using System.IO;
using InControl;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	/// <summary>
	/// Path of the settings file, which the broken-file test overwrites and then reads back.
	/// </summary>
	string SettingsFile { get { return Path.Combine(Application.persistentDataPath, "Settings.SET"); } }

	[Fact]
	public void ChangedVolumeLanguageAndBindingComeBackInANewRun()
	{
		GameSettings settings = GameSettings.Instance;
		settings.InitSettings();
		settings.MusicVolume = 0.25f;
		settings.Localization = "Frisian";
		CotDActionSet actions = CotDActionSet.LoadActionSet();
		actions.Interact.ClearBindings();
		actions.Interact.AddBinding(new KeyBindingSource(Key.F));
		CotDActionSet.SaveActionSet(actions);
		settings.SaveCurrentSettings();

		EngineLoop.Reset();
		GameSettings.Instance.InitSettings();

		Assert.Equal(0.25f, GameSettings.Instance.MusicVolume);
		Assert.Equal(0.25f, AudioController.GetCategoryVolume("Music"));
		Assert.Equal("Frisian", GameSettings.Instance.Localization);
		Assert.Equal("F", Assert.Single(CotDActionSet.LoadActionSet().Interact.Bindings).Name);
	}

	[Fact]
	public void MissingOrBrokenFileGivesTheDefaults()
	{
		File.WriteAllText(SettingsFile, "{ not json");

		GameSettings.Instance.InitSettings();

		Assert.Equal(1f, GameSettings.Instance.MusicVolume);
		// By default the resolution is the last one listed and the quality is one below the
		// highest named level.
		Assert.Equal(Screen.resolutions.Length - 1, GameSettings.Instance.ResolutionIndex);
		Assert.Equal(QualitySettings.names.Length - 2, QualitySettings.GetQualityLevel());
		Assert.Equal(CotDActionSet.ResetActionSetToDefault(), GameSettings.Instance.KeyBindingsData);
		Assert.Contains("musicVolume", File.ReadAllText(SettingsFile));
	}

	[Fact]
	public void ResetRestoresTheDefaults()
	{
		GameSettings.Instance.SfxVolume = 0.1f;
		GameSettings.Instance.QualityIndex = 0;

		GameSettings.Instance.ResetGameSettings();

		Assert.Equal(1f, AudioController.GetCategoryVolume("SFX"));
		Assert.Equal(QualitySettings.names.Length - 2, QualitySettings.GetQualityLevel());
	}
}
