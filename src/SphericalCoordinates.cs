using UnityEngine;
using System;

/// <summary>
/// A point around an origin: its distance, its angle around the up axis from +x toward +z
/// (polar) and its angle above the horizontal plane (elevation), both in radians.
/// </summary>
[Serializable]
public class SphericalCoordinates
{
	public float radius;
	public float polar;
	public float elevation;

	public SphericalCoordinates()
	{
	}

	public SphericalCoordinates(SphericalCoordinates other)
	{
		radius = other.radius;
		polar = other.polar;
		elevation = other.elevation;
	}

	public Vector3 ToCartesian()
	{
		float horizontal = radius * MathF.Cos(elevation);
		return new Vector3(horizontal * MathF.Cos(polar), radius * MathF.Sin(elevation), horizontal * MathF.Sin(polar));
	}

	public static SphericalCoordinates CartesianToSpherical(Vector3 cartesian)
	{
		SphericalCoordinates result = new SphericalCoordinates();
		result.radius = cartesian.magnitude;
		result.polar = MathF.Atan2(cartesian.z, cartesian.x);
		result.elevation = MathF.Atan2(cartesian.y, new Vector3(cartesian.x, 0.0f, cartesian.z).magnitude);
		return result;
	}
}
