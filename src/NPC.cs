using System.Collections;
using UnityEngine;

/// <summary>
/// Base of every computer-controlled character. It picks an enemy among the registered characters,
/// chases and strikes it, waits its turn when the enemy already has enough attackers, follows the
/// player as a follower, walks with its patrol group, and otherwise goes back to its post.
/// </summary>
[RequireComponent(typeof(NavMeshAgent), typeof(Animator))]
[AddComponentMenu("Scripts/Character/NPC")]
public class NPC : Character
{
	public enum State
	{
		Idle,
		Moving,
		Attack,
		Sitting,
		Dead
	}

	public SONPCData data;
	public bool isEnemy;
	public bool disableAttackBehaviour;
	/// <summary>
	/// Only an NPC with this cleared, and not an enemy, follows the player.
	/// </summary>
	public bool disableFollowBehaviour = true;
	public bool mainTalkTo;
	public bool casualTalkTo;
	public bool searchingPlayer;
	public bool playerFound;
	public Character enemy;

	public State CurrentState { get; protected set; }

	/// <summary>
	/// The object's name before Update renames it to "Prefix::State"; name lookups use this.
	/// </summary>
	public string PrefixName { get; private set; }

	/// <summary>
	/// Villagers and children never fight and are never picked as targets.
	/// </summary>
	public bool IsVillager
	{
		get { return Type == CharacterType.Villager || Type == CharacterType.Child; }
	}

	protected NavMeshAgent agent;
	protected float distanceToEnemy = float.MaxValue;
	protected float distanceToPlayer = float.MaxValue;
	protected bool isInAttackAnimation;
	protected float lastAttackTime;
	protected bool ignoreEnemies;
	protected float rotateScale = 5.0f;
	protected PatrolGroup patrolGroup;

	private Vector3 patrolOffset;
	private Vector3 home;
	private bool inDialog;
	private int idleRoutineId;
	private Coroutine moveRoutine;
	private Character queuedAt;

	protected bool IsFollower
	{
		get { return !disableFollowBehaviour && !isEnemy && CharactersController.Instance.player != null; }
	}

	protected override void Awake()
	{
		base.Awake();

		agent = GetComponent<NavMeshAgent>();
		PrefixName = name;
	}

	protected override void Start()
	{
		base.Start();

		CharactersController.RegisterNpc(this);
		StartCoroutine(IdleRoutine(true));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
		CharactersController.UnRegisterNpc(this);
		CharactersController.SetNPCAttacking(this, false);
		SetEnemy(null);

		CharactersController controller = CharactersController.Instance;
		if (controller != null && controller.player != null)
		{
			controller.player.UnFollow(this);
		}
	}

	protected virtual void Update()
	{
		UpdateEnemy();
		UpdateDistanceToPlayer();
		UpdateDistanceToEnemy();

		if (CurrentState != State.Attack && IsEnemyInViewRange() && !ignoreEnemies)
		{
			StartCoroutine(AttackRoutine());
		}

		name = PrefixName + "::" + CurrentState.ToString();
	}

	/// <summary>
	/// The agent moves the NPC; having this message keeps the animator's root motion from moving it
	/// as well.
	/// </summary>
	protected virtual void OnAnimatorMove()
	{
	}

	protected virtual void PlayHitSound()
	{
		AudioController.Play("NPCHit", transform);
	}

	/// <summary>
	/// A survivor that is not yet fighting turns on its attacker.
	/// </summary>
	public override void Damage(float damage, int attackType, MonoBehaviour inflictor)
	{
		base.Damage(damage, attackType, inflictor);

		Character attacker = inflictor as Character;
		if (attacker == null || IsDead())
		{
			return;
		}

		PlayHitSound();

		if (enemy == null && attacker != this && !disableAttackBehaviour && !IsVillager && !ignoreEnemies && !inDialog)
		{
			SetEnemy(attacker);
			UpdateDistanceToEnemy();

			if (CurrentState != State.Attack)
			{
				StartCoroutine(AttackRoutine());
			}
		}
	}

	protected override void OnDead()
	{
		CurrentState = State.Dead;
		StopAllCoroutines();
		Stop();
		SetEnemy(null);
		CharactersController.SetNPCAttacking(this, false);

		if (CharactersController.Instance.player != null)
		{
			CharactersController.Instance.player.UnFollow(this);
		}

		base.OnDead();
	}

	/// <summary>
	/// SendMessage target after the object was moved: the agent is put where the transform now is,
	/// which also becomes the NPC's post.
	/// </summary>
	public void OnTeleport()
	{
		agent.Warp(transform.position);
		home = transform.position;
	}

