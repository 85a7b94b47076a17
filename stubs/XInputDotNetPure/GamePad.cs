// Stand-in for XInputDotNetPure's GamePad: no pad is connected, so states report none and vibration goes nowhere.
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One, Two, Three, Four
	}

	public struct GamePadState
	{
		public bool IsConnected { get { return false; } }
	}

	public static class GamePad
	{
		public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) { }
	}
}
