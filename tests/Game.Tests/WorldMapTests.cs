/*
 * Builds a 100 by 100 area map and the HUD world map screen, then checks that the map key pauses
 * onto the map, places the player and target markers, and clears fog around the player, with the
 * clearing saved to fogofwar.png. Other cases cover a scene outside the map, fog assigned only
 * after the map opens, and the map key and Escape under the pause menu, which must leave the game
 * paused and the HUD hidden.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldMapTests : MissionTest
{
	UIWidget map;
	MapIndicatorViewer markers;

	/// <summary>An area map of the scene, 100 x 100 from the origin, and the HUD's world map screen.</summary>
	void BuildMap(string scene = Farm)
	{
		GameObject nav = Scene.Make("MapNavigation", Vector3.zero);
		NavDataLevel farm = nav.AddComponent<NavDataLevel>();
		farm.southWestPoint = nav.transform;
		// The area runs from the origin to (100, 0, 100), which the divide by 100 in Fog depends
		// on.
		farm.northEastPoint = Scene.Make("NE", new Vector3(100, 0, 100)).transform;
		farm.localAreaMapData.sceneNames.Add(scene);
		nav.AddComponent<MapNavigation>().mapData.Add(farm);
		nav.SetActive(true);

		var assets = new GameObject("Assets");
		assets.SetActive(false);
		var prefab = Menus.Add<MapIndicatorViewer>(assets.transform, "MapIndicators");
		prefab.playerIndicator = Menus.Add<UISprite>(prefab, "img_player");

		var screen = Menus.Screen<WorldMapViewController>("WorldMap", "btn_close");
		screen.defaultFocus = screen.closeButton = Menus.Find<FENRIREX.InteractableElement>(screen, "btn_close");
		map = screen.worldMapWidget = Menus.Add<UIWidget>(screen, "worldmap");
		GameObject space = Menus.Child(map.gameObject, "map_space", typeof(UIPanel));
		space.GetComponent<UIPanel>().clipSize = new Vector2(800, 600);
		UITexture texture = Menus.Child(space, "map_container", typeof(UITexture)).GetComponent<UITexture>();
		// The container is 4096 square with a bottom-left pivot, so each world unit is 40.96 map
		// units: the player at x 25, z 75 lands at (1024, 3072).
		texture.width = texture.height = 4096;
		texture.pivot = UIWidget.Pivot.BottomLeft;
		screen.mapContainer = texture.gameObject;
		screen.mapIndicatorPrefab = prefab;
		screen.fogofwarShowableArea = new Texture2D(8, 8);
		screen.fogofwarShowableArea.SetPixels(new Color[64]);
		screen.gameObject.SetActive(true);
		EngineLoop.RunFrames(3);
		// The marker viewer is found under the screen with inactive children included.
		markers = screen.GetComponentInChildren<MapIndicatorViewer>(true);
	}

	static float Fog(Texture2D fog, Vector3 world)
	{
		// Maps a world position onto the fog's pixels over the 100-unit area and returns that
		// pixel's alpha, where 1 is fogged and 0 cleared. On an 8 by 8 texture, (25, 0, 75) reads
		// pixel (2, 6).
		return fog.GetPixel((int)(world.x / 100 * fog.width), (int)(world.z / 100 * fog.height)).a;
	}

	[Fact]
	public void TheMapKeyPausesOnTheMapWhoseFogClearsAroundThePlayerAndIsSaved()
	{
		StartNewGame();
		GameState.Instance.EnableControls = true;
		player.transform.position = new Vector3(25, 0, 75);
		BuildMap();
		Vector3 away = new Vector3(75, 0, 25);
		Assert.Equal(0f, Fog(PlayerValues.fogTexture, player.transform.position));
		Assert.Equal(1f, Fog(PlayerValues.fogTexture, away));

		var target = new GameObject("Target").AddComponent<CDSetMissionTarget>();
		target.targets.Add(new CDSetMissionTarget.SetTargetData { targetName = "Gate" });
		target.FireAction();

		Menus.Press(KeyCode.Tab);
		EngineLoop.RunFrames(20);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(1f, map.alpha);
		Assert.Equal(new Vector3(1024, 3072, 0), markers.playerIndicator.transform.localPosition);
		UISprite gate = markers.GetComponentsInChildren<UISprite>().Single(s => s != markers.playerIndicator);
		Assert.Equal("img_objective_icon", gate.spriteName);
		Assert.InRange(Vector3.Distance(new Vector3(491.52f, -163.84f, 0), gate.transform.localPosition), 0, 0.01f);

		player.transform.position = away;
		// Sixty frames at the new spot let the fog clear there while the map stays open.
		EngineLoop.RunFrames(60);
		Assert.Equal(0f, Fog(PlayerValues.fogTexture, away));
		Menus.Press(KeyCode.Tab);
		EngineLoop.RunFrames(20);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(map.gameObject.activeSelf);

		// Saving writes the fog image; the reloaded copy must be clear where the player went and
		// still fogged at the centre, which the player never visited.
		GameState.Instance.SaveGameData("Mission1", "Save1");
		var saved = new Texture2D(1, 1);
		saved.LoadImage(File.ReadAllBytes(Path.Combine(DataPath, "fogofwar.png")));
		Assert.Equal(0f, Fog(saved, away));
		Assert.Equal(1f, Fog(saved, new Vector3(50, 0, 50)));
	}

	[Fact]
	public void ALevelWithoutAnAreaMapClearsNoFogAroundItsCentre()
	{
		StartNewGame();
		GameState.Instance.EnableControls = true;
		BuildMap("Arum_01");
		NotificationCenter.PostNotification(WorldMapViewController.NotificationShowWorldMap, player, new System.Collections.Hashtable { { "show", true } });
		EngineLoop.RunFrames(70);

		// With the scene name missing from the area's list, the player marker stays at the origin
		// and the centre keeps its fog.
		Assert.Equal(Vector3.zero, markers.playerIndicator.transform.localPosition);
		Assert.Equal(1f, Fog(PlayerValues.fogTexture, new Vector3(50, 0, 50)));
	}

	[Fact]
	public void TheMapOpenedBeforeTheFogIsSetClearsItOnceItIs()
	{
		StartNewGame();
		GameState.Instance.EnableControls = true;
		player.transform.position = new Vector3(25, 0, 75);
		Texture2D fog = PlayerValues.fogTexture;
		// The fog is removed before the map opens; the final check shows the map clears the fog
		// within three frames of it being assigned again.
		PlayerValues.fogTexture = null;
		BuildMap();
		NotificationCenter.PostNotification(WorldMapViewController.NotificationShowWorldMap, player, new System.Collections.Hashtable { { "show", true } });
		EngineLoop.RunFrames(20);

		PlayerValues.fogTexture = fog;
		EngineLoop.RunFrames(3);
		Assert.Equal(0f, Fog(fog, player.transform.position));
	}

	[Fact]
	public void UnderThePauseMenuTheMapKeyAndEscapeLeaveTheGamePausedAndTheHudHidden()
	{
		StartNewGame();
		GameState.Instance.EnableControls = true;
		BuildMap();
		var confirm = Menus.Screen<ConfirmQuitViewController>("ConfirmQuit", "btn_yes", "btn_no");
		var pause = Menus.Screen<PauseViewController>("PausePanel", "btn_options", "btn_quit");
		pause.confirmQuitViewController = confirm;
		pause.gameObject.SetActive(true);
		PlayerValues.hudFlag = TSHUD.HUDPartFlags.Player;
		GameObject panel = Scene.Make("MainHUDPanel", Vector3.zero);
		panel.AddComponent<HUDViewController>();
		UIWidget hud = Menus.Add<UIWidget>(panel.transform, "hud_topleft");
		panel.SetActive(true);
		EngineLoop.RunFrames(20);
		Assert.True(hud.gameObject.activeSelf);

		// Escape opens the pause menu; the map key pressed after it must neither open the map over
		// it nor show the HUD.
		Menus.Press(KeyCode.Escape);
		EngineLoop.RunFrames(30);
		Menus.Press(KeyCode.Tab);
		EngineLoop.RunFrames(30);
		Assert.True(pause.gameObject.activeSelf);
		Assert.False(hud.gameObject.activeSelf);

		// After quit is chosen, the confirm screen is open; Escape and the map key must leave it
		// showing with time still at zero.
		Menus.Click(pause, "btn_quit");
		Menus.Press(KeyCode.Escape);
		EngineLoop.RunFrames(30);
		Menus.Press(KeyCode.Tab);
		EngineLoop.RunFrames(30);
		Assert.True(confirm.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(hud.gameObject.activeSelf);
	}
}
