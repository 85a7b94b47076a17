using UnityEngine;
using Xunit;

public class InputTests : GameTest
{
	[Fact]
	public void AKeyPressMakesKeyboardAndMouseTheActiveDevice()
	{
		PlayerValues.ActiveControllerType = ControllerType.Gamepad;
		int changes = 0;
		var listener = new GameObject("listener").AddComponent<MonoBehaviour>();
		NotificationCenter.AddObserver(listener, "NotificationOnActiveDeviceChanged", n => changes++);
		GameController controller = GameController.Instance;
		EngineLoop.RunFrames(2);
		Assert.Equal(ControllerType.Gamepad, PlayerValues.ActiveControllerType);

		EngineLoop.SetKey(KeyCode.W, true);
		EngineLoop.RunFrames(2);

		Assert.Equal(ControllerType.KeyboardMouse, PlayerValues.ActiveControllerType);
		Assert.Equal(1, changes);
		NotificationCenter.RemoveObserver(listener, "NotificationOnActiveDeviceChanged");
	}
}
