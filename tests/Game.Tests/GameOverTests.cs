/*
 * Drives the farm's game over screen through each way a game can end. It checks the screen's text,
 * panel fade and camera effect, and then that a key press restarts the start mission. GameOver
 * builds the screen on top of the camera's image effects. The theory feeds in three endings: two
 * are raised on the player itself, and the third is posted as an end-game notification that
 * carries its own subtitle. A second test posts the set-text and show-panel notifications
 * directly, in that order.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class GameOverTests : MissionTest
{
	/// <summary>The farm's game over screen; the main camera carries the image effects it animates.</summary>
	static GameOverViewController GameOver()
	{
		// Added before the screen wakes, because the test later reads the vignette's intensity
		// from the main camera.
		Camera.main.gameObject.AddComponent<Vignetting>();
		Camera.main.gameObject.AddComponent<DepthColorCorrection>();
		var screen = Menus.Screen<GameOverViewController>("GameOver");
		screen.gameOverPanel = Menus.Add<UIWidget>(screen, "game_over_panel");
		screen.continueTextTransform = Menus.Add<UILabel>(screen, "lbl_continue").transform;
		Menus.Add<UILabel>(screen, "lbl_you_died").text = "GAME OVER";
		// The panel's fade curve rises from 0 at time 0 to 1 at time 1. The continue label's scale
		// curve goes from 1 to 1.2 over half that time. The alpha-of-1 assertion rests on the fade
		// curve ending at 1.
		screen.gameOverFadeCurve = Curves.Of(0, 0, 1, 1);
		screen.pressContinueScaleCurve = Curves.Of(0, 1, 0.5f, 1.2f);
		screen.gameObject.SetActive(true);
		return screen;
	}

	[Theory]
	[InlineData("PlayerKilled", "gui_gameover_died_subtitle")]
	[InlineData("PlayerCaptured", "gui_gameover_sneakspotted_subtitle")]
	[InlineData("PlayerLost", "Too late")]
	public void TheEndShowsItsSubtitleAndAKeyRestartsTheStartMission(string end, string subtitle)
	{
		StartNewGame();
		Scene.Terrain(); // the dead bleed onto it
		GameOverViewController screen = GameOver();
		EngineLoop.RunFrames(1);
		Player ended = player;

		// Killed and captured come from the player itself. The lost ending has no player event
		// here, so it is posted with the row's subtitle as gameOverText.
		if (end == "PlayerKilled")
			player.Kill();
		else if (end == "PlayerCaptured")
			player.OnPlayerCaptured();
		else
			NotificationCenter.PostNotification(GameEndLevelLoader.NotificationEndGame, null, new Hashtable { { "gameEndType", end }, { "gameOverText", subtitle } });
		EngineLoop.RunFrames(90);
		// The label must show the translated subtitle upper-cased, whichever of the three paths
		// delivered it.
		Assert.Equal(Menus.Text(subtitle).ToUpper(), Menus.Find<UILabel>(screen, "lbl_you_died").text);
		Assert.Equal(1f, screen.gameOverPanel.alpha);
		Assert.InRange(Camera.main.GetComponent<Vignetting>().intensity, 5, 9);

		EngineLoop.RunFrames(150);
		EngineLoop.SetKey(KeyCode.Space, true);
		// A new Player object together with a running mission marks the restart. Comparing against
		// the ended player stops the old, still-running mission from satisfying the wait.
		Assert.True(EngineLoop.RunUntil(() => player != ended && MissionManager.Instance.IsCurrentMissionInProgress, 600));
		Assert.Equal(Farm, Application.loadedLevelName);
		// The restarted mission is back before its gate, so the fence it enables later is hidden
		// again.
		Assert.False(fence.activeSelf);
	}

	[Fact]
	public void TextSetBeforeTheEndStaysWhenTheEndBringsNone()
	{
		Scene.Camera();
		GameOverViewController screen = GameOver();
		EngineLoop.RunFrames(1);
		// The text arrives first and the show notification names none, so the label must keep the
		// earlier text, upper-cased.
		NotificationCenter.PostNotification(GameOverViewController.NotificationSetGameOverText, null, new Hashtable { { "gameOverText", "Too late" } });
		NotificationCenter.PostNotification(GameOverViewController.NotificationShowGameOverPanel, null, new Hashtable { { "show", true }, { "gameEndType", "PlayerKilled" }, { "waitTime", 4f } });
		Assert.Equal("TOO LATE", Menus.Find<UILabel>(screen, "lbl_you_died").text);
	}
}