	/// <summary>
	/// Stops fighting and moving until NotificationDialogDone arrives or the dialog flag clears.
	/// </summary>
	public void OnDialogStarted()
	{
		inDialog = true;
		Stop();

		NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
		NotificationCenter.AddObserver(this, "NotificationDialogDone", OnDialogDone);
		StartCoroutine(WaitForDialogEndRoutine());
	}

	private IEnumerator WaitForDialogEndRoutine()
	{
		// The dialog sets its flag after telling the NPCs, so the check starts a frame later.
		yield return null;

		while (inDialog && PlayerMotionScript.isInDialog)
		{
			yield return null;
		}

		OnDialogDone(null);
	}

	private void OnDialogDone(Notification notification)
	{
		NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
		inDialog = false;
	}

	/// <summary>
	/// The patrol's trigger saw its target: the NPC goes for it at once, even beyond its view range.
	/// </summary>
	public void OnPatrolTargetSpotted(Character target)
	{
		if (target == null || IsDead() || disableAttackBehaviour)
		{
			return;
		}

		playerFound = true;
		SetEnemy(target);
		UpdateDistanceToEnemy();

		if (CurrentState != State.Attack)
		{
			StartCoroutine(AttackRoutine());
		}
	}

	/// <summary>
	/// Keeps the NPC's flat offset from the group's leader, so the members walk in formation.
	/// </summary>
	public void SetPatrolGroup(PatrolGroup group)
	{
		patrolGroup = group;
		patrolOffset = transform.position - group.transform.position;
		patrolOffset.y = 0;
	}

	public void RunToTarget(Vector3 target, float delay, bool run, bool force, bool alwaysGetToEnd)
	{
		StartMove(target, null, delay, run, force, alwaysGetToEnd);
	}

	/// <summary>
	/// As the Vector3 form, but follows the transform while it moves.
	/// </summary>
	public void RunToTarget(Transform target, float delay, bool run, bool force, bool alwaysGetToEnd)
	{
		StartMove(target.position, target, delay, run, force, alwaysGetToEnd);
	}

	private void StartMove(Vector3 position, Transform target, float delay, bool run, bool force, bool alwaysGetToEnd)
	{
		// A new order replaces the one under way.
		if (moveRoutine != null)
		{
			StopCoroutine(moveRoutine);
		}

		moveRoutine = StartCoroutine(MoveRoutine(position, target, delay, run, force, alwaysGetToEnd));
	}

	/// <summary>
	/// force ignores enemies on the way. Without it a fight can break the move off; alwaysGetToEnd
	/// makes the target the NPC's post, so it still goes there after the fight, otherwise it stays
	/// where the fight took it. On arrival the target becomes its post.
	/// </summary>
	private IEnumerator MoveRoutine(Vector3 position, Transform target, float delay, bool run, bool force, bool alwaysGetToEnd)
	{
		CurrentState = State.Moving;
		ignoreEnemies = force;

		if (alwaysGetToEnd)
		{
			home = position;
		}

		yield return new WaitForSeconds(delay);

		while (CurrentState == State.Moving)
		{
			if (target != null)
			{
				position = target.position;
			}

			if (inDialog)
			{
				Stop();
			}
			else if (GoTo(position, run))
			{
				break;
			}

			yield return null;
		}

		ignoreEnemies = false;
		moveRoutine = null;

		if (CurrentState == State.Moving)
		{
			home = position;
			CurrentState = State.Idle;
			StartCoroutine(IdleRoutine());
		}
		else if (!alwaysGetToEnd)
		{
			home = transform.position;
		}
	}

	protected bool AgentDone()
	{
		return !agent.pathPending && AgentStopping();
	}

	protected bool AgentStopping()
	{
		return agent.remainingDistance <= agent.stoppingDistance;
	}

	protected bool CanGoToPath()
	{
		NavMeshPath path = new NavMeshPath();

		return enemy != null && agent.enabled && agent.CalculatePath(enemy.transform.position, path) && path.status == NavMeshPathStatus.PathComplete;
	}

	protected bool IsEnemyInViewRange()
	{
		return enemy != null && distanceToEnemy <= data.viewRange;
	}

	protected bool IsEnemyInAttackRange()
	{
		return enemy != null && distanceToEnemy <= data.attackRange;
	}

	protected bool IsEnemyInPersuitRange()
	{
		return enemy != null && distanceToEnemy <= data.persuitRange;
	}

	/// <summary>
	/// True while the enemy is inside the cone of data.visualRange degrees in front of the NPC.
	/// </summary>
	protected bool IsEnemyInVisualRange()
	{
		if (enemy == null)
		{
			return false;
		}

		Vector3 direction = enemy.transform.position - transform.position;
		direction.y = 0;

		return Vector3.Angle(transform.forward, direction) <= data.visualRange * 0.5f;
	}

