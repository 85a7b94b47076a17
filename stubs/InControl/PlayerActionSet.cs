// Stand-in for InControl's PlayerActionSet and BindingListenOptions: actions in creation order, the last input's kind, listening for a new binding, and Save/Load of every action's bindings.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;

namespace InControl
{
	public enum BindingSourceRejectionType
	{
		None, DuplicateBindingOnAction, DuplicateBindingOnActionSet
	}

	/// <summary>How a listening action takes the input found; the limits apply after OnBindingAdded, by dropping the oldest other bindings.</summary>
	public class BindingListenOptions
	{
		public bool AllowDuplicateBindingsPerSet;
		public bool IncludeMouseButtons;
		public int MaxAllowedBindings;
		public int MaxAllowedBindingsPerType;
		/// <summary>Returning false drops the input; listening goes on unless stopped.</summary>
		public Func<PlayerAction, BindingSource, bool> OnBindingFound;
		public Action<PlayerAction, BindingSource> OnBindingAdded;
		/// <summary>Listening goes on unless stopped.</summary>
		public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
	}

	public abstract class PlayerActionSet
	{
		readonly List<PlayerAction> actions = new List<PlayerAction>();
		BindingSourceType lastInputType;
		int inputFrame = -1, listenFrame;
		PlayerAction listening;

		protected PlayerActionSet()
		{
			Actions = actions.AsReadOnly();
			ListenOptions = new BindingListenOptions();
		}

		public ReadOnlyCollection<PlayerAction> Actions { get; private set; }
		public BindingListenOptions ListenOptions { get; private set; }

		/// <summary>The kind of the binding that last gave input to one of the set's actions.</summary>
		public BindingSourceType LastInputType
		{
			get
			{
				UpdateLastInputType();
				return lastInputType;
			}
		}

		protected PlayerAction CreatePlayerAction(string name)
		{
			var action = new PlayerAction(name, this);
			actions.Add(action);
			return action;
		}

		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			return new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
		}

		/// <summary>A line per action: its name, then its bindings in order, tab-separated.</summary>
		public string Save()
		{
			var text = new StringBuilder();
			foreach (PlayerAction action in actions)
				text.Append(action.Name).Append(string.Concat(action.Bindings.Select(b => "\t" + b.Code))).Append('\n');
			return text.ToString();
		}

		/// <summary>Gives each action named in the data the bindings saved for it; lines naming no action or an unknown input are skipped.</summary>
		public void Load(string data)
		{
			foreach (string line in (data ?? string.Empty).Split('\n'))
			{
				string[] parts = line.Split('\t');
				PlayerAction action = actions.FirstOrDefault(a => a.Name == parts[0]);
				BindingSource[] bindings = parts.Skip(1).Select(BindingSource.Parse).ToArray();
				if (action == null || bindings.Any(b => (object)b == null))
					continue;
				action.ClearBindings();
				foreach (BindingSource b in bindings)
					action.AddBinding(b);
			}
		}

		/// <summary>Once a frame: a binding pressed in this frame sets the kind; else a held one does if none is known yet.</summary>
		internal void UpdateLastInputType()
		{
			if (inputFrame == Time.frameCount)
				return;
			inputFrame = Time.frameCount;
			BindingSourceType held = BindingSourceType.None;
			foreach (BindingSource b in actions.SelectMany(a => a.Bindings))
				if (b.GetValue() > 0f)
				{
					if (!b.WasActive())
					{
						lastInputType = b.BindingSourceType;
						return;
					}
					held = b.BindingSourceType;
				}
			if (lastInputType == BindingSourceType.None)
				lastInputType = held;
		}

		internal bool IsListening { get { return listening != null; } }

		internal void Listen(PlayerAction action)
		{
			listening = action;
			listenFrame = Time.frameCount;
			InputManager.Listen(this);
		}

		internal void StopListening(PlayerAction action)
		{
			if (listening == action)
				listening = null;
		}

		/// <summary>Run each frame while an action listens: a key or mouse button pressed after listening began is found, checked and added.</summary>
		internal void UpdateListening()
		{
			PlayerAction action = listening;
			if (action == null || Time.frameCount <= listenFrame)
				return;
			BindingListenOptions options = ListenOptions;
			BindingSource found = Detect(options.IncludeMouseButtons);
			if ((object)found == null || options.OnBindingFound != null && !options.OnBindingFound(action, found) || listening != action)
				return;
			BindingSourceRejectionType rejection = action.Bindings.Contains(found) ? BindingSourceRejectionType.DuplicateBindingOnAction
				: !options.AllowDuplicateBindingsPerSet && actions.Any(a => a.Bindings.Contains(found)) ? BindingSourceRejectionType.DuplicateBindingOnActionSet
				: BindingSourceRejectionType.None;
			if (rejection != BindingSourceRejectionType.None)
			{
				if (options.OnBindingRejected != null)
					options.OnBindingRejected(action, found, rejection);
				return;
			}
			listening = null;
			action.AddBinding(found);
			if (options.OnBindingAdded != null)
				options.OnBindingAdded(action, found);
			BindingSource kept = action.Bindings.FirstOrDefault(b => b == found);
			Trim(action, kept, b => b.BindingSourceType == found.BindingSourceType, options.MaxAllowedBindingsPerType);
			Trim(action, kept, b => true, options.MaxAllowedBindings);
		}

		static void Trim(PlayerAction action, BindingSource kept, Func<BindingSource, bool> counted, int max)
		{
			while (max > 0 && action.Bindings.Count(counted) > max)
				action.RemoveBinding(action.Bindings.First(b => counted(b) && !ReferenceEquals(b, kept)));
		}

		static BindingSource Detect(bool mouseButtons)
		{
			foreach (Key key in Enum.GetValues(typeof(Key)))
				if (key > Key.Control && Input.GetKeyDown(KeyInfo.Codes(key)[0]))
					return new KeyBindingSource(key);
			if (mouseButtons)
				for (Mouse button = Mouse.LeftButton; button < Mouse.PositiveScrollWheel; button++)
					if (Input.GetMouseButtonDown((int)button))
						return new MouseBindingSource(button);
			return null;
		}
	}
}
