// Stand-in for InControl's InputManager, InputDevice and InputControl: no pad is attached, so the active device is a null device whose controls never give input; listening for bindings is run each frame from here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public static class InputManager
	{
		static readonly List<PlayerActionSet> listening = new List<PlayerActionSet>();
		static InControlManager manager;

		/// <summary>The null device: no pad is attached.</summary>
		public static InputDevice ActiveDevice { get { return InputDevice.Null; } }

		/// <summary>Raised when another pad becomes active; with no pad it never is.</summary>
		public static event Action<InputDevice> OnActiveDeviceChanged;

		/// <summary>Has the set's listening checked each frame, by a manager object that is made on first need and kept across levels.</summary>
		internal static void Listen(PlayerActionSet set)
		{
			if (!listening.Contains(set))
				listening.Add(set);
			if (manager == null)
			{
				var go = new GameObject("InControl");
				UnityEngine.Object.DontDestroyOnLoad(go);
				manager = go.AddComponent<InControlManager>();
			}
		}

		internal static void Update()
		{
			foreach (PlayerActionSet set in listening.ToArray())
				set.UpdateListening();
			listening.RemoveAll(s => !s.IsListening);
		}
	}

	sealed class InControlManager : MonoBehaviour
	{
		void Update()
		{
			InputManager.Update();
		}
	}

	public class InputDevice
	{
		internal static readonly InputDevice Null = new InputDevice();
		readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }

		public InputControl GetControl(InputControlType type)
		{
			if (!controls.TryGetValue(type, out InputControl control))
				controls[type] = control = new InputControl(type);
			return control;
		}
	}

	/// <summary>One control of a device; its values are set only by an attached pad.</summary>
	public class InputControl
	{
		internal float value, lastValue;

		internal InputControl(InputControlType target)
		{
			Target = target;
		}

		public InputControlType Target { get; private set; }
		public float Value { get { return value; } }
		public bool WasPressed { get { return value > 0f && lastValue <= 0f; } }
	}
}