	/// <summary>
	/// Drops the enemy when fighting is off or it died, and otherwise looks for one in view range.
	/// An enemy assigned directly is put in that enemy's attacker queue here.
	/// </summary>
	protected void UpdateEnemy()
	{
		if (IsDead() || IsVillager || disableAttackBehaviour || ignoreEnemies || inDialog || (enemy != null && enemy.IsDead()))
		{
			SetEnemy(null);
		}
		else if (enemy == null)
		{
			SetEnemy(CharactersController.GetEnemyInViewRange(this));
		}
		else
		{
			SetEnemy(enemy);
		}
	}

	private void SetEnemy(Character newEnemy)
	{
		// The queue left is the one last joined, since enemy may also be assigned directly.
		if (queuedAt != null && queuedAt != newEnemy)
		{
			queuedAt.UnRegisterEnemy(this);
		}

		enemy = newEnemy;
		queuedAt = newEnemy;

		if (enemy != null)
		{
			enemy.RegisterEnemy(this);
		}
	}

	protected void UpdateDistanceToPlayer()
	{
		Player player = CharactersController.Instance.player;
		distanceToPlayer = player != null ? Vector3.Distance(transform.position, player.transform.position) : float.MaxValue;
	}

	protected void UpdateDistanceToEnemy()
	{
		distanceToEnemy = enemy != null ? Vector3.Distance(transform.position, enemy.transform.position) : float.MaxValue;
	}

	protected void WalkToEnemy()
	{
		GoTo(enemy.transform.position, false);
	}

	protected void MoveToEnemy()
	{
		GoTo(enemy.transform.position, true);
	}

	protected void Stop()
	{
		if (agent.enabled)
		{
			agent.Stop();
		}

		CharacterAnimator.SetBool(AnimatorHashes.walkHash, false);
		CharacterAnimator.SetBool(AnimatorHashes.runHash, false);
	}

	/// <summary>
	/// Walks or runs toward the target; once within the agent's stopping distance (plus a little)
	/// it stands and gives true.
	/// </summary>
	protected bool GoTo(Vector3 target, bool run)
	{
		Vector3 offset = target - transform.position;
		offset.y = 0;

		if (offset.magnitude <= agent.stoppingDistance + 0.2f)
		{
			Stop();
			return true;
		}

		agent.speed = run ? data.runSpeed : data.walkSpeed;
		agent.SetDestination(target);
		agent.Resume();

		CharacterAnimator.SetBool(AnimatorHashes.walkHash, !run);
		CharacterAnimator.SetBool(AnimatorHashes.runHash, run);

		return false;
	}

