// Stand-in for Unity's physics: colliders and bodies keep what is set; OverlapSphere finds the enabled colliders of the mask's layers that reach into the sphere, rays hit nothing (the engine messages physics would send come from the host or a test).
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
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -1) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1) { return new RaycastHit[0]; }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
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
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 Center { get { return center; } }
		internal override float Reach { get { return Vector3.Scale(size, transform.lossyScale).magnitude / 2f; } }
	}

	public class TerrainCollider : Collider
	{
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
