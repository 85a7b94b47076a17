// Stand-in for XInputDotNetPure's GamePad: no pad is connected, so vibration goes nowhere.
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One, Two, Three, Four
	}

	public static class GamePad
	{
		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { }
	}
}
