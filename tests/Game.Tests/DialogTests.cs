/*
 * Checks the dialog database, the cutscene subtitle export and the subtitle step against English,
 * Frisian and Italian texts from the game data. Lines walks a conversation along its
 * NextDialogEntry links. Tests set the language through GameSettings, TSLocalization or the active
 * language setting before reading any text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class DialogTests : SceneTest
{
	static List<CDDialogEntry> Lines(CDConversation conversation)
	{
		var lines = new List<CDDialogEntry>();
		// The walk starts at the first dictionary entry and follows NextDialogEntry until
		// int.MinValue. The starting entry is never added, so M1_Intro yields only its two spoken
		// lines.
		for (CDDialogEntry entry = conversation.DialogEntries.Values.First(); entry.NextDialogEntry != int.MinValue; )
			lines.Add(entry = conversation.DialogEntries[entry.NextDialogEntry]);
		return lines;
	}

	[Fact]
	public void TheDatabaseGivesLinesInLinkOrderWithActorsAndTextInTheLanguage()
	{
		GameSettings.Instance.Localization = "English";
		List<CDDialogEntry> lines = Lines(DialogCenter.GetConversation("M1_Intro"));

		Assert.Equal(new[] { "Rintsje", "Pier" }, lines.Select(l => l.Actor.Name));
		Assert.Equal(new[] { true, false }, lines.Select(l => l.Conversant.IsPlayer));
		Assert.Equal("Then I will drive them off.", lines[1].Dialogue);
		// The same entry object gives the new language's text, so Dialogue is resolved when it is
		// read.
		Assert.True(TSLocalization.Instance.LoadLocalization("Frisian"));
		Assert.Equal("Dan jei ik se fuort.", lines[1].Dialogue);
		Assert.Null(DialogCenter.GetConversation("No_Such_Title"));
	}

	[Fact]
	public void CutscenesToXmlWritesEverySubtitle()
	{
		var export = Scene.Make("Export", Vector3.zero).AddComponent<CutscenesToXML>();
		export.cutsceneSubtitles = Resources.Load<SOCutsceneSubtitles>("Cutscene_Subtitles");
		export.gameObject.SetActive(true);
		EngineLoop.RunFrames(1);

		// A frame after activation, the export has written subtitles.xml into the data path.
		string xml = File.ReadAllText(Path.Combine(Application.dataPath, "subtitles.xml"));
		var read = (CutscenesToXML.CutsceneSubtitles_Export)new XmlSerializer(typeof(CutscenesToXML.CutsceneSubtitles_Export)).Deserialize(new StringReader(xml));
		// The escaped \\n keeps a literal backslash-n in the XML, while the subtitle step is
		// expected to show a real line break.
		Assert.Equal("De Swarte Heap\\nplonderet it lân.", read.Cutscenes.Single().Subtitles[1].frisianTranslation);
	}

	[Fact]
	public void ACutsceneLineInItalianShowsItsItalianTranslation()
	{
		GameSettings.Instance.Localization = "English";
		Assert.True(TSLocalization.Instance.IsLanguagesSet);
		// Italian is chosen through the active language setting alone, after English was set.
		GameController.Instance.activeLanguageSetting = new LanguageSetting { name = "Italian" };
		var line = new SOCutsceneSubtitles.Cutscene_Subtitle.SubtitleEntry { english = "Friesland, 1515.", italianTranslation = "Frisia, 1515." };

		Assert.Equal("Frisia, 1515.", line.GetText());
	}

	[Fact]
	public void ASubtitleStepShowsItsCutscenesLineInTheLanguage()
	{
		GameSettings.Instance.Localization = "Frisian";
		Singleton<LevelLoader>.Instance.LoadLevelASync("Cutscene_Intro");
		EngineLoop.RunFrames(2);
		GameObject go = Scene.Make("Subtitle", Vector3.zero);
		var step = go.AddComponent<TSSubtitle>();
		step.subtitleIndex = 1;
		step.waitTime = 3;
		step.fadeCurve = new AnimationCurve { keys = new[] { new Keyframe(), new Keyframe { time = 0.5f, value = 1 } } };
		step.subtitleLabel = go.AddComponent<UILabel>();
		go.SetActive(true);
		EngineLoop.RunFrames(1);

		step.FireAction();
		// After 60 frames the 0.5-second fade is over and the 3-second wait has not ended, so the
		// label shows at full alpha.
		EngineLoop.RunFrames(60);
		Assert.Equal("De Swarte Heap\nplonderet it lân.", step.subtitleLabel.text);
		Assert.Equal(1, step.subtitleLabel.alpha);
	}
}
