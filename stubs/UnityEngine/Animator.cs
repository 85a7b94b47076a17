// Stand-in for Unity's Animator and Animation: the Animator keeps the parameters set on it; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

		/// <summary>The controller's layer names; layer 0 is the base layer.</summary>
		public List<string> layerNames = new List<string> { "Base Layer" };

		public float speed { get; set; } = 1f;
		public Avatar avatar { get; set; }
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public int layerCount { get { return layerNames.Count; } }

		/// <summary>A stable hash of the name (FNV-1a), as parameter and state ids.</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name)
					hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		public void SetBool(int id, bool value) { parameters[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public bool GetBool(int id) { return parameters.TryGetValue(id, out object v) && v is bool b && b; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetInteger(int id, int value) { parameters[id] = value; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public int GetInteger(int id) { return parameters.TryGetValue(id, out object v) && v is int i ? i : 0; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public string GetLayerName(int layerIndex) { return layerNames[layerIndex]; }
		public void SetLayerWeight(int layerIndex, float weight) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	/// <summary>The state a layer plays: with nothing animating, no named state.</summary>
	public struct AnimatorStateInfo
	{
		public int nameHash { get { return 0; } }
		public float normalizedTime { get { return 0f; } }
		public bool IsName(string name) { return false; }
	}

	public class Avatar : Object
	{
	}

	public class Animation : Behaviour
	{
		public bool playAutomatically { get; set; } = true;

		public bool Play() { return playAutomatically; }

		public bool Play(string animation) { return true; }

		public bool IsPlaying(string name) { return false; }
		public bool isPlaying { get { return false; } }
	}
}
