/// <summary>
/// The kind of device the player is using right now.
/// </summary>
public enum ControllerType
{
	KeyboardMouse,
	Gamepad
}
