/*
 * Builds and drives the menu screens. Menus makes each screen inactive with its named children and
 * button sprites, so the caller switches it on at once. It also offers clicks, key presses and
 * lookups by child name. MenuTests uses it for the main menu, its message popup, focus movement
 * and a list view. Where Continue or the new-game prompt need a save, the test saves a game first.
 * Each click sends OnClick to the button object and then runs frames, so screen changes finish
 * before the next assertion.
 */
using System;
using System.Linq;
using FENRIREX;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds screens as the scenes hold them: a ViewController's object with its widget and its named
/// children, all made inactive and switched on at once, as a level load wakes them.
/// </summary>
static class Menus
{
	/// <summary>
	/// Each button is a child with a sprite, a selectable image and an interactable element. Its
	/// normal sprite is the button's name and its selected sprite adds _selected.
	/// </summary>
	public static T Screen<T>(string name, params string[] buttons) where T : ViewController
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<UIWidget>();
		foreach (string button in buttons)
		{
			var image = Child(go, button, typeof(UISprite), typeof(SelectableImageButton), typeof(InteractableElement)).GetComponent<SelectableImageButton>();
			image.normalSprite = button;
			image.selectedSprite = button + "_selected";
		}
		// T is added last, after its button children exist.
		return go.AddComponent<T>();
	}

	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	public static MessagesPopupViewController Popup()
	{
		// The popup carries OK, Yes and No, and tests check which one it focuses.
		var popup = Screen<MessagesPopupViewController>("MessagesPopup", "btn_ok", "btn_yes", "btn_no");
		Child(popup.gameObject, "lbl_popup_title", typeof(UILabel));
		Child(popup.gameObject, "lbl_popup_message", typeof(UILabel));
		Child(popup.gameObject, "img_popup_title_bg", typeof(UISprite));
		return popup;
	}

	/// <summary>The main menu and its popup; a given options screen is joined to it before it wakes.</summary>
	public static MainMenuViewController MainMenu(GameSettingsViewController options = null)
	{
		var menu = Screen<MainMenuViewController>("MainMenu", "btn_continue", "btn_newgame", "btn_options", "btn_quit");
		Child(menu.gameObject, "lbl_title", typeof(UILabel), typeof(TSLabelLocalization));
		menu.messagePopupViewController = Popup();
		menu.gameSettingsViewController = options;
		// Only Options gets tab index 2, which makes Tab go from New Game to Quit to Options in
		// the first menu test.
		Find<InteractableElement>(menu, "btn_options").tabIndex = 2;
		menu.gameObject.SetActive(true);
		// Two frames let the menu and its popup wake before the menu is returned.
		EngineLoop.RunFrames(2);
		return menu;
	}

	public static T Add<T>(Component screen, string name) where T : Component
	{
		return Child(screen.gameObject, name, typeof(T)).GetComponent<T>();
	}

	public static string Text(string key)
	{
		return TSLocalization.Instance.GetTranslation(key);
	}

	public static T Find<T>(Component screen, string name) where T : Component
	{
		// Searches inactive children too; First throws if no child has that name.
		return screen.GetComponentsInChildren<T>(true).First(c => c.name == name);
	}

	/// <summary>NGUI's click on the button's object, then the 0.4 s of a screen change.</summary>
	public static void Click(Component screen, string button, int frames = 30)
	{
		Find<Transform>(screen, button).gameObject.SendMessage("OnClick");
		EngineLoop.RunFrames(frames);
	}

	/// <summary>
	/// Press and release each get their own frame, so a key's down edge is seen once.
	/// </summary>
	public static void Press(KeyCode key)
	{
		EngineLoop.SetKey(key, true);
		EngineLoop.RunFrames(1);
		EngineLoop.SetKey(key, false);
		EngineLoop.RunFrames(1);
	}
}

public class MenuTests : SceneTest
{
	MessagesPopupViewController popup;

	/// <summary>
	/// Keeps the popup in the field, so tests can still read it after a level load rebuilds the
	/// menu.
	/// </summary>
	MainMenuViewController MainMenu()
	{
		MainMenuViewController menu = Menus.MainMenu();
		popup = menu.messagePopupViewController;
		return menu;
	}

