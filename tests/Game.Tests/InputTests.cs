/*
 * Checks that input reaches the game. A keyboard key switches the active device from gamepad to
 * keyboard and mouse with a single change notification. Escape and then Tab fire the pause and
 * world-map notifications in that order. The observers hang on throwaway MonoBehaviours and are
 * removed at the end of each test.
 */
using UnityEngine;
using Xunit;

public class InputTests : SceneTest
{
	[Fact]
	public void AKeyPressMakesKeyboardAndMouseTheActiveDevice()
	{
		PlayerValues.ActiveControllerType = ControllerType.Gamepad;
		int changes = 0;
		var listener = new GameObject("listener").AddComponent<MonoBehaviour>();
		NotificationCenter.AddObserver(listener, "NotificationOnActiveDeviceChanged", n => changes++);
		// The instance is fetched so the controller exists before any frame runs.
		GameController controller = GameController.Instance;
		EngineLoop.RunFrames(2);
		Assert.Equal(ControllerType.Gamepad, PlayerValues.ActiveControllerType);

		EngineLoop.SetKey(KeyCode.W, true);
		EngineLoop.RunFrames(2);

		Assert.Equal(ControllerType.KeyboardMouse, PlayerValues.ActiveControllerType);
		// Exactly one change notification, even though W stays held across two frames.
		Assert.Equal(1, changes);
		NotificationCenter.RemoveObserver(listener, "NotificationOnActiveDeviceChanged");
	}

	[Fact]
	public void TheKeyBoundToPauseAndTheMapFiresThePlayersActions()
	{
		Scene.Camera();
		Scene.Player(Vector3.zero);
		var shown = new System.Collections.Generic.List<string>();
		var listener = new GameObject("listener").AddComponent<MonoBehaviour>();
		NotificationCenter.AddObserver(listener, "NotificationShowPausePanel", n => shown.Add("pause:" + n.Data["show"]));
		NotificationCenter.AddObserver(listener, "NotificationShowWorldMap", n => shown.Add("map:" + n.Data["show"]));
		EngineLoop.RunFrames(2);

		EngineLoop.SetKey(KeyCode.Escape, true);
		EngineLoop.RunFrames(1);
		// Escape is released before Tab is pressed, so each key is a separate press in its own
		// frame.
		EngineLoop.SetKey(KeyCode.Escape, false);
		EngineLoop.SetKey(KeyCode.Tab, true);
		EngineLoop.RunFrames(1);

		Assert.Equal(new[] { "pause:True", "map:True" }, shown);
		NotificationCenter.RemoveObserver(listener, "NotificationShowPausePanel");
		NotificationCenter.RemoveObserver(listener, "NotificationShowWorldMap");
	}
}