	protected void TurnTowards(Vector3 direction)
	{
		direction.y = 0;

		if (direction.sqrMagnitude > 0.0001f)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * rotateScale);
		}
	}

	/// <summary>
	/// Where the NPC belongs while idle: its place in the patrol, or its post.
	/// </summary>
	protected Vector3 GetPost()
	{
		return patrolGroup != null ? patrolGroup.GetPatrolPosition(this) + patrolOffset : home;
	}

	/// <summary>
	/// Runs while the state stays Idle; a newer IdleRoutine ends the older one. The first one, from
	/// Start, takes the starting place as the NPC's post. During a dialog the NPC stands and faces
	/// the one it talks to.
	/// </summary>
	protected virtual IEnumerator IdleRoutine(bool initialState = false)
	{
		// A RunToTarget order under way goes on; it turns idle on arrival.
		if (CurrentState == State.Moving)
		{
			yield break;
		}

		CurrentState = State.Idle;

		if (initialState)
		{
			home = transform.position;
		}

		int id = ++idleRoutineId;

		while (CurrentState == State.Idle && id == idleRoutineId)
		{
			if (inDialog || desiredLookatTarget != null)
			{
				Stop();

				if (desiredLookatTarget != null)
				{
					TurnTowards(desiredLookatTarget.position - transform.position);
				}
			}
			else
			{
				IdleUpdate();
			}

			yield return null;
		}
	}

	/// <summary>
	/// One idle frame: a follower keeps to its slot behind the player (running when the player is
	/// more than 5 units away), others walk to their post.
	/// </summary>
	protected virtual void IdleUpdate()
	{
		Player player = CharactersController.Instance.player;

		if (IsFollower)
		{
			player.Follow(this);
			// Where the following ends, the NPC stays.
			home = transform.position;

			Vector3 position = player.GetFollowerPosition(this);
			if (position != Vector3.zero)
			{
				GoTo(position, distanceToPlayer > 5.0f);
			}
		}
		else
		{
			if (player != null)
			{
				player.UnFollow(this);
			}

			// A patrol member runs to catch up once more than 3 units from its place beside the
			// group's leader.
			bool isBehind = patrolGroup != null && Vector3.Distance(transform.position, patrolGroup.transform.position + patrolOffset) > 3.0f;
			GoTo(GetPost(), isBehind);
		}
	}

	/// <summary>
	/// Fights while the state stays Attack and the enemy is within pursuit range. Only as many
	/// attackers as the enemy allows close in; the others wait 3 units plus their waiting row away.
	/// A searching NPC runs at the player instead and captures them on reaching them.
	/// </summary>
	protected virtual IEnumerator AttackRoutine()
	{
		CurrentState = State.Attack;

		NPCKnockback npcKnockback = GetComponent<NPCKnockback>();

		StartCoroutine(LookForOtherEnemyRoutine());

		while (CurrentState == State.Attack && IsEnemyInPersuitRange())
		{
			if (npcKnockback != null && npcKnockback.IsStunned || isKnockedDown || isInAttackAnimation)
			{
				yield return null;
				continue;
			}

			bool canEnemyBeAttacked = enemy.CanBeAttackedByNPC(this);
			float waitDistance = 3 + enemy.GetWaitingRow(this);

			if (searchingPlayer)
			{
				CharacterAnimator.SetBool("foundPlayer", true);
				MoveToEnemy();

				Player player = CharactersController.Instance.player;
				if (enemy == player && IsEnemyInAttackRange())
				{
					// The chase ends with the capture; the NPC stays there and leaves the fight for
					// good.
					Stop();
					home = transform.position;
					ignoreEnemies = true;
					player.OnPlayerCaptured();
				}
			}
			else if (IsEnemyInAttackRange() && canEnemyBeAttacked || !canEnemyBeAttacked && distanceToEnemy <= waitDistance)
			{
				Stop();
				TurnTowards(enemy.transform.position - transform.position);

				if (canEnemyBeAttacked && IsEnemyInVisualRange() && lastAttackTime + data.attackCoolDown < Time.time)
				{
					yield return StartCoroutine(StrikeRoutine());
				}
			}
			else if (CanGoToPath())
			{
				if (distanceToEnemy < data.attackRange + 2)
				{
					WalkToEnemy();
				}
				else
				{
					MoveToEnemy();
				}
			}

			yield return null;
		}

		SetEnemy(null);
		Stop();

		if (CurrentState == State.Attack)
		{
			StartCoroutine(IdleRoutine());
		}
	}

	/// <summary>
	/// One blow: the hit lands 0.3 seconds into the swing if the enemy is still in reach, as the
	/// animation's hit would, and the swing ends 0.3 seconds later through OnAttackEnded.
	/// </summary>
	private IEnumerator StrikeRoutine()
	{
		isInAttackAnimation = true;
		CharacterAnimator.SetBool("attacking", true);
		CharacterAnimator.SetInteger(AnimatorHashes.attackHash, 1);

		yield return new WaitForSeconds(0.3f);

		UpdateDistanceToEnemy();
		if (IsEnemyInAttackRange() && !isKnockedDown)
		{
			enemy.Damage(data.attackDamage, 1, this);
		}

		CharacterAnimator.SetBool("attacking", false);
		CharacterAnimator.SetInteger(AnimatorHashes.attackHash, 0);

		yield return new WaitForSeconds(0.3f);

		OnAttackEnded();
	}

	/// <summary>
	/// Animation event at the end of an attack; the cooldown counts from here.
	/// </summary>
	protected virtual void OnAttackEnded()
	{
		lastAttackTime = Time.time;
		isInAttackAnimation = false;
	}

	/// <summary>
	/// Marks the NPC as attacking while the state is Attack, and once a second switches to a target
	/// in view that would have fewer attackers than the current one once this NPC moved over.
	/// </summary>
	protected IEnumerator LookForOtherEnemyRoutine()
	{
		CharactersController.SetNPCAttacking(this, true);

		float nextLookTime = Time.time + 1.0f;

		while (CurrentState == State.Attack)
		{
			if (Time.time >= nextLookTime)
			{
				nextLookTime = Time.time + 1.0f;

				Character other = CharactersController.GetEnemyInViewRange(this);
				if (other != null && other != enemy && enemy != null && other.EnemyCount() < enemy.EnemyCount() - 1)
				{
					SetEnemy(other);
					UpdateDistanceToEnemy();
				}
			}

			yield return null;
		}

		CharactersController.SetNPCAttacking(this, false);
	}
}
