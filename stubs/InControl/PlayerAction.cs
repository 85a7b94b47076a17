// Stand-in for InControl's PlayerAction and PlayerTwoAxisAction: an action's bindings, and its state read from them each frame.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
	public class PlayerAction
	{
		readonly List<BindingSource> bindings = new List<BindingSource>();

		internal PlayerAction(string name, PlayerActionSet owner)
		{
			Name = name;
			Owner = owner;
			Bindings = bindings.AsReadOnly();
		}

		public string Name { get; private set; }
		internal PlayerActionSet Owner { get; private set; }
		public ReadOnlyCollection<BindingSource> Bindings { get; private set; }

		/// <summary>The strongest input of the bindings in this frame, 0 to 1.</summary>
		public float Value
		{
			get
			{
				Owner.UpdateLastInputType();
				return bindings.Count == 0 ? 0f : bindings.Max(b => b.GetValue());
			}
		}

		public bool IsPressed { get { return Value > 0f; } }
		public bool WasPressed { get { return IsPressed && !WasActive; } }
		internal bool WasActive { get { return bindings.Any(b => b.WasActive()); } }

		/// <summary>Appends the source; false if the action has it already or it is bound to another action.</summary>
		public bool AddBinding(BindingSource binding)
		{
			if ((object)binding == null || bindings.Contains(binding) || binding.BoundTo != null && binding.BoundTo != this)
				return false;
			binding.BoundTo = this;
			bindings.Add(binding);
			return true;
		}

		public void AddDefaultBinding(Key key) { AddBinding(new KeyBindingSource(key)); }
		public void AddDefaultBinding(Mouse control) { AddBinding(new MouseBindingSource(control)); }
		public void AddDefaultBinding(InputControlType control) { AddBinding(new DeviceBindingSource(control)); }

		public void ClearBindings()
		{
			foreach (BindingSource b in bindings)
				b.BoundTo = null;
			bindings.Clear();
		}

		internal void RemoveBinding(BindingSource binding)
		{
			binding.BoundTo = null;
			bindings.Remove(binding);
		}

		/// <summary>Takes the next key (or mouse button, if the set's ListenOptions allow) that is pressed, from the next frame on.</summary>
		public void ListenForBinding() { Owner.Listen(this); }
		public void StopListeningForBinding() { Owner.StopListening(this); }
	}

	/// <summary>Two axes made of four actions: X is positiveX less negativeX, Y is positiveY less negativeY.</summary>
	public class PlayerTwoAxisAction
	{
		readonly PlayerAction[] parts;

		internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			parts = new[] { negativeX, positiveX, negativeY, positiveY };
		}

		public Vector2 Value { get { return new Vector2(parts[1].Value - parts[0].Value, parts[3].Value - parts[2].Value); } }
		public bool IsPressed { get { return parts.Any(p => p.IsPressed); } }
		public bool WasPressed { get { return IsPressed && !parts.Any(p => p.WasActive); } }
	}
}
