using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gamepad's layout: the joystick button or stick direction each command uses, and the pad
/// input of this frame. A stick entry is the axis name followed by a two-character direction.
/// </summary>
public static class GamepadConfigController
{
	/// <summary>
	/// How far a stick must move before it counts as input.
	/// </summary>
	public const float deadZone = 0.3f;

	private static readonly string[] axes = { "Horizontal", "Vertical" };

	private static readonly Dictionary<InputController.Command, string> keys = new Dictionary<InputController.Command, string>
	{
		{ InputController.Command.MoveUp, "Vertical_+" },
		{ InputController.Command.MoveDown, "Vertical_-" },
		{ InputController.Command.MoveLeft, "Horizontal_-" },
		{ InputController.Command.MoveRight, "Horizontal_+" },
		{ InputController.Command.Attack, KeyCode.JoystickButton2.ToString() },
		{ InputController.Command.StrongAttack, KeyCode.JoystickButton3.ToString() },
		{ InputController.Command.Use, KeyCode.JoystickButton0.ToString() },
		{ InputController.Command.Pause, KeyCode.JoystickButton7.ToString() },
		{ InputController.Command.Navigation, KeyCode.JoystickButton6.ToString() }
	};

	/// <summary>
	/// The joystick button pressed this frame, or None.
	/// </summary>
	public static KeyCode CheckButtons()
	{
		for (KeyCode key = KeyCode.JoystickButton0; key <= KeyCode.JoystickButton19; key++)
		{
			if (Input.GetKeyDown(key))
				return key;
		}

		return KeyCode.None;
	}

	/// <summary>
	/// The name of a stick axis moved past the dead zone, or null.
	/// </summary>
	public static string CheckAxis()
	{
		foreach (string axis in axes)
		{
			if (Mathf.Abs(Input.GetAxis(axis)) > deadZone)
				return axis;
		}

		return null;
	}

	public static bool ContainsCommand(InputController.Command command)
	{
		return keys.ContainsKey(command);
	}

	public static string GetKey(InputController.Command command)
	{
		return keys[command];
	}
}
