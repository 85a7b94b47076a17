/*
 * Base component for characters: it holds health, takes damage from other characters and becomes a
 * physics ragdoll when it dies. Start gathers the colliders under the hips and makes them
 * kinematic. Damage lowers health and plays hit feedback, then either knocks the character back or
 * runs TrackDeathAchievements, OnDead and Die. Die re-enables the ragdoll, hands the body to
 * DeadTracker and destroys the live object. NPCs register in the enemies list, and
 * CanBeAttackedByNPC and GetWaitingRow read that list's order and distances to decide who may
 * attack and where the others wait.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Character/Character")]
public class Character : MonoBehaviour {

	public enum CharacterType
	{
		Unknown,
		Swordsman,
		Archer,
		Villager,
		Player,
		Wyerd,
		PracticeTarget,
		Child
	}

	/// <summary>
	/// Filled lazily by CharacterAnimator; read it through that property, because the field stays
	/// null until the first access.
	/// </summary>
	private Animator characterAnimator;
	public GameObject characterModel;
	public GameObject characterHips;
	public SkinnedMeshRenderer characterMeshRenderer;

	/// <summary>
	/// Holds the colliders under characterHips, each parent's collider before its children's.
	/// SetRagdolls fills it, and Die switches the colliders on and passes them to RagDollDisabler.
	/// </summary>
	List<Collider> ragDollColliders = new List<Collider>();

	public Animator CharacterAnimator
	{
		get
		{
			// Looks up the Animator on first use and caches it. If none is attached, the lookup
			// repeats on every access and null is returned.
			if (characterAnimator == null &&  gameObject != null)
			{
				characterAnimator = GetComponent<Animator>();
			}
			return characterAnimator;
		}
	}

	public bool isInvulnerable;

	[HideInInspector] public float health = 50;
	protected float maxHealth;
	protected float lastHit;

	public CharacterType Type { get; protected set; }

	/// <summary>
	/// Set by SetHitForce and applied to every ragdoll body in Die. A zero value makes Die use a
	/// default backward push.
	/// </summary>
	private Vector3 ragdollForce;

	protected bool isKnockedDown;

	protected virtual void Awake()
	{
		// Awake runs before Start and before any Damage call, so maxHealth captures the configured
		// starting health (50 unless the inspector changes it).
		maxHealth = health;
	}

	protected virtual void Start()
	{
		// The list is created here, so EnemyCount and the other enemy methods must not run before
		// Start.
		enemies = new List<NPC>();

		SetRagdolls();
	}

	protected void SetRagdolls()
	{
		// Bodies become kinematic with collisions off, so the ragdoll parts follow the animation
		// instead of simulating. Die reverses each of these settings.
		if (characterHips != null)
		{
			ragDollColliders = GetAllChildsColliders(characterHips.transform);
			
			foreach (Collider col in ragDollColliders)
			{
				Rigidbody rigidbody = col.rigidbody;
				CharacterJoint cJoint = col.GetComponent<CharacterJoint>();
				
				if (rigidbody != null)
				{
					rigidbody.isKinematic = true;
					rigidbody.detectCollisions = false;
				}
				
				if (cJoint != null)
				{
					cJoint.enableCollision = false;
				}
			}
		}
	}

	protected virtual void OnDestroy()
	{
		NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this);
	}

	public List<NPC> enemies;

	public int groundBloodDraw;
	public ParticleSystem bloodHitParticle;
	public bool canOnlyGetHitBySpecialAttacks;

	void OnPlayAudio(string audioName)
	{
		AudioController.Play(audioName, transform);
	}

	protected virtual void OnPlayFootstepsAudio(string audioName)
	{
		
		// Only the player picks its clip from the terrain surface underneath and ignores
		// audioName; a None surface plays nothing. Every other character plays audioName as given.
		if(Singleton<CharactersController>.Instance.player != null && gameObject == Singleton<CharactersController>.Instance.player.gameObject)
		{
			
			CotDTerrainSurface.TerrainTile.Type surfaceType = CotDTerrainSurface.GetTileTypeAtPosition(transform.position);
			
			switch(surfaceType)
			{
			case CotDTerrainSurface.TerrainTile.Type.None:
				Debug.Log ("playing nothing");
				break;	
			case CotDTerrainSurface.TerrainTile.Type.Dirt:
				Debug.Log ("playing dirt");
				AudioController.Play("PlayerFootstepsDirt", transform);
				break;
			case CotDTerrainSurface.TerrainTile.Type.Grass:
				Debug.Log ("playing grass");
				AudioController.Play("PlayerFootstepsGrass", transform);
				break;
			case CotDTerrainSurface.TerrainTile.Type.Stone:
				Debug.Log ("playing stone");
				AudioController.Play("PlayerFootstepsStone", transform);
				break;
			}
			
		}
		else
		{
			AudioController.Play(audioName, transform);
		}
		
	}

	//Was originally a property but it was confusing since it was obvious that it wasn't expected to alter the count
	public int EnemyCount()
	{
		return enemies.Count;
	}

	public bool CanBeAttackedByNPC(NPC npc)
	{
		// Players and the Wyerd allow up to 7 attackers, all others 3. Index is the registered
		// count capped at that limit, so with fewer enemies than the cap, no more than index can
		// be closer and the call returns true.
		int maxAttackers = (Type == CharacterType.Player || Type == CharacterType.Wyerd) ? 7 : 3;
		int index = Mathf.Min(enemies.Count, maxAttackers);
		// The one-unit margin means an NPC that is already registered counts itself as closer.
		// Example: for a player with 10 registered enemies, index is 7, and the requester is
		// refused once an eighth enemy within its distance plus one is found.
		float requestingOtherDist = (Vector3.Distance (transform.position, npc.transform.position) + 1);
		
		// Remove any empty references
		enemies.RemoveAll(e => e == null);


		int countNpcsCloser = 0;

		foreach(NPC other in enemies)
		{
			float otherDist = Vector3.Distance (transform.position, other.transform.position);
			if(requestingOtherDist > otherDist)
			{
				countNpcsCloser++;
				// Someone is closer, no attacking for this one
				if(countNpcsCloser > index) 
					return false;
			}
		}

		return true;
	}

	public int GetEnemyLineIndex(NPC npc)
	{
		// Returns -1 for an NPC that is not registered; otherwise the position reflects
		// registration order.
		return enemies.IndexOf(npc);
	}

	public int GetWaitingRow(NPC npc)
	{
		// Four NPCs share a row, capped at row 4. Index 9 gives row 2 and index 25 gives row 4. An
		// unregistered NPC yields -1 / 4, which is 0 in integer division.
		int lineIndex = enemies.IndexOf(npc) / 4;
		return Mathf.Min(lineIndex, 4);
	}

	public void RegisterEnemy(NPC npc)
	{
		// Duplicates are ignored, so each NPC holds at most one place in line.
		if(!enemies.Contains(npc))
		{
			enemies.Add(npc);
		}
	}

	public void UnRegisterEnemy(NPC npc)
	{
		enemies.Remove(npc);
	}

	public virtual void Damage(float damage, int attackType, MonoBehaviour inflictor)
	{
		// Attack types up to 4 count as ordinary attacks. Characters flagged this way ignore those
		// attacks entirely, including hit effects.
		if(canOnlyGetHitBySpecialAttacks && attackType <= 4) //not a special attack
		{
			return;
		}

		if(inflictor == null)
		{
			return;
		}

		// Only Character inflictors have any effect, because other MonoBehaviours fail this cast.
		// A character that is already dead ignores further hits.
		Character characterInflictor = inflictor as Character;

		if(characterInflictor != null && !IsDead())
		{
			lastHit = Time.time;

			CharacterHitEffect hitEffect = GetComponent<CharacterHitEffect>();

			// Hits from the player flash the model. Archer and Swordsman hits spawn blood instead,
			// and other inflictor types cause neither.
			if(characterInflictor.Type == CharacterType.Player)
			{
				if(hitEffect != null)
				{
					hitEffect.PlayHit();
				}
			}
			else if(characterInflictor.Type == CharacterType.Archer || characterInflictor.Type == CharacterType.Swordsman)
			{
				if(bloodHitParticle != null)
				{
					// The blood starts 1.5 units up and 0.4 along the direction away from the
					// inflictor. SpawnBloodHit adds one more unit along that direction, so the
					// effect appears 1.4 units out.
					Vector3 bloodDir = (transform.position - inflictor.transform.position).normalized;
					SpawnBloodHit(transform.position + Vector3.up * 1.5f + bloodDir * 0.4f, bloodDir);
				}
			}

			// Invulnerable characters still get the hit effect and knockback but lose no health.
			if (!isInvulnerable)
			{
				health -= damage;
			}

			NPCKnockback knockback = GetComponent<NPCKnockback>();

			// Example: with health 50, a 20-damage hit leaves 30 and knocks the character back. A
			// later 30-damage hit leaves 0, so the death branch runs. Archer hits never knock
			// back, and a living target without NPCKnockback takes the hit with no reaction.
			if(knockback != null && !IsDead() && characterInflictor.Type != CharacterType.Archer)
			{
				knockback.Knockback();
			}
			else if(IsDead())
			{
				TrackDeathAchievements(characterInflictor);
				OnDead();
			}


		}
	}

	protected virtual void TrackDeathAchievements(Character characterInflictor)
	{
		// Only player kills of Archers or Swordsmen count toward kill achievements, plus a fists
		// count when no sword is selected. A player's death is counted no matter who dealt it.
		if(Type == CharacterType.Archer || Type == CharacterType.Swordsman)
		{
			if(characterInflictor.Type == CharacterType.Player)
			{
				AchievementsController.IncrementKilledInOneMinute(0);
				AchievementsController.AddNumberOfEnemiesKilled(1, 0);
				if (!PlayerValues.IsSwordSelected)
				{
					AchievementsController.AddNumberOfEnemiesKilledWithFists(1, 0);
				}
			}

		
		}
		else if(Type == CharacterType.Player)
		{
			AchievementsController.AddNumberOfDeaths(1, 0);
		}

	}

	protected virtual void OnFireDamage()
	{

	}

	public void SpawnBloodHit(Vector3 position, Vector3 bloodDir)
	{
		// bloodDir is added again here, so the effect sits one unit further along it than the
		// position passed in. The instance is destroyed after the particle system's duration.
		ParticleSystem bloodHit = Instantiate(bloodHitParticle, position + bloodDir, Quaternion.LookRotation(bloodDir)) as ParticleSystem;

		Destroy(bloodHit.gameObject, bloodHit.duration);
	}

	private bool isVibrating = false;
	private void Vibrate(float power, float time)
	{
		if (!isVibrating)
		{
			StartCoroutine(GamepadVibrate(power, time));
		}
	}

	/// <summary>
	/// Keeps isVibrating true for vibrateTime seconds of frame time, so Vibrate ignores any new
	/// request until the loop ends.
	/// </summary>
	private IEnumerator GamepadVibrate(float vibratePower, float vibrateTime)
	{
		isVibrating = true;
		float currentTime = 0.0f;
		
		while (currentTime < vibrateTime)
		{
			var norm = currentTime / vibrateTime;
			var vibPower = vibratePower * (1.0f - norm);
			currentTime += Time.deltaTime;
			yield return null;
		}
		isVibrating = false;
	}

	protected virtual void OnDead()
	{
		// MouseTarget is unparented so it survives the Destroy call in Die.
		Transform mouseTarget = transform.FindChild("MouseTarget");

		if (mouseTarget != null)
		{
			mouseTarget.parent = null;
		}

		// One scene object named GroundBloodDrawer is shared by all deaths. The first death loads
		// it from Resources and names it, so later deaths find it.
		GameObject particle = GameObject.Find("GroundBloodDrawer");
		if(particle == null)
		{
			GameObject particlePrefab = Resources.Load ("Particles/GroundBloodDrawer") as GameObject;
			particle = Instantiate(particlePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			particle.name = "GroundBloodDrawer";
		}

		GroundBloodDrawer bloodDrawer = particle.GetComponent<GroundBloodDrawer>();
		// The value returned by DrawTexture is kept in groundBloodDraw, and Die passes it to
		// DeadTracker.
		groundBloodDraw = bloodDrawer.DrawTexture(transform.position - transform.forward, transform.forward, transform.right);

		MissionObjectDataSaver dataSaver = GetComponent<MissionObjectDataSaver>();

		if(dataSaver != null)
		{
			dataSaver.CompleteObjective();
		}


		// Die must run last because it destroys this GameObject.
		Die();
	}
	
	public bool IsDead() {
		// Zero counts as dead, so a hit that brings health to exactly 0 kills.
		return health <= 0;
	}

	public void LookAt(Vector3 direction)
	{
		// The coroutine is started by name so this StopCoroutine can cancel a turn that is still
		// running before the new one begins.
		StopCoroutine("LookAtRoutine");
		StartCoroutine("LookAtRoutine", direction);
	}

	/// <summary>
	/// Turns from the current rotation toward direction over 0.5 seconds, keeping only the yaw each
	/// frame. Nothing happens if the character is already knocked down, and the turn stops early if
	/// it is knocked down partway through.
	/// </summary>
	protected IEnumerator LookAtRoutine(Vector3 direction)
	{
		if(!isKnockedDown)
		{
			float duration = 0.5f;
			float time = 0;
			Quaternion startRotation = transform.rotation;
			Quaternion endRotation = Quaternion.LookRotation (direction);
			
			while(time < duration && !isKnockedDown)
			{
				time += Time.deltaTime;
				float progress = time / duration;
				Quaternion rot = Quaternion.Lerp (startRotation, endRotation, progress);
				transform.rotation = rot;
				
				//This is a trick to be sure that the npc doesn't fall down
				transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
				
				yield return null;
			}
		}
	}

	public void SetHitForce(float x, float y, float z)
	{
		SetHitForce(new Vector3(x,y,z));
	}

	public void SetHitForce(Vector3 force)
	{
		ragdollForce = force;
	}

	private void OnStandUpDone()
	{
		RagdollHelper ragHelper = GetComponent<RagdollHelper>();
		
		if(ragHelper != null)
		{
			ragHelper.state = RagdollHelper.RagdollState.animated;
		}
		
		CharacterAnimator.SetBool("standup_blended", false);
	}

	public void SetConversationAnimation(int animationIndex)
	{
		// Values of -1 and above go to the animator; lower values are ignored.
		if(animationIndex < -1)
			return;

		CharacterAnimator.SetInteger(AnimatorHashes.conversationAnimationHash, animationIndex);
	}

	public virtual void Knockdown ()
	{

	}

	public virtual void Die()
	{
		// The main collider is switched off before the checks below. A character missing its
		// animator, mesh renderer or model therefore stops colliding but is not destroyed.
		collider.enabled = false;

		if(CharacterAnimator == null || characterMeshRenderer == null || characterModel == null)
			return;

		CharacterAnimator.enabled = false;
        
		CharacterHitEffect hitEffect = GetComponent<CharacterHitEffect>();
        
		if(hitEffect != null)
		{
			// The effect is added to characterModel because that object outlives this one. Start
			// is called by hand so the renderers are collected before PlayHit runs.
			CharacterHitEffect endHitEffect = characterModel.AddComponent<CharacterHitEffect>();
			endHitEffect.glowCurve = hitEffect.glowCurve;
			endHitEffect.Start();
			endHitEffect.PlayHit();
		}
		else
		{
			Debug.LogWarning("No CharacterHitEffect has been found!");
		}

		// Each ragdoll part becomes a dynamic, colliding body on the Ragdoll layer with its
		// velocity reset. It is then pushed by ragdollForce times 2.15, or by 215 units against
		// the facing direction when no force was set.
		foreach(Collider col in ragDollColliders)
		{
			Rigidbody rigidbody = col.rigidbody;

			CharacterJoint cJoint = col.GetComponent<CharacterJoint>();

			if(cJoint != null)
			{
				cJoint.enableCollision = true;
			}
			
			col.enabled = true;
			col.gameObject.layer = LayerMask.NameToLayer("Ragdoll");
			
			rigidbody.isKinematic = false;
			rigidbody.detectCollisions = true;
			rigidbody.useGravity = true;
			rigidbody.velocity = Vector3.zero;
			
			if(ragdollForce != Vector3.zero)
			{
				rigidbody.AddForce(ragdollForce * 2.15f);
			}
			else
			{
				rigidbody.AddForce(transform.forward * -100 * 2.15f);
			}
					
		}


		List<Transform> drops = new List<Transform>();
		DropWeapons(characterHips.transform, drops);

		// The ragdoll colliders go to a 5-second timer on the hips object, which stays in the
		// scene.
		RagDollDisabler ragDollDisabler = characterHips.AddComponent<RagDollDisabler>();
		ragDollDisabler.StartDisablerTimer(5f, ragDollColliders);

		// The mesh renderer and model leave this hierarchy before Destroy, so the body remains in
		// the scene as a ragdoll.
		characterMeshRenderer.transform.parent = characterModel.transform;
		
		Singleton<DeadTracker>.Instance.AddDead(characterHips.transform, groundBloodDraw, drops);
		
		// To ensure we have everything we need before destroying stuff
		characterModel.transform.parent = null;
		
		Destroy(gameObject);
	}

	/// <summary>
	/// Walks the whole hierarchy depth-first. Swords are taken only if they have both a rigidbody
	/// and a collider, while bows are taken as found. Each dropped item is detached, gets a small
	/// explosion push from the character's position, and has its material _Power reset to 0.
	/// </summary>
	private void DropWeapons(Transform currentTrans, List<Transform> drops)
	{
		foreach(Transform trans in currentTrans)
		{
			if(trans.name == "Swordsman_Sword" || trans.name == "Sword")
			{
				if(trans.rigidbody != null && trans.collider != null)
				{
					drops.Add(trans);

					trans.parent = null;
					trans.collider.enabled = true;
					trans.rigidbody.useGravity = true;
					trans.rigidbody.isKinematic = false;
					trans.rigidbody.AddExplosionForce(4.3f, transform.position, 1f, 0.1f);
					
					Renderer renderer = trans.GetComponent<Renderer>();
					renderer.material.SetFloat("_Power", 0);
				}
			}
			else if(trans.name == "Bow")
			{
				drops.Add(trans);
				trans.parent = null;
				trans.collider.enabled = true;
				trans.rigidbody.useGravity = true;
				trans.rigidbody.isKinematic = false;
				trans.rigidbody.AddExplosionForce(4.3f, transform.position, 1f, 0.1f);
				
				Renderer renderer = trans.GetComponentInChildren<Renderer>();
				renderer.material.SetFloat("_Power", 0);
			}

			DropWeapons(trans, drops);
		}
	}

	/// <summary>
	/// Collects colliders depth-first, listing a transform's own collider before those of its
	/// children.
	/// </summary>
	private List<Collider> GetAllChildsColliders(Transform parantTrans)
	{
		List<Collider> colliders = new List<Collider>();
		
		if(parantTrans.collider != null)
		{
			colliders.Add(parantTrans.collider);
		}
		
		for(int i = 0; i < parantTrans.childCount; i++)
		{
			Transform currentChild = parantTrans.GetChild(i);
			colliders.AddRange(GetAllChildsColliders(currentChild));
			
			
		}
		
		return colliders;
	}




	public Transform desiredLookatTarget;
}
