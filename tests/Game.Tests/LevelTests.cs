/*
 * Follows level changes between two hand-built levels registered as builders with the engine loop.
 * Walking into Road's exit loads Harbour, dips the SFX category and brings it back, and places the
 * player at the spawn point the exit names. A load-level step that names no spawn number places
 * the player at spawn point 1. BuildRoad and BuildHarbour refill the player, exit and spawn fields
 * on each load, so they always belong to the latest level.
 */
using UnityEngine;
using Xunit;

public class LevelTests : SceneTest
{
	const string Road = "Road_01", Harbour = "Harbour_01";

	Player player;
	GameObject exit;
	Transform spawn1, spawn2;

	static Transform SpawnPoint(int number, Vector3 position)
	{
		GameObject go = Scene.Make("SpawnPoint" + number, position);
		// Each spawn point gets its own yaw, 90° times its number, so a rotation match shows which
		// point was used.
		go.transform.rotation = Quaternion.Euler(0, 90 * number, 0);
		go.AddComponent<SpawnPoint>().SpawnPointNumber = number;
		go.SetActive(true);
		return go.transform;
	}

	void BuildRoad()
	{
		Scene.Camera();
		player = Scene.Player(Vector3.zero);
		exit = Scene.Make("ToHarbour", new Vector3(0, 0, 10), new GameObject("Exits").transform);
		exit.AddComponent<BoxCollider>();
		var load = exit.AddComponent<LoadNeighbourLevel>();
		load.loadSceneName = Harbour;
		// The exit names spawn point 2 as the arrival point in Harbour.
		load.pierSpawnPointNumber = 2;
		exit.SetActive(true);
	}

	void BuildHarbour()
	{
		Scene.Camera();
		player = Scene.Player(Vector3.zero);
		spawn1 = SpawnPoint(1, new Vector3(20, 0, 0));
		spawn2 = SpawnPoint(2, new Vector3(-5, 0, 7));
		var music = ScriptableObject.CreateInstance<SOLevelMusicSettings>();
		music.LevelMusicList.Add(new SOLevelMusicSettings.LevelMusicData { levelName = Harbour, musicName = "Harbour_Theme" });
		GameObject go = Scene.Make("Music", Vector3.zero);
		go.AddComponent<LevelMusic>().levelMusicSettings = music;
		go.SetActive(true);
	}

	[Fact]
	public void NeighbourTriggerAndLoadLevelStepPlaceThePlayerAtTheNamedSpawnPoint()
	{
		EngineLoop.LevelBuilders[Road] = BuildRoad;
		EngineLoop.LevelBuilders[Harbour] = BuildHarbour;
		GameSettings.Instance.InitSettings();
		Singleton<LevelLoader>.Instance.LoadLevelASync(Road);
		EngineLoop.RunFrames(180);
		AudioObject birds = AudioController.Play("Birds");

		exit.SendMessage("OnTriggerEnter", player.collider);
		EngineLoop.RunFrames(10);
		// Ten frames after the trigger, the playing Birds sound is partway through fading.
		Assert.InRange(birds.volume, 0.1f, 0.9f);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == Harbour, 300));
		// Right after the load SFX sits at 0.01, and 180 frames later it is back at 1.
		Assert.Equal(0.01f, AudioController.GetCategoryVolume("SFX"));
		EngineLoop.RunFrames(3);
		Assert.InRange(Vector3.Distance(spawn2.position, player.transform.position), 0, 0.5f);
		Assert.Equal(spawn1.position, Singleton<CharactersController>.Instance.playerCameraTarget.position);
		Assert.True(AudioController.IsPlaying("Harbour_Theme"));
		EngineLoop.RunFrames(180);
		Assert.Equal(1f, AudioController.GetCategoryVolume("SFX"));

		var step = new GameObject("LoadLevel").AddComponent<CDLoadLevel>();
		// Kept across the load; otherwise loading Harbour would destroy the step before it
		// finishes.
		Object.DontDestroyOnLoad(step);
		step.loadSceneName = Harbour;
		step.moveInScreen = false;
		step.FireAction();
		Player left = player;
		// BuildHarbour creates a new player on each load, so a changed reference shows the level
		// reloaded.
		Assert.True(EngineLoop.RunUntil(() => player != left, 300));
		EngineLoop.RunFrames(3);
		Assert.Equal(spawn1.position, player.transform.position);
		Assert.True(spawn1.rotation == player.transform.rotation);
	}

	[Fact]
	public void ALoadDuringTheLastFadeInStillBringsTheSfxBackToFull()
	{
		LevelLoader loader = Singleton<LevelLoader>.Instance;
		GameSettings.Instance.InitSettings();
		loader.LoadLevelASync(Road);
		// The second load starts while SFX is still partway up from the first, and it must still
		// end at full volume.
		EngineLoop.RunFrames(90);
		Assert.InRange(AudioController.GetCategoryVolume("SFX"), 0.1f, 0.9f);
		loader.LoadLevelASync(Harbour);
		EngineLoop.RunFrames(300);

		Assert.Equal(1f, AudioController.GetCategoryVolume("SFX"));
	}
}
