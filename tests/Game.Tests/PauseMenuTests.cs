/*
 * Tests the pause panel and the quit confirm in a level. Escape, pressed through the player's
 * input, opens the panel and sets Time.timeScale to 0, and a second press closes it and restores
 * 1. Posting the block notification keeps the panel shut until the unlock notification arrives.
 * Quit hides the panel behind a confirm: "no" resumes play, and "yes" loads Main_Menu with time
 * running again.
 */
using FENRIREX;
using UnityEngine;
using Xunit;

public class PauseMenuTests : SceneTest
{
	PauseViewController pause;
	ConfirmQuitViewController confirm;

	/// <summary>A level with the player, and its UI: the pause panel (awake, so it listens, then
	/// hidden) and the quit confirm.</summary>
	void GameScene()
	{
		Scene.Camera();
		Scene.Player(Vector3.zero);
		new GameObject("GameEndLevelLoader").AddComponent<GameEndLevelLoader>();
		new GameObject("Missions").AddComponent<MissionManager>();
		confirm = Menus.Screen<ConfirmQuitViewController>("ConfirmQuit", "btn_yes", "btn_no");
		pause = Menus.Screen<PauseViewController>("PausePanel", "btn_options", "btn_quit");
		pause.confirmQuitViewController = confirm;
		pause.defaultFocus = Menus.Find<InteractableElement>(pause, "btn_quit");
		pause.gameObject.SetActive(true);
	}

	/// <summary>The pause key (Escape), which the player's input turns into NotificationShowPausePanel.</summary>
	static void PauseInput()
	{
		Menus.Press(KeyCode.Escape);
		EngineLoop.RunFrames(30);
	}

	[Fact]
	public void PauseInputOpensAndPausesAgainClosesAndResumes()
	{
		GameScene();
		Assert.False(pause.gameObject.activeSelf);

		PauseInput();
		Assert.True(pause.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1f, pause.GetComponent<UIWidget>().alpha);
		// Opening puts the selection on defaultFocus, the quit button.
		Assert.Same(pause.defaultFocus, pause.CurrentlySelectedElement);

		PauseInput();
		Assert.False(pause.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		// While blocked, the pause key does not pause the game.
		NotificationCenter.PostNotification("NotificationBlockPausePanel", null);
		PauseInput();
		Assert.False(GameController.Instance.isPaused);
		NotificationCenter.PostNotification(PauseViewController.NotificationUnlockPausePanel, null);
		PauseInput();
		Assert.True(pause.gameObject.activeSelf);
	}

	[Fact]
	public void QuitAsksNoResumesAndYesReturnsToTheMainMenu()
	{
		GameScene();
		PauseInput();

		Menus.Click(pause, "btn_quit");
		Assert.True(confirm.gameObject.activeSelf);
		// The confirm replaces the pause panel instead of stacking on it.
		Assert.False(pause.gameObject.activeSelf);
		Menus.Click(confirm, "btn_no");
		Assert.False(confirm.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		PauseInput();
		Menus.Click(pause, "btn_quit");
		// Hovering the button is what selects it.
		Menus.Find<Transform>(confirm, "btn_yes").gameObject.SendMessage("OnHover", true);
		Assert.Same(Menus.Find<InteractableElement>(confirm, "btn_yes"), confirm.CurrentlySelectedElement);
		Menus.Click(confirm, "btn_yes", 0);
		// RunUntil runs frames until the level name is "Main_Menu" or 300 frames pass, and must
		// report that it succeeded.
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Main_Menu", 300));
		Assert.Equal(1f, Time.timeScale);
	}
}
