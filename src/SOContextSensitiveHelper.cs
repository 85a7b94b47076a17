using UnityEngine;
using InControl;
using System.Collections.Generic;

/// <summary>
/// The control hints: for each action name, the localized text shown beside the icon of the button
/// that is bound to it on the active kind of device.
/// </summary>
[System.Serializable]
public class SOContextSensitiveHelper : ScriptableObject
{
	public const string KeyboardMousePrefix = "keyboardmouse_";
	public const string GamepadPrefix = "gamepad_";

	[System.Serializable]
	public class HelperObject
	{
		public string actionName;
		public string textKey;

		/// <summary>
		/// The icon of the action's first binding on the active kind of device: "keyboardmouse_" and
		/// the key or mouse button, or the pad control's icon. Empty when nothing is bound there.
		/// </summary>
		public string GetIconSpriteNameForAction(PlayerAction playerAction)
		{
			bool gamepad = PlayerValues.ActiveControllerType == ControllerType.Gamepad;
			foreach (BindingSource binding in playerAction.Bindings)
			{
				DeviceBindingSource deviceBinding = binding as DeviceBindingSource;
				if (deviceBinding == null && !gamepad)
				{
					return KeyboardMousePrefix + binding.Name;
				}
				if (deviceBinding != null && gamepad)
				{
					return GetIconSpriteNameForInputControl(InputManager.ActiveDevice.GetControl(deviceBinding.Control));
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The icon of a pad control; empty for no control, or while keyboard and mouse are in use.
		/// </summary>
		public string GetIconSpriteNameForInputControl(InputControl inputControl)
		{
			if (PlayerValues.ActiveControllerType != ControllerType.Gamepad || inputControl.Target == InputControlType.None)
			{
				return string.Empty;
			}
			return GamepadPrefix + inputControl.Target;
		}

		public string GetTextString()
		{
			return Singleton<TSLocalization>.Instance.GetTranslation(textKey);
		}
	}

	public List<HelperObject> helperObjects = new List<HelperObject>();

	/// <summary>
	/// The hint for the action name, or null if there is none.
	/// </summary>
	public HelperObject FindHelperObject(string actionName)
	{
		return helperObjects.Find(h => h.actionName == actionName);
	}
}
