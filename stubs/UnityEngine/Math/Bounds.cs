// Stand-in for UnityEngine.Bounds (engine axis-aligned box value type).
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		/// <summary>True when the boxes overlap or touch.</summary>
		public bool Intersects(Bounds o)
		{
			Vector3 d = center - o.center, e = extents + o.extents;
			return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y && Mathf.Abs(d.z) <= e.z;
		}
	}
}
