/*
 * Checks that the generic singleton makes its instance only once, running Awake once. The instance
 * must survive a level load that destroys other scene objects. An instance already placed in the
 * scene must be returned instead of a new one.
 */
using UnityEngine;
using Xunit;

public class SingletonTests : GameTest
{
	public class Manager : Singleton<Manager>
	{
		public int awakened;

		void Awake()
		{
			awakened++;
		}
	}

	[Fact]
	public void InstanceIsMadeOnceAndSurvivesALevelLoad()
	{
		Manager first = Manager.Instance;
		Assert.Same(first, Singleton<Manager>.Instance);
		Assert.Equal(1, first.awakened);
		var sceneObject = new GameObject("scenery");

		Application.LoadLevel("Main_Menu");
		EngineLoop.RunFrames(1);

		Assert.Equal("Main_Menu", Application.loadedLevelName);
		Assert.True(sceneObject == null);
		Assert.True(first != null);
		Assert.Same(first, Manager.Instance);
		Assert.Single(Object.FindObjectsOfType<Manager>());
	}

	[Fact]
	public void InstanceFindsTheOneInTheScene()
	{
		Manager placed = new GameObject("placed").AddComponent<Manager>();

		Assert.Same(placed, Manager.Instance);
	}
}
