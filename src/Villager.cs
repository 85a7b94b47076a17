using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Townsperson who wanders over the waypoint graph: from the closest waypoint it walks the route to
/// a random reachable interest point, does that point's activity there for a while, facing the way
/// the point faces, and then moves on.
/// </summary>
[AddComponentMenu("Scripts/Character/Villager")]
public class Villager : NPC
{
	/// <summary>
	/// What a villager does at an interest point; each but None plays the animator flag of the
	/// same place in activityHashes.
	/// </summary>
	public enum IdleActivity
	{
		None,
		Shouting,
		Cheering,
		Hammering,
		Sweeping,
		FatSweeping,
		Selling,
		Talking,
		Angry,
		Afraid,
		Scared,
		Singing
	}

	private static readonly int[] activityHashes =
	{
		0,
		AnimatorHashes.jobShoutingHash,
		AnimatorHashes.jobCheeringHash,
		AnimatorHashes.jobHammeringHash,
		AnimatorHashes.jobSweepingHash,
		AnimatorHashes.jobFatSweepingHash,
		AnimatorHashes.jobSellingHash,
		AnimatorHashes.jobTalkingHash,
		AnimatorHashes.jobAngryHash,
		AnimatorHashes.jobAfraidHash,
		AnimatorHashes.jobScaredHash,
		AnimatorHashes.singingHash
	};

	public VillagerType villagerType;

	/// <summary>
	/// Text that a generic villager's casual conversation titles must contain; empty keeps all.
	/// </summary>
	public string conversationFilter;

	private Waypoint currentWaypoint;
	private List<Waypoint> route = new List<Waypoint>();
	private Vector3 walkTarget;
	private bool isWalking;
	private float activityEndTime;
	private IdleActivity activity;

	protected override void Awake()
	{
		base.Awake();

		Type = CharacterType.Villager;
	}

	public string GetConversationFilter()
	{
		return conversationFilter;
	}

	/// <summary>
	/// Followers and patrol members keep to the player or the group; the others wander.
	/// </summary>
	protected override void IdleUpdate()
	{
		if (IsFollower || patrolGroup != null)
		{
			SetActivity(IdleActivity.None);
			base.IdleUpdate();
		}
		else if (isWalking)
		{
			isWalking = !GoTo(walkTarget, false);

			// The activity lasts 5 to 15 seconds.
			if (!isWalking && route.Count == 0 && currentWaypoint is InterestWaypoint)
			{
				SetActivity(((InterestWaypoint)currentWaypoint).npcAction);
				activityEndTime = Time.time + Random.Range(5.0f, 15.0f);
			}
		}
		else if (Time.time >= activityEndTime)
		{
			SetActivity(IdleActivity.None);
			WalkOn();
		}
		else if (currentWaypoint != null)
		{
			TurnTowards(currentWaypoint.transform.forward);
		}
	}

	/// <summary>
	/// Heads for the next waypoint of the route, first choosing a new interest point when the route
	/// is done. With nowhere to go it looks again a second later.
	/// </summary>
	private void WalkOn()
	{
		if (route.Count == 0)
		{
			if (currentWaypoint == null)
			{
				currentWaypoint = WaypointsController.GetClosestWaypoint(transform.position);
			}

			Waypoint goal = currentWaypoint != null ? WaypointsController.GetRandomInterestpoint(currentWaypoint) : null;
			if (goal == null)
			{
				activityEndTime = Time.time + 1.0f;
				return;
			}

			// Routes are precomputed for the waypoints registered when the controller started.
			List<Waypoint> path;
			if (!currentWaypoint.pathsToWaypoints.TryGetValue(goal, out path))
			{
				path = Pathfinder.GetPath(currentWaypoint, goal);
			}

			route.AddRange(path);

			if (route.Count == 0)
			{
				activityEndTime = Time.time + 1.0f;
				return;
			}
		}

		currentWaypoint = route[0];
		route.RemoveAt(0);

		walkTarget = currentWaypoint.GetPosition(transform.position);
		isWalking = true;
	}

	private void SetActivity(IdleActivity newActivity)
	{
		if (activity != IdleActivity.None)
		{
			CharacterAnimator.SetBool(activityHashes[(int)activity], false);
		}

		activity = newActivity;

		if (activity != IdleActivity.None)
		{
			CharacterAnimator.SetBool(activityHashes[(int)activity], true);
		}
	}
}
