// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe (engine keyframed float curve).
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
	}

	public class AnimationCurve
	{
		/// <summary>The keys, in time order.</summary>
		public Keyframe[] keys = new Keyframe[0];

		public int length { get { return keys.Length; } }

		public Keyframe this[int index] { get { return keys[index]; } }

		/// <summary>The curve at time: Hermite between keys from their tangents, the end values outside; 0 without keys.</summary>
		public float Evaluate(float time)
		{
			int n = keys.Length;
			if (n == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < n; i++)
			{
				Keyframe k0 = keys[i - 1], k1 = keys[i];
				if (time > k1.time)
					continue;
				float dt = k1.time - k0.time;
				if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
					return time < k1.time ? k0.value : k1.value;
				float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
					+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
			}
			return keys[n - 1].value;
		}
	}
}
