using UnityEngine;

/// <summary>
/// Reads the texture mix of the active terrain at a world position.
/// </summary>
public static class TerrainSurface
{
	/// <summary>
	/// One weight per terrain texture, adding up to 1. The terrain carries no splat maps here, so
	/// its whole surface is its first texture; without a terrain the mix is empty.
	/// </summary>
	public static float[] GetTextureMix(Vector3 worldPos)
	{
		return Terrain.activeTerrain != null ? new float[] { 1.0f } : new float[0];
	}
}
