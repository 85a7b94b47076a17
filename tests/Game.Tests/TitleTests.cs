/*
 * Builds the title HUD panel and checks that its labels show the localized area name after
 * crossing a level exit, and the chapter title and subtitle when a mission starts. A label counts
 * as shown only when it is active and the panel's alpha is above zero.
 */
using UnityEngine;
using Xunit;

public class TitleTests : SceneTest
{
	/// <summary>
	/// The fade rises from 0 to 1 over the first second and falls back to 0 at two seconds, so the
	/// titles are visible partway through.
	/// </summary>
	static readonly AnimationCurve fade = new AnimationCurve { keys = new[] { new Keyframe(), new Keyframe { time = 1, value = 1 }, new Keyframe { time = 2 } } };

	/// <summary>The titles panel of the HUD, as its prefab holds it.</summary>
	static void Hud()
	{
		GameObject go = Scene.Make("TitleHUD", Vector3.zero);
		go.AddComponent<UIWidget>();
		go.AddComponent<AnchoringUtility>();
		var hud = go.AddComponent<TitleHUDViewController>();
		hud.areaTitleFadeCurve = hud.missionFadeCurve = fade;
		foreach (string name in new[] { "lbl_area_name", "lbl_chapter", "lbl_chapter_name", "lbl_completed_failed" })
			new GameObject(name).AddComponent<UILabel>().transform.parent = go.transform;
		go.SetActive(true);
	}

	static string Shown(string label)
	{
		GameObject go = GameObject.Find(label);
		return go != null && go.activeInHierarchy && GameObject.Find("TitleHUD").GetComponent<UIWidget>().alpha > 0 ? go.GetComponent<UILabel>().text : null;
	}

	[Fact]
	public void EnteringALevelShowsItsAreaTitle()
	{
		GameSettings.Instance.Localization = "Frisian";
		Player player = null;
		GameObject exit = null;
		// Each builder fills in the scene for the level of that name; only the farm level gets the
		// title HUD.
		EngineLoop.LevelBuilders["Road_01"] = () =>
		{
			Scene.Camera();
			player = Scene.Player(Vector3.zero);
			exit = Scene.Make("ToFarm", Vector3.zero);
			exit.AddComponent<BoxCollider>();
			exit.AddComponent<LoadNeighbourLevel>().loadSceneName = "Piers_Farm_02";
			exit.SetActive(true);
		};
		EngineLoop.LevelBuilders["Piers_Farm_02"] = () =>
		{
			Scene.Camera();
			Scene.Player(Vector3.zero);
			Hud();
		};
		Singleton<LevelLoader>.Instance.LoadLevelASync("Road_01");
		EngineLoop.RunFrames(10);

		// The trigger with the player's collider makes the exit load the farm level, whose area
		// title is then awaited for up to 600 frames.
		exit.SendMessage("OnTriggerEnter", player.collider);
		Assert.True(EngineLoop.RunUntil(() => Shown("lbl_area_name") == "De pleats fan Pier", 600));
	}

	[Fact]
	public void AChapterStartShowsItsTitleAndSubtitle()
	{
		GameSettings.Instance.Localization = "English";
		Hud();
		GameObject mission = Scene.Make("Mission1", Vector3.zero);
		var controller = mission.AddComponent<MissionController>();
		controller.missionName = "Mission1";
		controller.startScript = mission.AddComponent<TSBaseScript>();
		// Registered as a resource, the mission object can be loaded by the manager from its list
		// of names.
		Resources.Register("Mission1", mission);
		var manager = Scene.Make("MissionManager", Vector3.zero).AddComponent<MissionManager>();
		manager.LoadMissions.Add("Mission1");
		manager.gameObject.SetActive(true);
		EngineLoop.RunFrames(1);

		manager.StartMission("Mission1");
		EngineLoop.RunFrames(30);
		Assert.Equal("Chapter I", Shown("lbl_chapter"));
		Assert.Equal("Smoke over the farm", Shown("lbl_chapter_name"));
		Assert.Null(DialogCenter.GetMissionChapterContainer("Mission2"));
	}
}