	/// <summary>Saves in a level with the player, then goes to the menu's level.</summary>
	static void Save(string level, bool finishedDemo = false)
	{
		// The save is made while the given level is loaded, and Continue later expects that level
		// back.
		Application.LoadLevel(level);
		EngineLoop.RunFrames(1);
		// The state is reset first, and didFinishDemo is set before saving so the save carries it.
		GameState.Instance.ResetGameStates();
		PlayerValues.didFinishDemo = finishedDemo;
		Scene.Camera();
		Scene.Player(Vector3.zero);
		EngineLoop.RunFrames(1);
		GameState.Instance.SaveGameData("Mission1", "Start");
		Application.LoadLevel("Main_Menu");
		EngineLoop.RunFrames(1);
	}

	[Fact]
	public void WithoutASaveContinueIsOffAndNewGameLoadsTheStartMission()
	{
		MainMenuViewController menu = MainMenu();

		// With no save, Continue is disabled and shows its _disabled sprite, and focus starts on
		// New Game.
		Assert.False(Menus.Find<SelectableImageButton>(menu, "btn_continue").isEnabled);
		Assert.Equal("btn_continue_disabled", Menus.Find<UISprite>(menu, "btn_continue").spriteName);
		Assert.Same(Menus.Find<InteractableElement>(menu, "btn_newgame"), menu.CurrentlySelectedElement);
		Menus.Press(KeyCode.Tab);
		Assert.Same(Menus.Find<InteractableElement>(menu, "btn_quit"), menu.CurrentlySelectedElement);
		Menus.Press(KeyCode.Tab);
		Assert.Same(Menus.Find<InteractableElement>(menu, "btn_options"), menu.CurrentlySelectedElement);

		// Two clicks with no frame between them must still create only one LoadLevelStartGame.
		Menus.Click(menu, "btn_newgame", 0);
		Menus.Click(menu, "btn_newgame", 0);

		Assert.Single(UnityEngine.Object.FindObjectsOfType<LoadLevelStartGame>());
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Piers_Farm_01", 300));
	}

	[Fact]
	public void WithASaveNewGameAsksNoReturnsAndYesClearsTheSave()
	{
		Save("Kimswerd_01");
		MainMenuViewController menu = MainMenu();
		Assert.True(Menus.Find<SelectableImageButton>(menu, "btn_continue").isEnabled);

		Menus.Click(menu, "btn_newgame");

		// With a save, New Game hides the menu and fades in the popup with the new-game title,
		// focusing No.
		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(1f, popup.GetComponent<UIWidget>().alpha);
		Assert.Equal(Menus.Text("menu_messagepopup_newgame_title"), Menus.Find<UILabel>(popup, "lbl_popup_title").text);
		Assert.Same(Menus.Find<InteractableElement>(popup, "btn_no"), popup.CurrentlySelectedElement);
		Menus.Click(popup, "btn_no");
		Assert.True(menu.gameObject.activeSelf);
		Assert.False(popup.gameObject.activeSelf);

		Menus.Click(menu, "btn_newgame");
		// Yes must remove the save data before the start level loads.
		Menus.Click(popup, "btn_yes", 0);

		Assert.False(GameState.Instance.SaveDataExits);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Piers_Farm_01", 300));
	}

