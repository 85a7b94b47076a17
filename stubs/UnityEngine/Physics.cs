// Stand-in for Unity's physics: colliders and bodies keep what is set; OverlapSphere finds the enabled colliders of the mask's layers that reach into the sphere, rays hit those they enter (a box by its box, a terrain as the horizontal plane through it, others by their reach; the engine messages physics would send come from the host or a test).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
				&& Vector3.Distance(position, c.transform.TransformPoint(c.Center)) <= radius + c.Reach).ToArray();
		}

		/// <summary>The enabled colliders of the mask's layers that the ray enters within maxDistance, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float distance;
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Enter(ray, out distance) && distance <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		/// <summary>The nearest hit, if any.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			hitInfo = RaycastAll(origin, direction, maxDistance, layerMask).FirstOrDefault();
			return hitInfo.collider != null;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		internal float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		internal virtual Vector3 Center { get { return Vector3.zero; } }
		internal virtual float Reach { get { return 0f; } }

		/// <summary>Where along the ray it enters the sphere of its reach; a ray from inside enters nothing.</summary>
		internal virtual bool Enter(Ray ray, out float distance)
		{
			Vector3 away = ray.origin - transform.TransformPoint(Center);
			float along = Vector3.Dot(away, ray.direction);
			float square = along * along - away.sqrMagnitude + Reach * Reach;
			distance = -along - System.MathF.Sqrt(System.MathF.Max(square, 0f));
			return square >= 0f && distance >= 0f;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 Center { get { return center; } }
		internal override float Reach { get { return Vector3.Scale(size, transform.lossyScale).magnitude / 2f; } }

		/// <summary>Where along the ray it enters the box, measured in the box's own space.</summary>
		internal override bool Enter(Ray ray, out float distance)
		{
			Vector3 from = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 step = transform.InverseTransformPoint(ray.origin + ray.direction) - center - from;
			Vector3 half = size / 2f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Slab(from.x, step.x, half.x, ref near, ref far);
			Slab(from.y, step.y, half.y, ref near, ref far);
			Slab(from.z, step.z, half.z, ref near, ref far);
			distance = near;
			return near >= 0f && near <= far;
		}

		/// <summary>Narrows [near, far] to where the ray lies between the two faces across one axis.</summary>
		static void Slab(float from, float step, float half, ref float near, ref float far)
		{
			if (step == 0f)
			{
				if (System.MathF.Abs(from) > half)
					far = float.NegativeInfinity;
				return;
			}
			float a = (-half - from) / step, b = (half - from) / step;
			near = System.MathF.Max(near, System.MathF.Min(a, b));
			far = System.MathF.Min(far, System.MathF.Max(a, b));
		}
	}

	public class TerrainCollider : Collider
	{
		/// <summary>The terrain is flat: the ray meets the horizontal plane through its object.</summary>
		internal override bool Enter(Ray ray, out float distance)
		{
			distance = (transform.position.y - ray.origin.y) / ray.direction.y;
			return ray.direction.y != 0f && distance >= 0f;
		}
	}

	public class PhysicMaterial : Object
	{
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; }

		public void AddForce(Vector3 force)
		{
			if (!isKinematic)
				velocity += force / mass * Time.fixedDeltaTime;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
		{
			Vector3 away = transform.position - explosionPosition;
			if (explosionRadius <= 0f || away.magnitude <= explosionRadius)
				AddForce((away.normalized + Vector3.up * upwardsModifier) * explosionForce);
		}
	}

	public class CharacterJoint : Component
	{
		public bool enableCollision { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
	}
}
