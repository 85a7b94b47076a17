// Stand-in for InControl's BindingSource and its kinds: a key, mouse or pad input bound to a PlayerAction, read through the engine's Input; equal by value.
using System;
using UnityEngine;

namespace InControl
{
	public enum BindingSourceType
	{
		None, DeviceBindingSource, KeyBindingSource, MouseBindingSource
	}

	public abstract class BindingSource : IEquatable<BindingSource>
	{
		/// <summary>The action holding this source; a source belongs to one action at a time.</summary>
		public PlayerAction BoundTo { get; set; }

		public abstract string Name { get; }
		public abstract BindingSourceType BindingSourceType { get; }

		/// <summary>Kind and control as Save writes them, e.g. "Key:Escape".</summary>
		internal abstract string Code { get; }

		/// <summary>The input's value in this frame, 0 to 1.</summary>
		internal abstract float GetValue();

		/// <summary>Whether the input was active in the previous frame.</summary>
		internal abstract bool WasActive();

		public bool Equals(BindingSource other) { return (object)other != null && other.Code == Code; }
		public override bool Equals(object obj) { return Equals(obj as BindingSource); }
		public override int GetHashCode() { return Code.GetHashCode(); }
		public static bool operator ==(BindingSource a, BindingSource b) { return (object)a == null ? (object)b == null : a.Equals(b); }
		public static bool operator !=(BindingSource a, BindingSource b) { return !(a == b); }

		/// <summary>The source that Code names, or null if it names none.</summary>
		internal static BindingSource Parse(string code)
		{
			string[] parts = code.Split(':');
			if (parts.Length != 2)
				return null;
			if (parts[0] == "Key" && TryParse(parts[1], out Key key))
				return new KeyBindingSource(key);
			if (parts[0] == "Mouse" && TryParse(parts[1], out Mouse mouse))
				return new MouseBindingSource(mouse);
			if (parts[0] == "Device" && TryParse(parts[1], out InputControlType control))
				return new DeviceBindingSource(control);
			return null;
		}

		static bool TryParse<T>(string name, out T value) where T : struct
		{
			return Enum.TryParse(name, out value) && Enum.IsDefined(typeof(T), value);
		}
	}

	public class KeyBindingSource : BindingSource
	{
		public KeyBindingSource(Key key)
		{
			Control = key;
		}

		public Key Control { get; private set; }
		public override string Name { get { return KeyInfo.Name(Control); } }
		public override BindingSourceType BindingSourceType { get { return BindingSourceType.KeyBindingSource; } }
		internal override string Code { get { return "Key:" + Control; } }

		internal override float GetValue()
		{
			return Array.Exists(KeyInfo.Codes(Control), Input.GetKey) ? 1f : 0f;
		}

		internal override bool WasActive()
		{
			return Array.Exists(KeyInfo.Codes(Control), c => Input.GetKey(c) && !Input.GetKeyDown(c) || Input.GetKeyUp(c));
		}
	}

	public class MouseBindingSource : BindingSource
	{
		int frame = -1;
		float current, previous;

		public MouseBindingSource(Mouse control)
		{
			Control = control;
		}

		public Mouse Control { get; private set; }
		bool IsWheel { get { return Control >= Mouse.PositiveScrollWheel; } }

		/// <summary>The engine's name of the button (Mouse0 for the left one), MouseWheelUp or MouseWheelDown for the wheel.</summary>
		public override string Name
		{
			get { return IsWheel ? (Control == Mouse.PositiveScrollWheel ? "MouseWheelUp" : "MouseWheelDown") : (KeyCode.Mouse0 + (int)Control).ToString(); }
		}

		public override BindingSourceType BindingSourceType { get { return BindingSourceType.MouseBindingSource; } }
		internal override string Code { get { return "Mouse:" + Control; } }

		internal override float GetValue()
		{
			if (!IsWheel)
				return Input.GetMouseButton((int)Control) ? 1f : 0f;
			SampleWheel();
			return current;
		}

		internal override bool WasActive()
		{
			int button = (int)Control;
			if (!IsWheel)
				return Input.GetMouseButton(button) && !Input.GetMouseButtonDown(button) || Input.GetMouseButtonUp(button);
			SampleWheel();
			return previous > 0f;
		}

		/// <summary>The wheel's axis keeps no history, so the value read in the previous frame is kept here.</summary>
		void SampleWheel()
		{
			if (frame == Time.frameCount)
				return;
			previous = frame == Time.frameCount - 1 ? current : 0f;
			float axis = Input.GetAxis("Mouse ScrollWheel");
			current = Math.Clamp(Control == Mouse.PositiveScrollWheel ? axis : -axis, 0f, 1f);
			frame = Time.frameCount;
		}
	}

	/// <summary>A control of the active pad; with no pad attached it never gives input.</summary>
	public class DeviceBindingSource : BindingSource
	{
		public DeviceBindingSource(InputControlType control)
		{
			Control = control;
		}

		public InputControlType Control { get; private set; }
		public override string Name { get { return Control.ToString(); } }
		public override BindingSourceType BindingSourceType { get { return BindingSourceType.DeviceBindingSource; } }
		internal override string Code { get { return "Device:" + Control; } }
		internal override float GetValue() { return InputManager.ActiveDevice.GetControl(Control).Value; }
		internal override bool WasActive() { return InputManager.ActiveDevice.GetControl(Control).lastValue > 0f; }
	}
}