	[Fact]
	public void ContinueLoadsTheSavedLevel()
	{
		Save("Kimswerd_01");
		MainMenuViewController menu = MainMenu();

		Menus.Click(menu, "btn_continue", 0);

		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "Kimswerd_01", 300));
	}

	[Fact]
	public void FinishedDemoShowsItsPopupOnce()
	{
		Save("Kimswerd_01", true);
		// The builder makes every load of Main_Menu rebuild the menu and reset the popup field.
		EngineLoop.LevelBuilders["Main_Menu"] = () => MainMenu();
		Application.LoadLevel("Main_Menu");
		EngineLoop.RunFrames(30);

		Assert.True(popup.gameObject.activeSelf);
		Assert.StartsWith("Thank you", Menus.Find<UILabel>(popup, "lbl_popup_message").text);
		// Finishing the demo shows the thank-you popup and deletes the save, and the second load
		// shows no popup.
		Assert.False(GameState.Instance.SaveDataExits);
		Menus.Click(popup, "btn_ok");
		Assert.False(popup.gameObject.activeSelf);

		Application.LoadLevel("Main_Menu");
		EngineLoop.RunFrames(30);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void QuitAsksAndYesQuits()
	{
		MainMenuViewController menu = MainMenu();
		// Without the fade, Yes asks to quit within the click; no frame may run after it, as the
		// quit would end every singleton for the whole test run.
		float fade = NGUIFade.FadeDuration;
		NGUIFade.FadeDuration = 0f;
		try
		{
			Menus.Click(menu, "btn_quit");
			Assert.Equal(Menus.Text("menu_messagepopup_quit_title"), Menus.Find<UILabel>(popup, "lbl_popup_title").text);
			Menus.Click(popup, "btn_yes", 0);

			Assert.True(EngineLoop.QuitRequested);
		}
		finally
		{
			// Restored in finally, so a failing assertion can't leave later tests without a fade.
			NGUIFade.FadeDuration = fade;
		}
	}

	[Fact]
	public void FocusFollowsTheArrowsAndTheKeyboardsVerticalAxis()
	{
		var screen = Menus.Screen<ViewController>("Screen", "btn_top", "btn_bottom");
		var top = Menus.Find<InteractableElement>(screen, "btn_top");
		var bottom = Menus.Find<InteractableElement>(screen, "btn_bottom");
		// Top lists bottom under the direction's default value, and a vertical axis of −1 is
		// expected to take it. Bottom lists top as Up.
		top.interactionType = bottom.interactionType = InteractableElement.InteractionType.Directional;
		top.directions = new[] { new InteractableElement.DirectionalElement { element = bottom } };
		bottom.directions = new[] { new InteractableElement.DirectionalElement { element = top, direction = InteractableElement.DirectionalElement.Direction.Up } };
		screen.gameObject.SetActive(true);
		screen.CurrentlySelectedElement = top;

		EngineLoop.SetAxis("Vertical_Keyboard", -1f);
		EngineLoop.RunFrames(2);
		Assert.Same(bottom, screen.CurrentlySelectedElement);
		Assert.Equal("btn_bottom_selected", Menus.Find<UISprite>(screen, "btn_bottom").spriteName);
		// Focus swaps sprites: the focused button shows its _selected sprite, and the other its
		// normal one.
		Assert.Equal("btn_top", Menus.Find<UISprite>(screen, "btn_top").spriteName);

		// The axis is zeroed first, so only the arrow key moves focus back.
		EngineLoop.SetAxis("Vertical_Keyboard", 0f);
		Menus.Press(KeyCode.UpArrow);
		Assert.Same(top, screen.CurrentlySelectedElement);
	}

	[Fact]
	public void AListPlacesItsRowsSelectsAFocusedRowAndARebuildWithFewerRowsHidesTheRest()
	{
		GameObject go = Scene.Make("List", Vector3.zero);
		// With a clip 100 high and cells 50 high, the fourth row lies past the visible area and is
		// expected to be inactive.
		go.AddComponent<UIPanel>().clipSize = new Vector2(200, 100);
		go.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		var list = go.AddComponent<ListView>();
		go.SetActive(true);
		var prefab = Scene.Make("Cell", Vector3.zero).AddComponent<ListViewCell>();
		var cells = new ListViewCell[4];
		int rows = 4;
		list.numberOfRowsForListView = l => rows;
		list.sizeForCell = (l, i) => new Vector2(100, 50);
		list.cellForRowAtIndex = (l, i) => { cells[i] = l.DequeueOrCreateListViewCell(prefab); cells[i].name = i.ToString(); return cells[i]; };

		list.UpdateList();
		// x 50 is half the 100 cell width, and y −50 is one 50-high row below row 0.
		Assert.Equal(new Vector3(50, -50, 0), cells[1].transform.localPosition);
		Assert.False(cells[3].gameObject.activeSelf);

		cells[1].interactableElement.SetFocus();
		Assert.Same(cells[1], list.SelectedCell);
		Assert.True(cells[1].IsSelected);

		// Shrinking to two rows keeps row 1 and hides row 2.
		rows = 2;
		list.UpdateList();
		Assert.True(cells[1].gameObject.activeSelf);
		Assert.False(cells[2].gameObject.activeSelf);
	}
}
