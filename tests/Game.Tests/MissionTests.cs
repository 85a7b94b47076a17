/*
 * Tests the mission system. The start level and a Mission1 prefab chain are built by hand, and
 * single steps, objectives, timers and mission objects are driven frame by frame. MissionTest
 * registers the prefab as a resource and BuildFarm as the farm level's builder. StartNewGame
 * resets the game state, starts a game the way the menu does, and waits until the mission runs.
 * BuildFarm refills the shared player, fence, bridge and gate fields on each load. Mark is a chain
 * step that only counts its firings, so a test can see whether and how often a chain went on.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The start level (SOGameSettings' Piers_Farm_01) and its mission, as the scene and the mission
/// prefab would hold them.
/// </summary>
public abstract class MissionTest : SceneTest
{
	protected const string Farm = "Piers_Farm_01";

	protected Player player;
	protected GameObject fence, bridge, gate;

	/// <summary>
	/// The save file lives in the per-test data folder.
	/// </summary>
	protected string SavePath { get { return Path.Combine(DataPath, "SaveData.cotd"); } }

	/// <summary>A step that counts how often the chain reached it.</summary>
	protected class Mark : TSBaseScript
	{
		public int fired;

		public override void FireAction()
		{
			// Only counts; it calls no next step, so a chain ends here.
			fired++;
		}
	}

	protected static T Step<T>(Transform parent, string name = "Step") where T : TSBaseScript
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// Only parents the step; the caller sets the chain links.
		return go.AddComponent<T>();
	}

	/// <summary>The data of each post of the notification.</summary>
	protected static List<Hashtable> Record(string notification)
	{
		var got = new List<Hashtable>();
		// The recorder object is never removed, so the list keeps growing with each post for the
		// rest of the test.
		NotificationCenter.AddObserver(new GameObject("Recorder").transform, notification, n => got.Add(n.Data));
		return got;
	}

	/// <summary>
	/// The Mission1 prefab, an inactive asset: wait for the Gate trigger, wait 1 s, show the Fence,
	/// controls on, save point Save1, show the Bridge.
	/// </summary>
	protected static void RegisterMission()
	{
		var assets = new GameObject("Assets");
		// The root is inactive so the stored mission's scripts don't wake, and it is kept across
		// level loads so the farm's manager can still load it.
		assets.SetActive(false);
		Object.DontDestroyOnLoad(assets);
		var mission = new GameObject("Mission1");
		mission.transform.parent = assets.transform;
		var controller = mission.AddComponent<MissionController>();
		controller.missionName = "Mission1";
		var trigger = Step<TSContinueTrigger>(mission.transform);
		trigger.triggerName = "Gate";
		trigger.useCurrentScene = true;
		var wait = Step<TSWaitSeconds>(mission.transform);
		wait.waitTime = 1;
		var showFence = Step<TSEnableSceneObjects>(mission.transform);
		var controls = Step<CDSwitchPlayerControls>(mission.transform);
		var save = Step<CDSavepoint>(mission.transform, "Save1");
		var showBridge = Step<TSEnableSceneObjects>(mission.transform);
		// Both show steps target the farm level and enable their objects by name.
		showFence.sceneName = showBridge.sceneName = Farm;
		showFence.enableObject = showBridge.enableObject = true;
		showFence.objectNames.Add("Fence");
		showBridge.objectNames.Add("Bridge");
		controller.startScript = trigger;
		trigger.nextScript = wait;
		wait.nextScript = showFence;
		showFence.nextScript = controls;
		controls.nextScript = save;
		save.nextScript = showBridge;
		Resources.Register("Mission1", mission);
	}

	GameObject Make<T>(string name) where T : Component
	{
		GameObject go = Scene.Make(name, Vector3.one);
		go.AddComponent<T>();
		go.SetActive(true);
		return go;
	}

	void BuildFarm()
	{
		Scene.Camera();
		player = Scene.Player(Vector3.zero);
		var manager = Scene.Make("MissionManager", Vector3.zero).AddComponent<MissionManager>();
		manager.LoadMissions.Add("Mission1");
		manager.gameObject.SetActive(true);
		fence = Make<MissionObject>("Fence");
		bridge = Make<MissionObject>("Bridge");
		gate = Make<TSTriggerNotification>("Gate");
		// Puts a GameEndLevelLoader in the level for the end-game notification that the game over
		// tests post.
		Make<GameEndLevelLoader>("HUD");
	}

	/// <summary>Until the mission runs after the start of a new game or a continue, from the main menu.</summary>
	protected void StartFromMenu()
	{
		RegisterMission();
		EngineLoop.LevelBuilders[Farm] = BuildFarm;
		// Starts the same load that a New Game click creates in the menu tests; the registered
		// builder then builds the farm.
		LoadLevelStartGame.CreateAndLoadScene(null);
	}

	protected void AwaitMission()
	{
		// Waits up to 600 frames, checking IsInitialized before Instance is read.
		Assert.True(EngineLoop.RunUntil(() => MissionManager.IsInitialized() && MissionManager.Instance.IsCurrentMissionInProgress, 600));
	}

	protected void StartNewGame()
	{
		Singleton<GameState>.Instance.ResetGameStates();
		StartFromMenu();
		AwaitMission();
	}

	/// <summary>The player walks through the gate; a second later the chain reaches the save point.</summary>
	protected void WalkToTheSavePoint()
	{
		gate.SendMessage("OnTriggerEnter", player.collider);
		// 61 frames cover the mission's 1 s wait plus one more frame for the chain to reach the
		// save point.
		EngineLoop.RunFrames(61);
	}
}

public class MissionTests : MissionTest
{
	[Fact]
	public void NewGameRunsTheStartMissionStepByStep()
	{
		StartNewGame();
		EngineLoop.RunFrames(60);
		Assert.Equal(Farm, Application.loadedLevelName);
		Assert.False(fence.activeSelf);
		Assert.False(GameState.Instance.EnableControls);

		var villager = new GameObject("Villager").AddComponent<BoxCollider>();
		// A collider that isn't the player's must not pass the gate, so the fence stays hidden 120
		// frames later.
		gate.SendMessage("OnTriggerEnter", villager);
		EngineLoop.RunFrames(120);
		Assert.False(fence.activeSelf);

		gate.SendMessage("OnTriggerEnter", player.collider);
		EngineLoop.RunFrames(30);
		Assert.False(fence.activeSelf);
		// 30 frames in, the 1 s wait is still running. 31 more complete it, and the chain shows
		// the fence and turns controls on.
		EngineLoop.RunFrames(31);
		Assert.True(fence.activeSelf);
		Assert.True(GameState.Instance.EnableControls);
	}

	[Fact]
	public void ObjectiveCompletesAndATimerTurnsRedThenLosesTheGame()
	{
		List<Hashtable> ends = Record(GameEndLevelLoader.NotificationEndGame);
		// One frame after registering with 31, the target reads 00:30. After 60 more frames it
		// reads 00:29 in NGUI red colour markup and TimeRunningOut plays. After another 30 s it
		// posts PlayerLost and controls are off.
		MissionTimerController.RegisterTimer("flee", "Mission1", "Flee", 31, false);
		MissionObjectivesController.RegisterObjective("Mission1", "FindGate");
		EngineLoop.RunFrames(1);
		// The timer's Flee objective counts as the first uncompleted one, ahead of FindGate.
		Assert.Equal("Flee", MissionObjectivesController.GetFirstUnCompletedObjective("Mission1").Name);
		Assert.Equal("00:30", MissionObjectivesController.GetObjectiveTarget("Flee"));
		Assert.False(AudioController.IsPlaying("TimeRunningOut"));

		MissionObjectivesController.RegisterCompletedObjective("Mission1", "FindGate", false);
		Assert.True(MissionObjectivesController.GetMissionObjectives("Mission1").Single(o => o.Key.Name == "FindGate").Value);

		EngineLoop.RunFrames(60);
		Assert.Equal("[FF0000]00:29[-]", MissionObjectivesController.GetObjectiveTarget("Flee"));
		Assert.True(AudioController.IsPlaying("TimeRunningOut"));
		Assert.Empty(ends);

		EngineLoop.RunFrames(30 * 60);
		Assert.Equal("PlayerLost", Assert.Single(ends)["gameEndType"]);
		Assert.False(GameState.Instance.EnableControls);
	}

	[Fact]
	public void ObjectivesOfTwoMissionsSharingATargetSurviveSaveAndLoad()
	{
		MissionObjectivesController.RegisterObjective("Mission1", "Sheep", 3);
		MissionObjectivesController.RegisterObjective("Mission2", "Sheep", 3);
		MissionObjectivesController.RegisterCompletedObjective("Mission2", "Sheep", false);

		// Round-trips the objectives through JSON. Both missions share the Sheep name yet keep
		// their own completion, and the target of 3 survives.
		MissionObjectivesController.FromJSON(MissionObjectivesController.ToJSON());

		Assert.True(MissionObjectivesController.GetMissionObjectives("Mission2").Single().Value);
		Assert.False(MissionObjectivesController.GetMissionObjectives("Mission1").Single().Value);
		Assert.Equal(3, MissionObjectivesController.GetObjectiveTarget("Sheep"));
	}

	[Fact]
	public void CutsceneStepGoesOnAtTheEndOrAtASkip()
	{
		var processor = new GameObject("Cutscene").AddComponent<CutsceneProcessor>();
		var wait = Step<TSWaitSeconds>(processor.transform);
		wait.waitTime = 2;
		wait.nextScript = Step<TSNotifyCutsceneProxy>(processor.transform);
		processor.startScript = wait;
		var proxy = new GameObject("Proxy").AddComponent<TSCutsceneProxy>();
		var next = Step<Mark>(proxy.transform);
		proxy.nextScript = next;
		List<Hashtable> ends = Record(CutsceneProcessor.EndCutsceneNotification);

		proxy.FireAction();
		// 119 frames stay short of the 2 s wait. Two more pass it: the cutscene ends unskipped and
		// the proxy's next step fires once.
		EngineLoop.RunFrames(119);
		Assert.Equal(0, next.fired);
		EngineLoop.RunFrames(2);
		Assert.False((bool)Assert.Single(ends)["skipped"]);
		Assert.Equal(1, next.fired);

		proxy.FireAction();
		EngineLoop.RunFrames(30);
		// Space half a second into the second run skips it within one frame, posting skipped as
		// true and firing the next step. The wait ending 180 frames later adds no third post.
		EngineLoop.SetKey(KeyCode.Space, true);
		EngineLoop.RunFrames(1);
		Assert.True((bool)ends[1]["skipped"]);
		Assert.Equal(2, next.fired);
		EngineLoop.RunFrames(180);
		Assert.Equal(2, ends.Count);
	}

	[Fact]
	public void HoldingSpaceStartsTheTreeOnce()
	{
		var start = new GameObject("Start").AddComponent<TSStartSpaceBarPress>();
		var tree = Step<Mark>(start.transform);
		start.startTreeScript = tree;

		EngineLoop.SetKey(KeyCode.Space, true);
		// Space is held across five frames, yet the tree fires once.
		EngineLoop.RunFrames(5);

		Assert.Equal(1, tree.fired);
	}

	[Fact]
	public void CounterStepGoesOnWhenItsCounterHadAlreadyFinished()
	{
		// A counter named Wolves with no objects. After a frame it is expected to count as
		// finished, so the step goes on as soon as it fires.
		new GameObject("Wolves").AddComponent<KillableMissionObjectsController>().counterName = "Wolves";
		EngineLoop.RunFrames(1);
		var step = new GameObject("Counter").AddComponent<TSContinueCounter>();
		step.counterName = "Wolves";
		var next = Step<Mark>(step.transform);
		step.nextScript = next;

		step.FireAction();

		Assert.Equal(1, next.fired);
	}

	[Fact]
	public void AnimationStepGoesOnOnceThoughItsClipPlaysAgain()
	{
		GameObject door = Scene.Make("Door", Vector3.zero);
		door.AddComponent<Animation>();
		door.AddComponent<TSAnimationComponent>();
		door.SetActive(true);
		var step = new GameObject("Wait").AddComponent<TSWaitForAnimation>();
		step.animationName = "Open";
		var next = Step<Mark>(step.transform);
		step.nextScript = next;

		step.FireAction();
		for (int i = 0; i < 2; i++)
		{
			// The clip name travels under key 0. The clip is played twice, and the step must still
			// go on only once.
			NotificationCenter.PostNotification("PlayAnimation", door.transform, new Hashtable { [0] = "Open" });
			EngineLoop.RunFrames(2);
		}

		Assert.Equal(1, next.fired);
	}

	[Fact]
	public void SlerpStepWaitsUntilTheObjectReachedItsTarget()
	{
		MissionObjectsManager.Instance.SetObjectState("_Cart", true);
		var target = new GameObject("Yard").transform;
		target.position = new Vector3(4, 0, 0);
		target.rotation = Quaternion.Euler(0, 90, 0);
		GameObject cart = Scene.Make("Cart", Vector3.zero);
		cart.AddComponent<MissionObject>();
		cart.AddComponent<SlerpToObject>().target = target;
		cart.SetActive(true);
		EngineLoop.RunFrames(1);
		var step = new GameObject("Slerp").AddComponent<CDSlerpToObject>();
		step.missionObjectName = "Cart";
		step.waitForEnd = true;
		var next = Step<Mark>(step.transform);
		step.nextScript = next;

		step.FireAction();
		// 30 frames in, the cart is partway along x from 0 to 4 and the step still waits. 31 more
		// land it exactly on the target's position and rotation, and the next step fires once.
		EngineLoop.RunFrames(30);
		Assert.InRange(cart.transform.position.x, 1, 3);
		Assert.Equal(0, next.fired);
		EngineLoop.RunFrames(31);
		Assert.Equal(target.position, cart.transform.position);
		Assert.Equal(target.rotation, cart.transform.rotation);
		Assert.Equal(1, next.fired);
	}

	[Fact]
	public void HighlightColourStepReachesTheNamedObjectOrNpc()
	{
		GameObject chest = Scene.Make("Chest", Vector3.zero);
		var highlighting = chest.AddComponent<ObjectHighlighting>();
		chest.SetActive(true);
		var villager = Scene.Npc<Villager>("Rintsje", Vector3.right, false).gameObject.AddComponent<NPCHighlighting>();
		EngineLoop.RunFrames(1);
		var step = new GameObject("Colour").AddComponent<CDSetHighlightColor>();
		step.enterTriggerColor = step.mouseOverColor = Color.red;

		// One step, fired with two names in turn, must reach both an ObjectHighlighting object and
		// an NPC's NPCHighlighting.
		foreach (string name in new[] { "Chest", "Rintsje" })
		{
			step.objectName = name;
			step.FireAction();
		}

		Assert.Equal(Color.red, highlighting.highLightColor);
		Assert.Equal(Color.red, villager.highLightMouseOverColor);
	}

	[Fact]
	public void SwitchCameraStepMovesTheCameraToTheNamedCameraOrBackToThePlayer()
	{
		PlayerCamera rig = Scene.Camera();
		Transform camera = rig.transform.Find("Camera");
		Transform gate = new GameObject("CamGate").AddComponent<CDCameraCompent>().transform;
		Transform bridge = new GameObject("CamBridge").AddComponent<CDCameraCompent>().transform;
		EngineLoop.RunFrames(2);
		var step = new GameObject("Switch").AddComponent<TSSwitchCamera>();

		// The last round names no existing camera, and the camera is expected back under the rig.
		foreach (Transform target in new[] { bridge, gate, null })
		{
			step.cameraName = target == null ? "Nowhere" : target.name;
			step.FireAction();
			Assert.Same(target ?? rig.transform, camera.parent);
		}
	}

	/// <summary>A scene script that asks for the mission manager in its Awake.</summary>
	class MissionReader : MonoBehaviour
	{
		/// <summary>
		/// Added before the manager on the same object, so its Awake may run first; Instance must
		/// still return that manager, which then keeps its place and starts Mission1.
		/// </summary>
		void Awake()
		{
			Assert.NotNull(MissionManager.Instance);
		}
	}

	[Fact]
	public void AManagerFoundBeforeItsAwakeStaysAndStartsItsMission()
	{
		RegisterMission();
		GameObject go = Scene.Make("MissionManager", Vector3.zero);
		go.AddComponent<MissionReader>();
		go.AddComponent<MissionManager>().LoadMissions.Add("Mission1");
		go.SetActive(true);
		EngineLoop.RunFrames(1);

		MissionManager.Instance.StartMission("Mission1");
		Assert.True(MissionManager.Instance.IsCurrentMissionInProgress);
	}

	[Fact]
	public void ATargetSetTwiceHasOneMarkerThatItsCompletionRemoves()
	{
		var container = Singleton<MissionObjectsDataContainer>.Instance;
		EngineLoop.RunFrames(1);
		var step = new GameObject("Target").AddComponent<CDSetMissionTarget>();
		step.targets.Add(new CDSetMissionTarget.SetTargetData { targetName = "Gate" });

		// Firing twice must leave a single target entry. Completing the Gate objective then makes
		// that target unavailable.
		step.FireAction();
		step.FireAction();
		Assert.Single(container.missionTargets);
		new GameObject("Gate").AddComponent<MissionObjectDataSaver>().CompleteObjective();

		Assert.False(container.IsTargetAvailable("Gate"));
	}

	[Fact]
	public void AnItemAtTheSceneRootCompletesItsObjectiveOnceAndGoes()
	{
		GameObject herbs = Scene.Make("Herbs", Vector3.zero);
		herbs.AddComponent<BoxCollider>();
		herbs.AddComponent<MissionObjectDataSaver>();
		var item = herbs.AddComponent<ItemTrigger>();
		herbs.SetActive(true);
		item.enabled = true;
		List<Hashtable> completed = Record(MissionObjectDataSaver.NotificationObjectiveComplete);

		herbs.SendMessage("OnTriggerEnter", new GameObject("Pier").AddComponent<BoxCollider>());
		// The use input after entering the trigger completes the objective once. The item is gone
		// after the next frame, so the second use input posts nothing more.
		NotificationCenter.PostNotification("NotificationUseInput");
		EngineLoop.RunFrames(1);
		NotificationCenter.PostNotification("NotificationUseInput");

		Assert.Equal("Herbs", Assert.Single(completed)["objectName"]);
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(herbs == null);
	}

	[Fact]
	public void DataSaverRemoveDeletesTheSavedEntry()
	{
		var saver = new GameObject("Well").AddComponent<MissionObjectDataSaver>();
		SOMissionObjectsData data = saver.Save();
		// Save returns the mission-objects data, which now holds the Well entry.
		Assert.NotNull(data.FindMapObject("Well", true));

		saver.Remove();

		Assert.Null(data.FindMapObject("Well", true));
		// Removing Well leaves the other entries in place, the farm's Gate among them.
		Assert.NotNull(data.FindMapObject("Gate", Farm));
	}
}
