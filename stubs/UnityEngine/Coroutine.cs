// Stand-in for Unity's coroutine handles and yield instructions; EngineLoop runs them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal int readyFrame;
		internal float readyTime;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool loaded;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get { return loaded; } }
		/// <summary>
		/// Stays at 0.9 until the load happens, with no gradual progress as in Unity.
		/// </summary>
		public float progress { get { return loaded ? 1f : 0.9f; } }
		public int priority { get; set; }
	}
}
