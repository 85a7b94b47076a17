using UnityEngine;

/// <summary>
/// A child never fights. In a stealth patrol it runs around its place in the group.
/// </summary>
[AddComponentMenu("Scripts/Character/Child")]
public class Child : NPC
{
	private bool isRunningAround;
	private float nextRunTime;
	private Vector3 runTarget;

	protected override void Awake()
	{
		base.Awake();

		Type = CharacterType.Child;
	}

	public void StartRunAround()
	{
		isRunningAround = true;
	}

	/// <summary>
	/// While running around, every 2 to 4 seconds it runs to a new spot within 4 units of its post.
	/// </summary>
	protected override void IdleUpdate()
	{
		if (!isRunningAround || IsFollower)
		{
			base.IdleUpdate();
			return;
		}

		if (Time.time >= nextRunTime)
		{
			Vector2 spot = Random.insideUnitCircle * 4.0f;
			runTarget = GetPost() + new Vector3(spot.x, 0, spot.y);
			nextRunTime = Time.time + Random.Range(2.0f, 4.0f);
		}

		GoTo(runTarget, true);
	}
}
