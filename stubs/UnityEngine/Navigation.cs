// Stand-in for Unity's NavMesh: the whole world is walkable, paths run straight, and an agent walks its transform toward its destination at its speed each frame.
namespace UnityEngine
{
	public static class NavMesh
	{
		public static int GetNavMeshLayerFromName(string layerName)
		{
			return layerName == "Default" ? 0 : layerName == "Not Walkable" ? 1 : layerName == "Jump" ? 2 : -1;
		}

		/// <summary>
		/// Ignores maxDistance and allowedMask and always succeeds at the source point, whereas
		/// Unity returns false when no NavMesh lies within maxDistance.
		/// </summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
		{
			hit = new NavMeshHit { position = sourcePosition, hit = true };
			return true;
		}

		/// <summary>
		/// Ignores passableMask and always returns a straight two-corner path marked complete,
		/// where Unity routes along the NavMesh.
		/// </summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public bool hit { get; set; }
	}

	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial,
		PathInvalid
	}

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	public class NavMeshAgent : Behaviour
	{
		Vector3 destinationValue;
		bool hasPath, stopped;
		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool pathPending { get { return false; } }
		public bool isPathStale { get { return false; } }
		public Vector3 nextPosition { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 steeringTarget { get { return hasPath ? destinationValue : transform.position; } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(Flat(transform.position), Flat(destinationValue)) : 0f; } }

		public Vector3 desiredVelocity
		{
			get
			{
				if (!hasPath || stopped || remainingDistance <= stoppingDistance)
					return Vector3.zero;
				return (Flat(destinationValue) - Flat(transform.position)).normalized * speed;
			}
		}

		public Vector3 destination
		{
			get { return destinationValue; }
			set { SetDestination(value); }
		}

		static Vector3 Flat(Vector3 v)
		{
			return new Vector3(v.x, 0f, v.z);
		}

		/// <summary>
		/// Always returns true and the path is ready at once, so pathPending never turns true here
		/// as it can in Unity.
		/// </summary>
		public bool SetDestination(Vector3 target)
		{
			destinationValue = target;
			hasPath = true;
			stopped = false;
			return true;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			return NavMesh.CalculatePath(transform.position, targetPosition, -1, path);
		}

		public bool SetPath(NavMeshPath path)
		{
			return path.corners.Length > 0 && SetDestination(path.corners[path.corners.Length - 1]);
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			nextPosition = newPosition;
			hasPath = false;
			return true;
		}

		public void Stop()
		{
			stopped = true;
		}

		public void Resume()
		{
			stopped = false;
		}

		void Update()
		{
			velocity = desiredVelocity;
			Vector3 step = Vector3.ClampMagnitude(velocity * Time.deltaTime, remainingDistance);
			nextPosition = transform.position + step;
			if (updatePosition)
				transform.position = nextPosition;
			if (updateRotation && step.sqrMagnitude > 0f)
				transform.rotation = Quaternion.LookRotation(step);
		}
	}

	public class NavMeshObstacle : Behaviour
	{
	}
}
