// Stand-in for InControl's Key, Mouse and InputControlType enums, and the map from a Key to the engine's KeyCodes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public enum Key
	{
		Shift, Alt, Control,
		LeftShift, LeftAlt, LeftControl, RightShift, RightAlt, RightControl,
		Escape, Space, Return, Tab, Backspace, Delete, Insert, Home, End, PageUp, PageDown,
		UpArrow, DownArrow, LeftArrow, RightArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	/// <summary>The buttons are numbered as the engine's mouse buttons (LeftButton is 0).</summary>
	public enum Mouse
	{
		LeftButton, RightButton, MiddleButton, Button4, Button5, Button6, Button7,
		PositiveScrollWheel, NegativeScrollWheel
	}

	public enum InputControlType
	{
		None,
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		Action1, Action2, Action3, Action4,
		Back, Start
	}

	static class KeyInfo
	{
		static readonly Dictionary<Key, KeyCode[]> codes = new Dictionary<Key, KeyCode[]>();

		/// <summary>The keys that give this Key: both sides for Shift, Alt and Control, AlphaN for KeyN, the same name otherwise.</summary>
		internal static KeyCode[] Codes(Key key)
		{
			if (!codes.TryGetValue(key, out KeyCode[] found))
			{
				string name = key.ToString();
				codes[key] = found = key <= Key.Control
					? new[] { Parse("Left" + name), Parse("Right" + name) }
					: new[] { Parse(name.Length == 4 && name.StartsWith("Key") ? "Alpha" + name[3] : name) };
			}
			return found;
		}

		/// <summary>The engine's name of the key (Alpha1, LeftShift), or the Key's own name when it stands for two keys.</summary>
		internal static string Name(Key key)
		{
			KeyCode[] found = Codes(key);
			return found.Length == 1 ? found[0].ToString() : key.ToString();
		}

		static KeyCode Parse(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name);
		}
	}
}
