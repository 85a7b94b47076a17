// Stand-in for UnityEngine.Random (engine random numbers).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly global::System.Random rng = new global::System.Random();

		/// <summary>min to max - 1; min when the range is empty.</summary>
		public static int Range(int min, int max)
		{
			return min < max ? rng.Next(min, max) : min;
		}

		/// <summary>min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * (rng.Next(0x1000001) / 16777216f);
		}

		/// <summary>A point evenly spread over the disc of radius 1.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				float r = MathF.Sqrt((float)rng.NextDouble()), t = (float)rng.NextDouble() * 2f * MathF.PI;
				return new Vector2(r * MathF.Cos(t), r * MathF.Sin(t));
			}
		}
	}
}
