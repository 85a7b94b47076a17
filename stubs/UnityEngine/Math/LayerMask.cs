// Stand-in for UnityEngine.LayerMask (engine layer bit mask and the project's layer names).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"NGUI", "IgnoreMouse", "IgnoreMouseRagdoll", "", "MouseOnly", "Terrain", "Destructables", "Ragdoll"
		};

		/// <summary>One bit per layer.</summary>
		public int value;

		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

		/// <summary>The layer's number, -1 for an unknown name.</summary>
		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);
		}

		/// <summary>The layer's name, "" for an unnamed layer.</summary>
		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] : "";
		}
	}
}
