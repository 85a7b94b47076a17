/*
 * Tests the save-point round trip of a mission: position, gold, specials, objectives and fog set
 * before the save point must come back after a reset and a continue from the menu. Clearing the
 * save must delete the save and fog files. A truncated save logs an exception and loads no level.
 * A save naming an unknown save point goes back to the main menu. After death the save reloads,
 * and quitting to the menu wipes the progress.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : MissionTest
{
	[Fact]
	public void SavePointThenContinueRestoresTheGameAndResumesAfterIt()
	{
		StartNewGame();
		player.transform.position = new Vector3(4, 0, 3);
		PlayerValues.GoldCurrency = 120;
		PlayerValues.SetSpecialUnlocked(2);
		MissionObjectivesController.RegisterObjective("Mission1", "OpenGate");
		// The objectives are captured as JSON so that the whole restored state can be compared
		// after the reload.
		string objectives = MissionObjectivesController.ToJSON();
		PlayerValues.fogTexture.SetPixel(1, 1, Color.white);
		WalkToTheSavePoint();
		Assert.True(File.Exists(SavePath));
		Assert.True(File.Exists(Path.Combine(DataPath, "fogofwar.png")));

		// The reset begins a new run, so only what was written to disk can come back.
		EngineLoop.Reset();
		StartFromMenu();
		AwaitMission();
		EngineLoop.RunFrames(2);

		Assert.Equal(Farm, Application.loadedLevelName);
		Assert.True(bridge.activeSelf);
		Assert.True(fence.activeSelf);
		Assert.Equal(new Vector3(4, 0, 3), player.transform.position);
		Assert.Equal(120, PlayerValues.GoldCurrency);
		Assert.True(PlayerValues.IsSpecialUnlocked(2));
		Assert.Equal(objectives, MissionObjectivesController.ToJSON());
		Assert.Equal(Color.white, PlayerValues.fogTexture.GetPixel(1, 1));
		Assert.True(GameState.Instance.EnableControls);

		GameState.Instance.ClearSaveGame();
		Assert.Empty(Directory.GetFiles(DataPath, "*.cotd"));
		Assert.False(File.Exists(Path.Combine(DataPath, "fogofwar.png")));
	}

	[Fact]
	public void ACorruptSaveLoadsNothingAndAMissingSavePointGoesBackToTheMenu()
	{
		StartNewGame();
		WalkToTheSavePoint();
		string json = File.ReadAllText(SavePath);

		EngineLoop.Reset();
		// Cut to its first 40 characters, the JSON no longer parses; the listener records each log
		// kind so the exception can be asserted.
		File.WriteAllText(SavePath, json.Substring(0, 40));
		var logged = new List<string>();
		Debug.Listener = (kind, message) => logged.Add(kind);
		StartFromMenu();
		EngineLoop.RunFrames(300);
		Assert.Contains("Exception", logged);
		Assert.Equal("", Application.loadedLevelName);

		EngineLoop.Reset();
		File.WriteAllText(SavePath, json.Replace("Save1", "Save9"));
		StartFromMenu();
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Main_Menu", 600));
	}

	[Fact]
	public void AfterDeathTheSaveReloadsAndQuitToMenuResetsTheGame()
	{
		StartNewGame();
		PlayerValues.GoldCurrency = 50;
		WalkToTheSavePoint();
		// Gold gained after the save must be lost on restart, so 50 is expected back, not 999.
		PlayerValues.GoldCurrency = 999;
		Player killed = player;
		var data = new Hashtable();
		data["gameEndType"] = "PlayerKilled";

		NotificationCenter.PostNotification(GameEndLevelLoader.NotificationEndGame, null, data);
		EngineLoop.RunFrames(241);
		EngineLoop.SetKey(KeyCode.Space, true);
		EngineLoop.RunFrames(1);
		Assert.NotNull(GameObject.Find("RestartMissionScene"));
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("RestartMissionScene") == null, 600));

		Assert.NotEqual(killed, player);
		Assert.True(GameState.Instance.EnableControls);
		Assert.Equal(50, PlayerValues.GoldCurrency);
		Assert.True(bridge.activeSelf);

		NotificationCenter.PostNotification(GameEndLevelLoader.NotificationQuitToMainMenu, null);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Main_Menu", 600));
		EngineLoop.RunFrames(2);
		Assert.False(MissionManager.IsInitialized());
		Assert.Equal(0, PlayerValues.GoldCurrency);
		Assert.False(MissionObjectsManager.GetObjectState(Farm + "_Fence"));
	}
}
