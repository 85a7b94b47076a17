/*
 * Spawns the player's combat visual effects: sword weapon trails, quick-attack slash particles,
 * heavy-attack swing and impact particles, hit sparks, blood and footstep dust. Weapon trails are
 * instantiated from a prefab, parented to the sword of the model in use, and kept in a list.
 * isPlayingTrail pairs each play with a stop, so only one trail starts per swing, and faded or
 * inactive trails are pruned on the next play. The heavy swing clears didHitEnemy, and the
 * collision handler spawns an impact only once that flag is true again. Start registers for weapon
 * changes, which destroy all trails, and OnDestroy unregisters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Character/Player/PlayerParticleScript")]
public class PlayerParticleScript : MonoBehaviour
{
	public GameObject xWeaponTrailPrefab;
	public PierTransformReferences transformReferences;

	/// <summary>
	/// Set by a trail play while armed and cleared only by OnAttackTrailStop; while set, further
	/// play calls spawn no new trail.
	/// </summary>
	bool isPlayingTrail = false;
	public List<ParticleSystem> specialAttackTrailParticles = new List<ParticleSystem>();
	public List<ParticleSystem> specialAttackImpactParticles = new List<ParticleSystem>();
	public bool didHitEnemy = false;
	/// <summary>
	/// Live trail instances owned by this component: all are destroyed on a weapon change, and any
	/// that have faded or gone inactive are pruned at the next play.
	/// </summary>
	List<Xft.XWeaponTrail> weaponTrails = new List<Xft.XWeaponTrail>();
	public ParticleSystem swordQuickAttackTrail;
	public ParticleSystem unarmedQuickAttackTrail;
	public ParticleSystem enemyHitParticle;
	public ParticleSystem bloodHitParticle;
	Animator anim;
	public ParticleSystem stepDust;


	void Start()
	{
		anim = GetComponent<Animator>();
		NotificationCenter.AddObserver(this, "PlayerSwordSelectedChanged", OnWeaponSet);
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "PlayerSwordSelectedChanged", OnWeaponSet);
	}

	private void OnWeaponSet(Notification notification)
	{
		DeactivateTrails();
	}

	/// <summary>
	/// Takes the form "attack;maxFrame", so "2;20" plays attack 2 with a 20-frame trail; any parts
	/// after the second are ignored.
	/// </summary>
	void OnAttackTrailPlay(string parameters)
	{
		string[] parameterArray = parameters.Split(';');
		// Fewer than two parts logs and plays nothing.
		if(parameterArray.Length < 2)
		{
			Debug.LogError("You need to add more parameters or make sure you use ; to split the parameters.");
			return;
		}
		int attack;
		int maxFrame = trailMaxFrame;
		if (!int.TryParse(parameterArray[0], out attack))
		{
			Debug.LogError("Could not parse the string to a attack integer.");
			return;
		}
		if(!int.TryParse(parameterArray[1], out maxFrame))
		{
			Debug.LogError("Could not parse the string to a max frame integer.");
			return;
		}

		OnAttackTrailPlay(attack, maxFrame);
	}

	public void DeactivateTrails()
	{
		foreach (var wt in weaponTrails)
		{
			// Destroys the instantiated trail object, which is parented to the sword.
			Destroy(wt.gameObject);
		}
		weaponTrails.Clear();
	}

	void OnAttackTrailPlay(int attack)
	{
		OnAttackTrailPlay(attack, trailMaxFrame);
	}

	/// <summary>
	/// Zero until the first trail is created, then the prefab's own MaxFrame. The one-argument
	/// overload passes it on, so its first call gets the 15-frame fallback below and later calls
	/// get the prefab value.
	/// </summary>
	int trailMaxFrame = 0;
	void OnAttackTrailPlay(int attack, int maxFrame)
	{
      	anim.SetInteger(AnimatorHashes.heavyAttackHash, 0);
		// Iterates a copy because trails are removed from weaponTrails inside the loop, which
		// would break enumeration of the list itself.
		List<Xft.XWeaponTrail> copy = new List<Xft.XWeaponTrail>(weaponTrails);
		foreach (var wt in copy) {
			if(wt.IsFaded || !wt.gameObject.activeSelf)
			{
				Destroy(wt.gameObject);
				weaponTrails.Remove(wt);
			}
		}

		bool armedNow = anim.GetBool(AnimatorHashes.armedHash);
		if (armedNow && !isPlayingTrail)
		{
			isPlayingTrail = true;
			if (xWeaponTrailPrefab != null)
			{
				GameObject trailObject = Instantiate(xWeaponTrailPrefab) as GameObject;
				// The trail follows the sword of whichever model is in use, with its local offset,
				// rotation and scale reset below.
				if(PlayerValues.IsArmorEquipped)
				{
					trailObject.transform.parent = transformReferences.pier_armor.sword;
				}
				else
				{
					trailObject.transform.parent = transformReferences.pier_normal.sword;
				}

				trailObject.transform.localPosition = Vector3.zero;
				trailObject.transform.localRotation = Quaternion.identity;
				trailObject.transform.localScale = Vector3.one;
				Xft.XWeaponTrail trail = trailObject.GetComponent<Xft.XWeaponTrail>();
				if(trailMaxFrame == 0)
				{
					trailMaxFrame = trail.MaxFrame;
				}
				trail.MaxFrame = maxFrame != 0 ? maxFrame : 15;
				trail.Activate();
				weaponTrails.Add(trail);
			}
		}
	}

	void OnAttackTrailStop(int attack)
	{
		// Stops also when the armed flag dropped before this event, so a new trail can play later.
		if (isPlayingTrail)
		{
			isPlayingTrail = false;
			foreach(var wt in weaponTrails) {
				wt.StopSmoothly (0.1f);
			}
		}
	}

	void OnPlayParticle(int attack)
	{
		bool armedNow = anim.GetBool(AnimatorHashes.armedHash);

		ParticleSystem particle = armedNow ? swordQuickAttackTrail : unarmedQuickAttackTrail;

		ParticleSystem particleEffect = Instantiate(particle, transform.position, transform.rotation) as ParticleSystem;
		// Offsets from the player's origin: armed attacks sit 1.5 forward and 1.2 up; unarmed
		// attack 4 sits 1.75 forward and other unarmed attacks 1.25 forward, both 1.0 up.
		if(armedNow)
		{
			particleEffect.gameObject.transform.position += transform.forward * 1.5f + Vector3.up * 1.2f;
		}
		else if (attack == 4)
		{
			particleEffect.gameObject.transform.position += transform.forward * 1.75f + Vector3.up * 1.0f;
		}
		else
		{
			particleEffect.gameObject.transform.position += transform.forward * 1.25f + Vector3.up * 1.0f;
		}

		Vector3 euler = particleEffect.gameObject.transform.rotation.eulerAngles;

		// Rolls the effect by 15 degrees either way per attack; numbers outside 1 to 4 keep the
		// player's roll. Armed attacks 2 and 4 also shift 0.3 to the effect's right, using its
		// rotation from before the roll is applied.
		if(armedNow)
		{
			switch(attack)
			{
			case 1:
				euler.z = 15.0f;
				break;
			case 2:
			case 4:
				euler.z = -15.0f;
				Vector3 moveRight = particleEffect.gameObject.transform.TransformDirection( new Vector3(0.3f, 0.0f, 0.0f));
				particleEffect.gameObject.transform.position += moveRight;
				break;
			case 3:
				euler.z = -15.0f;
				break;
			}
		}
		else
		{
			switch(attack)
			{
			case 1:
			case 3:
			case 4:
				euler.z = 15.0f;
				break;
			case 2:
				euler.z = -15.0f;
				break;
			}
		}

		particleEffect.gameObject.transform.rotation = Quaternion.Euler(euler);
				
      	particleEffect.Play();
		
		Destroy(particleEffect.gameObject, particleEffect.duration);
  	}

	void OnHeavyAttackSwing(string name)
	{
		anim.SetInteger(AnimatorHashes.heavyAttackHash, 0);
		didHitEnemy = false;
		ParticleSystem particle = specialAttackTrailParticles.FirstOrDefault(p => p != null && p.name == name);
		if(particle == null)
		{
			Debug.LogWarning(string.Format("PlayerParticleScript::OnHeavyAttackSwing: No particlesystem with the name {0} exists in the list!", name));
			return;
		}
		
		ParticleSystem particleEffect = Instantiate(particle, transform.position, transform.rotation) as ParticleSystem;
		// Parenting briefly makes the prefab's stored position and rotation act as an offset from
		// the player; unparenting then leaves the effect in place in the world instead of
		// following the player.
		particleEffect.transform.parent = transform;
		particleEffect.transform.localPosition = particle.transform.position;
		particleEffect.transform.localRotation = particle.transform.rotation;
		particleEffect.transform.parent = null;
		particleEffect.Play();
		
		Destroy(particleEffect.gameObject, 5.0f);
	}

	void OnHeavyAttackCollision(string name)
	{
		// Only the first collision after didHitEnemy becomes true spawns an impact; clearing the
		// flag stops repeats until it is set again.
		if(!didHitEnemy)
		{
			return;
		}

		didHitEnemy = false;
		ParticleSystem particle = specialAttackImpactParticles.FirstOrDefault(p => p != null && p.name == name);
		if(particle == null)
		{
			Debug.LogWarning(string.Format("PlayerParticleScript::OnHeavyAttackCollision: No particlesystem with the name {0} exists in the list!", name));
			return;
		}

		ParticleSystem particleEffect = Instantiate(particle, transform.position, transform.rotation) as ParticleSystem;
		particleEffect.transform.parent = transform;
		particleEffect.transform.localPosition = particle.transform.position;
		particleEffect.transform.localRotation = particle.transform.rotation;
		particleEffect.transform.parent = null;
		particleEffect.Play();

		Destroy(particleEffect.gameObject, particleEffect.duration);
	}

	public void SpawnSwordHit(Vector3 position)
	{
		ParticleSystem particleEffect = Instantiate(enemyHitParticle, position, Quaternion.identity) as ParticleSystem;

		particleEffect.Play();
		
		// Adds startDelay so a delayed system is not removed before it has played through its
		// duration.
		Destroy(particleEffect.gameObject, particleEffect.duration + particleEffect.startDelay);
	}
	
	public void SpawnBloodHit(Vector3 position, Vector3 bloodDir, int Attack)
	{		
		// Placed one bloodDir step from the hit point and facing along bloodDir.
		ParticleSystem particleEffect = Instantiate(bloodHitParticle, position + bloodDir , Quaternion.LookRotation(bloodDir)) as ParticleSystem;
		
		Destroy(particleEffect.gameObject, particleEffect.duration);
	}

	public void OnFootstep(int foot)
	{
		if(stepDust != null)
		{
			ParticleSystem particleEffect = Instantiate(stepDust, transform.position, transform.rotation) as ParticleSystem;
			if(particleEffect != null)
			{
				// Lifted 0.1 above the player's origin.
				particleEffect.transform.position += Vector3.up * 0.1f;
				Destroy(particleEffect.gameObject, particleEffect.duration);
			}
		}
	}

	void OnDialogStart(Notification notification)
	{
		// -1 only fills the attack parameter; stopping ignores it.
		OnAttackTrailStop(-1);
	}
}
