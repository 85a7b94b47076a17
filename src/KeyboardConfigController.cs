using UnityEngine;

/// <summary>
/// The keyboard and mouse input of this frame.
/// </summary>
public static class KeyboardConfigController
{
	/// <summary>
	/// A keyboard key pressed this frame, or None. The keyboard's key codes all come before the mouse buttons.
	/// </summary>
	public static KeyCode CheckButtons()
	{
		for (KeyCode key = KeyCode.None + 1; key < KeyCode.Mouse0; key++)
		{
			if (Input.GetKeyDown(key))
				return key;
		}

		return KeyCode.None;
	}

	/// <summary>
	/// A mouse button pressed this frame, or None.
	/// </summary>
	public static KeyCode CheckMouse()
	{
		for (KeyCode key = KeyCode.Mouse0; key <= KeyCode.Mouse6; key++)
		{
			if (Input.GetKeyDown(key))
				return key;
		}

		return KeyCode.None;
	}
}
