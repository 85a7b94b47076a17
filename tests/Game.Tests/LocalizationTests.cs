/*
 * Checks TSLocalization through labels that carry a TSLabelLocalization key. Their texts switch
 * with the loaded language and unknown keys show the key itself. A first run without a saved
 * language settles on English and saves it, and an unknown language is refused.
 */
using UnityEngine;
using Xunit;

public class LocalizationTests : GameTest
{
	UILabel Label(string key)
	{
		var go = new GameObject("lbl_" + key);
		UILabel label = go.AddComponent<UILabel>();
		go.AddComponent<TSLabelLocalization>().key = key;
		return label;
	}

	[Fact]
	public void LabelsFollowTheLanguageAndUnknownKeysShowTheKey()
	{
		GameSettings.Instance.Localization = "English";
		UILabel quit = Label("menu_messagepopup_quit_title"), unknown = Label("no_such_key");
		EngineLoop.RunFrames(1);
		Assert.Equal("Quit", quit.text);
		Assert.Equal("no_such_key", unknown.text);

		// Loading a language updates the live labels without running a frame.
		Assert.True(TSLocalization.Instance.LoadLocalization("Frisian"));

		Assert.Equal("Ôfslute", quit.text);
		Assert.Equal("no_such_key", unknown.text);
		Assert.NotNull(quit.trueTypeFont);
	}

	[Fact]
	public void WithoutASavedLanguageTheSystemsOrEnglishIsChosenAndSaved()
	{
		TSLocalization.Instance.InitLocalization();

		Assert.Equal("English", TSLocalization.Instance.CurrentLanguage);
		Assert.Equal("English", GameSettings.Instance.Localization);
		// A failed load leaves the current language unchanged.
		Assert.False(TSLocalization.Instance.LoadLocalization("Klingon"));
		Assert.Equal("English", TSLocalization.Instance.CurrentLanguage);
	}
}
