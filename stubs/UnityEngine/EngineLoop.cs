// Stand-in for the Unity player's frame loop, and the host's side of it: running frames, setting input, the data path and the editor flag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal sealed class PendingInvoke
		{
			public string method;
			public float due;
		}

		enum Phase { Update, Coroutines, LateUpdate, EndOfFrame }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static Phase phase = Phase.Update;

		/// <summary>Builds a level's content when it loads (levels are not written, so the host or a test supplies them).</summary>
		public static readonly Dictionary<string, Action> LevelBuilders = new Dictionary<string, Action>();

		/// <summary>Set by Application.Quit: the loop runs no further frame (the frame running when it was asked ends with the quit).</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Forgets every object, coroutine, level builder and loaded asset, as a fresh start of the player would, without sending them messages.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList())
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			running.Clear();
			toDestroy.Clear();
			LevelBuilders.Clear();
			Resources.Forget();
			Time.Reset();
			Input.Reset();
			Application.ResetState();
			QuitRequested = false;
		}

		public static void SetPersistentDataPath(string path)
		{
			Application.persistentDataPathValue = path;
		}

		public static void SetEditor(bool isEditor)
		{
			Application.isEditorValue = isEditor;
		}

		public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }
		public static void SetMouseButton(int button, bool down) { Input.Set(KeyCode.Mouse0 + button, down); }
		public static void SetMousePosition(Vector3 position) { Input.mousePositionValue = position; }
		public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }

		/// <summary>Runs the given number of frames (fewer if the application quits).</summary>
		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
				Frame();
		}

		/// <summary>Runs frames until the condition holds; false if it still does not after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
		{
			for (int i = 0; i < maxFrames && !QuitRequested; i++)
			{
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		static void Frame()
		{
			Time.Advance();
			List<Behaviour> live = LiveBehaviours();
			foreach (Behaviour b in live)
				if (!b.started && Live(b))
				{
					b.started = true;
					object result = CallMethod(b, "Start", null);
					if (result is IEnumerator routine && b is MonoBehaviour mb)
						StartCoroutine(mb, routine, null);
				}
			foreach (MonoBehaviour mb in live.OfType<MonoBehaviour>())
				RunInvokes(mb);
			phase = Phase.Update;
			foreach (Behaviour b in live)
				if (Live(b))
				{
					// FixedUpdate runs exactly once per frame, just before the same behaviour's
					// Update, with no fixed timestep and no physics step, where Unity may call it
					// zero or several times in a frame.
					Call(b, "FixedUpdate");
					Call(b, "Update");
				}
			phase = Phase.Coroutines;
			ResumeCoroutines(c => !(c.waitingOn is WaitForEndOfFrame));
			phase = Phase.LateUpdate;
			foreach (Behaviour b in live)
				if (Live(b))
					Call(b, "LateUpdate");
			phase = Phase.EndOfFrame;
			ResumeCoroutines(c => c.waitingOn is WaitForEndOfFrame);
			phase = Phase.Update;
			// Delayed destroys run here, after the end-of-frame coroutines, where Unity destroys
			// after the Update loop and before rendering, so ahead of those coroutines.
			foreach (var pair in toDestroy.Where(p => p.Value <= Time.time).ToList())
			{
				toDestroy.Remove(pair);
				DestroyNow(pair.Key);
			}
			Application.ProcessLevelLoad();
			Input.EndFrame();
		}

		static List<Behaviour> LiveBehaviours()
		{
			return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Behaviour>()).Where(Live).ToList();
		}

		static bool Live(Behaviour b)
		{
			return !b.destroyed && b.enabledValue && b.awakened && b.gameObject.activeInHierarchy;
		}

		static void RunInvokes(MonoBehaviour mb)
		{
			foreach (PendingInvoke inv in mb.invokes.Where(i => i.due <= Time.time).ToList())
			{
				mb.invokes.Remove(inv);
				CallMethod(mb, inv.method, null);
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			return objects.Where(go => !go.destroyed).ToList();
		}

		// ---- lifecycle ----

		internal static void Awaken(Component c)
		{
			if (c.awakened || c.destroyed)
				return;
			c.awakened = true;
			Call(c, "Awake");
			if (c is Behaviour b && b.enabledValue && !b.destroyed && b.gameObject.activeInHierarchy)
				Call(b, "OnEnable");
		}

		/// <summary>The object's tree has become active: wakes or enables its components.</summary>
		internal static void Activate(GameObject go)
		{
			foreach (GameObject each in go.Tree(false).ToList())
				foreach (Component c in each.components.ToList())
				{
					if (!c.awakened)
						Awaken(c);
					else if (c is Behaviour b && b.enabledValue && !b.destroyed)
						Call(b, "OnEnable");
				}
		}

		/// <summary>The objects that were active have become inactive: disables their components and stops their coroutines.</summary>
		internal static void Deactivate(List<GameObject> wereActive)
		{
			foreach (GameObject each in wereActive)
				foreach (Component c in each.components.ToList())
				{
					if (c is MonoBehaviour mb)
						mb.StopAllCoroutines();
					if (c is Behaviour b && b.awakened && b.enabledValue && !b.destroyed)
						Call(b, "OnDisable");
				}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList())
					DestroyComponent(c, go.activeInHierarchy);
				go.destroyed = true;
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.destroyed)
				return;
			if (c is MonoBehaviour mb)
				mb.StopAllCoroutines();
			if (c is Behaviour b && b.awakened && b.enabledValue && active)
				Call(b, "OnDisable");
			if (c.awakened)
				Call(c, "OnDestroy");
			c.destroyed = true;
		}

		/// <summary>Loads a level: everything but the objects kept on load goes, the level's builder runs, and OnLevelWasLoaded is sent.</summary>
		internal static void LoadLevel(int index)
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
				DestroyNow(go);
			if (LevelBuilders.TryGetValue(Application.loadedLevelName, out Action build))
				build();
			foreach (GameObject go in objects.ToList())
				Send(go, "OnLevelWasLoaded", index, false);
		}

		internal static void Quit()
		{
			foreach (GameObject go in objects.ToList())
				Send(go, "OnApplicationQuit", null, false);
			foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList())
				DestroyNow(go);
		}

		// ---- messages ----

		static MethodInfo Find(Type type, string name, Type argType)
		{
			string key = type.FullName + ":" + name + ":" + argType;
			if (methods.TryGetValue(key, out MethodInfo cached))
				return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsGenericMethod).ToList();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && argType != null && m.GetParameters()[0].ParameterType.IsAssignableFrom(argType))
					?? candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && argType == null && !m.GetParameters()[0].ParameterType.IsValueType)
					?? candidates.FirstOrDefault(m => m.GetParameters().All(p => p.IsOptional));
			}
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a method by name, private ones too; with one parameter it gets the value, with none it takes the call without it.</summary>
		internal static object CallMethod(Component target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name, value?.GetType());
			if (m == null)
				return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : ps.Select((p, i) => i == 0 && (value != null || !p.IsOptional) ? value : p.DefaultValue).ToArray();
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Call(Component target, string name)
		{
			object result = CallMethod(target, name, null);
			if (result is IEnumerator routine && target is MonoBehaviour mb && name != "Start")
				StartCoroutine(mb, routine, null);
		}

		/// <summary>Sends a message to the object's components; true if one received it. A method that returns IEnumerator runs as a coroutine.</summary>
		internal static bool Send(GameObject go, string name, object value, bool startRoutines)
		{
			bool received = false;
			foreach (Component c in go.components.ToList())
			{
				if (c.destroyed || !(c is MonoBehaviour mb) || Find(c.GetType(), name, value?.GetType()) == null)
					continue;
				received = true;
				object result = CallMethod(c, name, value);
				if (startRoutines && result is IEnumerator routine)
					StartCoroutine(mb, routine, null);
			}
			return received;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			owner.coroutines.Add(c);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			c.owner.coroutines.Remove(c);
			running.Remove(c);
			c.done = true;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					c.stack.Clear();
					c.stack.Push(top);
				}
				if (c.done)
					return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						Stop(c);
						foreach (Coroutine waiter in running.Where(r => r.waitingOn == c).ToList())
						{
							waiter.waitingOn = null;
							waiter.readyFrame = 0;
							Step(waiter);
						}
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitingOn = y;
				c.readyFrame = Time.frameCount + (y is WaitForEndOfFrame && phase != Phase.EndOfFrame ? 0 : 1);
				if (y is WaitForSeconds wait)
					c.readyTime = Time.time + wait.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			object y = c.waitingOn;
			if (y is Coroutine other)
				return other.done;
			if (y is AsyncOperation op)
				return op.isDone;
			if (y is WWW www)
				return www.isDone;
			if (Time.frameCount < c.readyFrame)
				return false;
			return !(y is WaitForSeconds) || Time.time >= c.readyTime;
		}

		static void ResumeCoroutines(Func<Coroutine, bool> inPhase)
		{
			foreach (Coroutine c in running.Where(inPhase).ToList())
				if (!c.done && running.Contains(c) && Ready(c))
				{
					c.waitingOn = null;
					Step(c);
				}
		}
	}
}
