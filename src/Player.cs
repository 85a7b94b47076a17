/*
 * Drives the player character on top of Character. Awake picks the active rig (armored or plain)
 * from PlayerValues and a coroutine re-checks that choice every two seconds. Attack and upgrade
 * numbers come from the SOPlayerData asset. Coroutines regenerate health and stamina, blend
 * animator layers for sneaking and play wounded-hit reactions. Damage, death and capture are
 * announced through NotificationCenter. Update handles the camera-occlusion highlight and editor
 * or debug-build hotkeys. GetFollowerPosition lays out followers in a grid behind the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Character/Player/Player")]
public class Player : Character 
{
	public enum AttackType
	{
		None = 0,
		QuickAttack		= 1,
		HeavyAttack		= 2
	}
	
	/// <summary>
	/// These values are written to the animator integer "woundedHitDirection"; None (-1) doubles as
	/// the reset value, and Back takes 2 implicitly.
	/// </summary>
	private enum WoundedHitDirectionStates
	{
		None = -1,
		Front = 1,
		Back
	}
	
	public const string NotificationOnPlayerGotHit = "NotificationOnPlayerGotHit";
	public const string NotificationOnPlayerHeavyAttack = "NotificationOnPlayerHeavyAttack";
	
	public SOPlayerData data;
	public Color pierHighlightColor = Color.green;
	
	/// <summary>
	/// Baseline footstep category volume captured in Awake; Sneak always scales from this value, so
	/// toggling sneak repeatedly never compounds the reduction.
	/// </summary>
	private float footstepsAudioVolume;
	
	public float maxStamina = 100f;
	
	/// <summary>
	/// Kept within 0..maxStamina by AutoStaminaRegenRoutine's clamp.
	/// </summary>
	public float curStamina;
	
	public AttackType CurrentAttack = AttackType.None;

	/// <summary>
	/// List order decides each follower's grid slot. It stays null until Start, so Follow, UnFollow
	/// and GetFollowerPosition rely on Start having run.
	/// </summary>
	protected List<NPC> followers;
		
	/// <summary>
	/// Animator layer indices blended by TransitionOfAnimatorLayers when sneaking starts or stops.
	/// </summary>
	private int sneakLayer = 1;
	private int baseLayer = 0;
	
	PierTransformReferences transformReferences;
	
	/// <summary>
	/// Starts false, so when armor is already equipped the first poll in CheckArmorChangedRoutine
	/// calls ArmorEquipUpdate again even though Awake already did.
	/// </summary>
	bool previousArmorEquipped = false;
	
	HighlightingSystem.Highlighter highlighter;
	
	/// <summary>
	/// OnCollisionEnter sets this from the last collision. An object tagged "Terrain" sets it true,
	/// and a TerrainCollider sets it false; the TerrainCollider check runs second, so it wins when
	/// both apply.
	/// </summary>
	bool isPlayerOnBridge = false;
	
	WoundedHitDirectionStates woundedHitDirectionState = WoundedHitDirectionStates.None;
	
	/// <summary>
	/// IsAttacking reports true until Time.time passes this value; both OnPerformAttack and
	/// OnAttackTrailStop push it 0.5 s ahead.
	/// </summary>
	float allowNextSwitchTime = 0.0f;
	
	bool invisibleCheatOn = false;
	
	/// <summary>
	/// attackNumber is 1-based, so 1 reads element 0. Only the quick-attack lists of the currently
	/// selected weapon are used.
	/// </summary>
	public Vector3 GetWeaponForce(int attackNumber) 
	{
		if (PlayerValues.IsSwordSelected) 
		{
			return data.quickSwordAttacks[attackNumber - 1].impactForceDirection;
		}
		else 
		{
			return data.quickFistAttacks[attackNumber - 1].impactForceDirection;
		}

	}

	/// <summary>
	/// Special attack for the currently selected weapon. A selection of -1 means none chosen: the
	/// sword falls back to its first entry, while fists return null. A null list or an index at or
	/// past Count also gives null, e.g. with 3 sword specials a selection of 3 returns null.
	/// </summary>
	public SOPlayerData.SpecialAttackData SelectedPrimarySpecialAttack
	{
		get
		{	
			if (PlayerValues.IsSwordSelected)
			{
				if (data.specialSwordAttacks == null || data.specialSwordAttacks.Count <= PlayerValues.SelectedSpecialSwordAttack)
				{
					return null;
				}
				
				if (PlayerValues.SelectedSpecialSwordAttack == -1)
				{
					return data.specialSwordAttacks[0];
				}
				else
				{
					return data.specialSwordAttacks[PlayerValues.SelectedSpecialSwordAttack];
				}
			}
			else
			{
				if (data.specialFistAttacks == null || data.specialFistAttacks.Count <= PlayerValues.SelectedSpecialFistAttack)
				{
					return null;
				}
				
				if (PlayerValues.SelectedSpecialFistAttack == -1)
				{
					return null;
				}
				else
				{
					return data.specialFistAttacks[PlayerValues.SelectedSpecialFistAttack];
				}
			}
		}
	}
	
	/// <summary>
	/// Special attack for the weapon that is not selected. With fists in hand, a sword selection of
	/// -1 falls back to the first sword special only once the sword is found. With the sword in
	/// hand, a fist selection of -1 always falls back to the first fist special.
	/// </summary>
	public SOPlayerData.SpecialAttackData SelectedSecondarySpecialAttack
	{
		get
		{
			if (!PlayerValues.IsSwordSelected)
			{
				if (data.specialSwordAttacks == null || data.specialSwordAttacks.Count <= PlayerValues.SelectedSpecialSwordAttack)
				{
					return null;
				}
				
				if (PlayerValues.IsSwordFound && PlayerValues.SelectedSpecialSwordAttack == -1)
				{
					return data.specialSwordAttacks[0];
				}
				
				if (PlayerValues.SelectedSpecialSwordAttack == -1)
				{
					return null;
				}
				else
				{
					return data.specialSwordAttacks[PlayerValues.SelectedSpecialSwordAttack];
				}
			}
			else
			{
				if (data.specialFistAttacks == null || data.specialFistAttacks.Count <= PlayerValues.SelectedSpecialFistAttack)
				{
					return null;
				}

				if (PlayerValues.SelectedSpecialFistAttack == -1)
				{
					return data.specialFistAttacks[0];
				}
				else
				{
					return data.specialFistAttacks[PlayerValues.SelectedSpecialFistAttack];
				}
			}
		}
	}
	
	/// <summary>
	/// Always returns the first fist special, whatever is selected. The range test still uses the
	/// selected index, so a selection past the list's end gives null.
	/// </summary>
	public SOPlayerData.SpecialAttackData GetDefaultFistData()
	{
		if (data.specialFistAttacks == null || data.specialFistAttacks.Count <= PlayerValues.SelectedSpecialFistAttack)
		{
			return null;
		}
		return data.specialFistAttacks[0];
	}
	
	/// <summary>
	/// Order matters: the rig fields must be set before base.Awake runs, and the maximums must be
	/// computed before health and stamina are filled to them.
	/// </summary>
	protected override void Awake() 
	{ 
		// Expects PierTransformReferences on the same GameObject, because ArmorEquipUpdate
		// dereferences it right away.
		transformReferences = GetComponent<PierTransformReferences>();
		ArmorEquipUpdate();
		
		Type = CharacterType.Player;
		
		footstepsAudioVolume = AudioController.GetCategoryVolume("PlayerFootsteps");
		
		base.Awake();
		
		UpdateMaxHpStamina();
		
		health = maxHealth;
		curStamina = maxStamina;
	}
	
	
	/// <summary>
	/// Repoints Character's model, hips and mesh renderer fields at whichever rig matches
	/// PlayerValues.IsArmorEquipped, then rebuilds the ragdolls for that rig.
	/// </summary>
	void ArmorEquipUpdate()
	{		
		if (PlayerValues.IsArmorEquipped)
		{
			characterModel = transformReferences.pier_armor.root.gameObject;
			characterHips  = transformReferences.pier_armor.hips.gameObject;
			characterMeshRenderer = transformReferences.pier_armor.mesh;
		}
		else
		{
			characterModel = transformReferences.pier_normal.root.gameObject;
			characterHips  = transformReferences.pier_normal.hips.gameObject;
			characterMeshRenderer = transformReferences.pier_normal.mesh;
		}
		
		SetRagdolls();
	}
	
	void OnEnable()
	{
		StartCoroutine(CheckArmorChangedRoutine());
	}
	
	/// <summary>
	/// Polls rather than reacting at once, so an armor change can take up to two seconds to show on
	/// the model.
	/// </summary>
	IEnumerator CheckArmorChangedRoutine()
	{
		while (true)
		{
			if (previousArmorEquipped != PlayerValues.IsArmorEquipped)
			{
				ArmorEquipUpdate();
				previousArmorEquipped = PlayerValues.IsArmorEquipped;
			}
			
			yield return new WaitForSeconds(2.0f);
		}
	}

	protected override void Start() 
	{
		base.Start();
		// The highlighter is added here, so it exists before any Update call uses it.
		highlighter = this.gameObject.AddComponent<HighlightingSystem.Highlighter>();
		
		this.followers = new List<NPC>();
		// Registers this instance as the player with CharactersController.
		Singleton<CharactersController>.Instance.player = this;
		
		StartCoroutine(AutoRegenRoutine());
		StartCoroutine(AutoStaminaRegenRoutine());

		// Paired with RemoveObserver in OnDestroy. Buying an upgrade therefore recomputes the
		// maximums, but current health and stamina are not rescaled.
		NotificationCenter.AddObserver(this, "NotificationBoughtBonusUpgrade", OnBoughtBonusUpgrade); 			
	}
	
	protected override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "NotificationBoughtBonusUpgrade", OnBoughtBonusUpgrade);	
		base.OnDestroy();
	}
	
	void OnBoughtBonusUpgrade(Notification notification)
	{
		UpdateMaxHpStamina();
	}
	
	void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.tag == "Terrain")
		{
			isPlayerOnBridge = true;
		}
		if (col.collider is TerrainCollider)
		{
			isPlayerOnBridge = false;
		}
	}

	/// <summary>
	/// The foot bone of the active rig supplies the sample position, with the root transform as
	/// fallback for any other foot value. A bridge contact overrides the terrain lookup. Surface
	/// None plays nothing, and any unlisted surface type plays the clip name passed in the event.
	/// </summary>
	protected override void OnPlayFootstepsAudio(string parametersAsString)
	{
		// Expects "name|foot", for example "Step|LeftFoot". Empty entries are dropped, so input
		// with no foot part leaves one element and the foot is empty.
		string[] parameters = parametersAsString.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
		string name = parameters[0];
		string foot = (parameters.Length > 1) ? parameters[1] : string.Empty;
		
		Vector3 position = transform.position;
		if (PlayerValues.IsArmorEquipped)
		{
			if (foot == "LeftFoot")
			{
				position = transformReferences.pier_armor.leftFoot.transform.position;
			}
			else if (foot == "RightFoot")
			{
				position = transformReferences.pier_armor.rightFoot.transform.position;
			}
		}
		else
		{
			if (foot == "LeftFoot")
			{
				position = transformReferences.pier_normal.leftFoot.transform.position;
			}
			else if (foot == "RightFoot")
			{
				position = transformReferences.pier_normal.rightFoot.transform.position;
			}
		}
		
		if (isPlayerOnBridge)
		{
			AudioController.Play("PlayerFootstepsWood", transform);
		}
		else
		{
			CotDTerrainSurface.TerrainTile.Type type = CotDTerrainSurface.GetTileTypeAtPosition(position);
			switch (type)
			{
			case CotDTerrainSurface.TerrainTile.Type.None:
				break;
				
			case CotDTerrainSurface.TerrainTile.Type.Dirt:
				AudioController.Play("PlayerFootstepsDirt", transform);
				break;
				
			case CotDTerrainSurface.TerrainTile.Type.Grass:
				AudioController.Play("PlayerFootstepsGrass", transform);
				break;
				
			case CotDTerrainSurface.TerrainTile.Type.Stone:
				AudioController.Play("PlayerFootstepsStone", transform);
				break;
				
			default:
				AudioController.Play(name, transform);
				break;
			}
		}
	}
	
	/// <summary>
	/// Blends to the sneak layer over 0.5 s and swaps the found sword for fists, then undoes both
	/// on exit. Footsteps drop to 66% of the baseline, e.g. 0.9 becomes 0.594.
	/// </summary>
	public void Sneak(bool activate) 
	{
		if (activate)
		{
			// to sneaking layer
			StartCoroutine(TransitionOfAnimatorLayers(baseLayer, sneakLayer));
			CharacterAnimator.SetBool("sneak", true);
			if (PlayerValues.IsSwordFound && PlayerValues.IsSwordSelected)
			{
				PlayerValues.AttemptToSelectFists(true);
			}
		}
		else
		{
			// from sneaking layer
			StartCoroutine(TransitionOfAnimatorLayers(sneakLayer, baseLayer));
			CharacterAnimator.SetBool("sneak", false);
			if (PlayerValues.IsSwordFound && !PlayerValues.IsSwordSelected)
			{
				PlayerValues.AttemptToSelectSword(true);
			}
		}
		AudioController.SetCategoryVolume("PlayerFootsteps", activate ? footstepsAudioVolume * 0.66f : footstepsAudioVolume);
	}
	
	/// <summary>
	/// Progress can overshoot 1 on the last frame, e.g. with 0.2 s frames time reaches 0.6 and
	/// progress 1.2. The weights after the loop snap both layers to exactly 1 and 0.
	/// </summary>
	IEnumerator TransitionOfAnimatorLayers(int fromLayer, int toLayer)
	{
		float time = 0;
		float duration = 0.5f;
		float progress = 0;
		while (time < duration)
		{
			time += Time.deltaTime;
			progress = time / duration;
			CharacterAnimator.SetLayerWeight(toLayer, progress);
			CharacterAnimator.SetLayerWeight(fromLayer, 1.0f - progress);
			yield return 0;
		}
		CharacterAnimator.SetLayerWeight(toLayer, 1);
		CharacterAnimator.SetLayerWeight(fromLayer, 0);
	}
	
	/// <summary>
	/// Upgrades 0 and 1 are the health tiers and 2 and 3 the stamina tiers; the second tier wins
	/// when both are bought. With no bonus bought, the base maximums from data are used.
	/// </summary>
	void UpdateMaxHpStamina()
	{
		bool buyBonusHealth1Bought = PlayerValues.IsBonusBought(PlayerValues.BonusType.HpUpgrade);
		bool buyBonusHealth2Bought = PlayerValues.IsBonusBought(PlayerValues.BonusType.HP1);
		bool buyBonusStamina1Bought = PlayerValues.IsBonusBought(PlayerValues.BonusType.StaminaUpgrade);
		bool buyBonusStamina2Bought = PlayerValues.IsBonusBought(PlayerValues.BonusType.Stamina1);
		
		if (buyBonusHealth2Bought)
		{
			maxHealth = data.upgrades[1].newMaxValue;
		}
		else if (buyBonusHealth1Bought)
		{
			maxHealth = data.upgrades[0].newMaxValue;
		}
		else
		{
			maxHealth = data.maxHealth0;
		}
		
		if (buyBonusStamina2Bought)
		{
			maxStamina = data.upgrades[3].newMaxValue;
		}
		else if (buyBonusStamina1Bought)
		{
			maxStamina = data.upgrades[2].newMaxValue;
		}
		else
		{
			maxStamina = data.maxStamina0;
		}
	}
	
	/// <summary>
	/// The ray starts at the camera and passes through the player but is not length-limited, so
	/// colliders beyond the player also count. Any hit tagged "CameraHighlight" turns the outline
	/// on.
	/// </summary>
	void Update()
	{
		Ray ray = new Ray(Camera.main.transform.position, transform.position-Camera.main.transform.position);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		bool colliderFound = false;
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.tag == "CameraHighlight")
			{
				colliderFound = true;
			}
		}
		if (colliderFound) 
		{
			highlighter.ConstantOn(pierHighlightColor);
		}
		else
		{
			highlighter.ConstantOff();
		}

		// Time-scale, screenshot, invulnerability, currency, invisibility and unlock hotkeys exist
		// only in the editor or in debug builds.
		if (Application.isEditor || Debug.isDebugBuild)
		{
			if (Input.GetKeyDown(KeyCode.T))
			{
				Time.timeScale += 0.5f;
			}
			if (Input.GetKeyDown(KeyCode.Y))
			{
				Time.timeScale -= 0.5f;
			}
			if (Input.GetKeyDown(KeyCode.K))
			{
				Time.timeScale -= 0.1f;
			}
			if (Input.GetKeyDown(KeyCode.U))
			{
				Time.timeScale = 1.0f;
			}
			if (Input.GetKeyDown(KeyCode.I))
			{
				// Integer division picks a multiplier for a capture about 7680 pixels wide, e.g. a
				// 1920-wide screen gives 4.
				int superSize = Mathf.FloorToInt(7680 / Screen.width);
				Application.CaptureScreenshot("ScreenShot" + System.DateTime.Now.ToFileTime() + ".png", superSize);
			}
			if (Input.GetKeyDown(KeyCode.Delete))
			{
				isInvulnerable = !isInvulnerable;
			}
			if (Input.GetKeyDown(KeyCode.F9))
			{
				PlayerValues.GoldCurrency += 50;
				NotificationCenter.PostNotification("NotificationCurrencyUpdated", this);
			}
			if (Input.GetKeyDown(KeyCode.O))
			{
				invisibleCheatOn = !invisibleCheatOn;
			}
			
			if (Input.GetKeyDown(KeyCode.F10))
			{
				// Unlocks special slots 0 through 7 and the first-tier HP and stamina bonuses.
				PlayerValues.SetSpecialUnlocked(0, true);
				PlayerValues.SetSpecialUnlocked(1, true);
				PlayerValues.SetSpecialUnlocked(2, true);
				PlayerValues.SetSpecialUnlocked(3, true);
				PlayerValues.SetSpecialUnlocked(4, true);
				PlayerValues.SetSpecialUnlocked(5, true);
				PlayerValues.SetSpecialUnlocked(6, true);
				PlayerValues.SetSpecialUnlocked(7, true);
				PlayerValues.SetBonusUnlocked(PlayerValues.BonusType.HpUpgrade, true);
				PlayerValues.SetBonusUnlocked(PlayerValues.BonusType.StaminaUpgrade, true);
			}
			if (Input.GetKeyDown(KeyCode.F11))
			{
				PlayerValues.SetSpecialBought(0, true);
				PlayerValues.SetSpecialBought(1, true);
				PlayerValues.SetSpecialBought(2, true);
				PlayerValues.SetSpecialBought(3, true);
				PlayerValues.SetSpecialBought(4, true);
				PlayerValues.SetSpecialBought(5, true);
				PlayerValues.SetSpecialBought(6, true);
				PlayerValues.SetSpecialBought(7, true);
				PlayerValues.SetBonusBought(PlayerValues.BonusType.HpUpgrade, true);
				PlayerValues.SetBonusBought(PlayerValues.BonusType.HP1, true);
				PlayerValues.SetBonusBought(PlayerValues.BonusType.StaminaUpgrade, true);
				PlayerValues.SetBonusBought(PlayerValues.BonusType.Stamina1, true);
				// Posting this notification makes OnBoughtBonusUpgrade recompute the maximums from
				// the newly bought bonuses.
				NotificationCenter.PostNotification("NotificationBoughtBonusUpgrade", this);
			}
		}
	}
	
	/// <summary>
	/// Slots sit on a three-column grid behind the player with 1.5 m spacing: index 0 maps to local
	/// (-1.5, 0, -1.5). When the last follower is alone in its row it moves to the middle column,
	/// e.g. with 4 followers index 3 becomes 4, giving (0, 0, -3). Returns Vector3.zero when no
	/// NavMesh point in area mask 1 lies within 0.8 m, so callers must treat zero as failure.
	/// </summary>
	public Vector3 GetFollowerPosition(NPC npc)
	{
		float spaceBetweenNPCs = 1.5f;
		int maxCol = 3;
		
		int index = followers.IndexOf(npc);
		if ((index == (followers.Count - 1)) && ((followers.Count % maxCol) == 1))
		{
			index++;
		}
		
		Vector3 pos = Vector3.zero;
		pos.z = -spaceBetweenNPCs - (index / maxCol) * spaceBetweenNPCs;
		pos.x = -spaceBetweenNPCs + (index % maxCol) * spaceBetweenNPCs;
		
		Vector3 worldPos = transform.TransformPoint(pos);
		NavMeshHit hit;
		if (!NavMesh.SamplePosition(worldPos, out hit, 0.8f, 1))
		{
			if (Application.isEditor || Debug.isDebugBuild)
			{
				Debug.LogWarning("Follower pos not on navmesh!");
			}
			return Vector3.zero;
		}
		return worldPos;
	}
	
	/// <summary>
	/// Ignores duplicates so each NPC holds exactly one slot.
	/// </summary>
	public void Follow(NPC npc)
	{
		if (!followers.Contains(npc))
		{
			followers.Add(npc);
		}
	}
	
	public void UnFollow(NPC npc)
	{
		followers.Remove(npc);
	}
	
	/// <summary>
	/// Disables controls and posts the end-game notification with "PlayerKilled". Analytics runs
	/// inside a try, so an exception there, such as a null objective, cannot stop base.OnDead from
	/// running.
	/// </summary>
	protected override void OnDead()
	{
		AudioController.Play("PlayerDying");
		
		PlayerParticleScript pps = GetComponent<PlayerParticleScript>();
		if (pps != null)
		{
			pps.DeactivateTrails();
		}
		
		Singleton<GameState>.Instance.EnableControls = false;
		
		Hashtable data = new Hashtable();
		data["gameEndType"] = "PlayerKilled";
		NotificationCenter.PostNotification("NotificationEndGame", this, data);
	
		try
		{
			string missionName = MissionManager.CurrentMainMissionName;
			MissionObjective uncompleted = MissionObjectivesController.GetFirstUnCompletedObjective(missionName);
			AnalyticsWrapper.OnPlayerDeath(uncompleted.LocalizationKey);
		}
		catch
		{
			// Not important
		}
		base.OnDead();
	}
	
	/// <summary>
	/// Sets health to zero and calls OnDead directly, without going through Damage.
	/// </summary>
	public void Kill()
	{
		health = 0f;
		OnDead();
	}
	
	/// <summary>
	/// GotHit is posted for every inflictor, but the hit reaction plays only for Character
	/// inflictors and only when no reaction is running. A positive dot product means the attacker
	/// stands in the player's front half-space.
	/// </summary>
	public override void Damage(float damage, int attackType, MonoBehaviour inflictor)
	{
		base.Damage(damage, attackType, inflictor);
		
		NotificationCenter.PostNotification(NotificationOnPlayerGotHit, this);
		
		Character character = inflictor as Character;
		if (character == null)
		{
			return;
		}
		
		if (woundedHitDirectionState == WoundedHitDirectionStates.None)
		{
			Vector3 pierDir = transform.forward;
			Vector3 enemyDir = character.transform.position - transform.position;
			if (Vector3.Dot(pierDir, enemyDir) > 0.0f)
			{
				StartCoroutine(WoundedHitRunner(WoundedHitDirectionStates.Front));
			}
			else
			{
				StartCoroutine(WoundedHitRunner(WoundedHitDirectionStates.Back));
			}	
		}
	}
	
	protected override void OnFireDamage()
	{
	}
	
	/// <summary>
	/// StartCoroutine runs this up to its first yield at once, so the state is set before Damage
	/// returns. A second hit in the same frame therefore sees a reaction already running. The
	/// direction integer is held for a single frame as a trigger and then reset to -1. The routine
	/// then waits until the "Wounded" layer, which falls back to layer 0 if not found, reaches
	/// "Not_Wounded".
	/// </summary>
	IEnumerator WoundedHitRunner(WoundedHitDirectionStates newState)
	{
		if (woundedHitDirectionState != WoundedHitDirectionStates.None)
		{
			yield break;
		}
		
		woundedHitDirectionState = newState;
		
		int woundedLayerIndex = 0;
		for (int i = 0; i < CharacterAnimator.layerCount; ++i)
		{
			if (CharacterAnimator.GetLayerName(i) == "Wounded")
			{
				woundedLayerIndex = i;
				break;
			}
		}
				
		CharacterAnimator.SetInteger("woundedHitDirection", (int)woundedHitDirectionState);
		yield return 0;
		CharacterAnimator.SetInteger("woundedHitDirection", -1);
		
		while (woundedHitDirectionState != WoundedHitDirectionStates.None)
		{
			AnimatorStateInfo currentStateInfo = CharacterAnimator.GetCurrentAnimatorStateInfo(woundedLayerIndex);
			if (currentStateInfo.IsName("Not_Wounded"))
			{
				woundedHitDirectionState = WoundedHitDirectionStates.None;
			}
			
			yield return 0;
		}
	}
	
	public void OnEnemyHit()
	{
	}
	
	/// <summary>
	/// Returns a fraction, not a percent, e.g. 50 of 200 gives 0.25.
	/// </summary>
	public float GetHealthPercentage()
	{
		return health / maxHealth;
	}
	
	public float GetStaminaPercentage()
	{
		return curStamina / maxStamina;
	}

	/// <summary>
	/// Fills the whole bar in fullStaminaRegenerationTime seconds, e.g. a 5 s fill time, max 100
	/// and a 0.02 s frame add 0.4. Stops for good once the player is dead.
	/// </summary>
	IEnumerator AutoStaminaRegenRoutine()
	{
		while (!IsDead())
		{
			float addedStamina = Time.deltaTime / data.fullStaminaRegenerationTime * maxStamina;
			curStamina = Mathf.Clamp(curStamina + addedStamina, 0, maxStamina);
			yield return null;
		}
	}
	
	/// <summary>
	/// Healing starts only after regenerateHealthAfterLastHitTime seconds with no hit. The
	/// exhausted flag changes only on a crossing of exhaustedHealtLevel between frames, whether the
	/// crossing came from healing or from damage.
	/// </summary>
	IEnumerator AutoRegenRoutine()
	{
        float previousHealth = health;
        float addedHealt = 0f;
		while (!IsDead())
		{
			if (lastHit + data.regenerateHealthAfterLastHitTime < Time.time)
			{
                if (health < maxHealth)
                {
                    addedHealt = Time.deltaTime / data.fullHealthRegenerationTime * maxHealth;
                    health = Mathf.Clamp(health + addedHealt, 0f, maxHealth);
                }
			}
            if (health <= data.exhaustedHealtLevel && previousHealth > data.exhaustedHealtLevel)
            {
                CharacterAnimator.SetBool(AnimatorHashes.exhaustedHash, true);
            }
            else if (health >= data.exhaustedHealtLevel && previousHealth < data.exhaustedHealtLevel)
            {
                CharacterAnimator.SetBool(AnimatorHashes.exhaustedHash, false);
            }
            previousHealth = health;
            yield return null;
		}
	}
	
	/// <summary>
	/// Falls back to the player GameObject and logs an error when CharactersController has no
	/// camera target.
	/// </summary>
	public GameObject GetCameraTarget()
	{
		Transform target = Singleton<CharactersController>.Instance.playerCameraTarget;
		if (target == null)
		{
			Debug.LogError("No suitable CameraTarget found! using Pier gameObject instead");
			return gameObject;
		}
		
		return target.gameObject;
	}
	
	/// <summary>
	/// Opens a 0.5 s window during which IsAttacking reports true. Only special attacks post the
	/// heavy-attack notification.
	/// </summary>
	public void OnPerformAttack(bool isSpecialAttack)
	{
		allowNextSwitchTime = Time.time + 0.5f;
		
		if (isSpecialAttack)
		{
			NotificationCenter.PostNotification(NotificationOnPlayerHeavyAttack, this);
		}
	}
	
	/// <summary>
	/// True while the post-attack window is open, or while the animator shows a held, heavy or
	/// normal attack.
	/// </summary>
	public bool IsAttacking()
	{
		if (Time.time < allowNextSwitchTime)
		{
			return true;
		}
		
		bool isHoldingAttack = CharacterAnimator.GetBool(AnimatorHashes.holdingAttackHash);
		if (isHoldingAttack)
		{
			return true;
		}
		
		int isHeavyAttack = CharacterAnimator.GetInteger(AnimatorHashes.heavyAttackHash);
		if (isHeavyAttack>0)
		{
			return true;
		}
		
		bool isAttacking = CharacterAnimator.GetBool(AnimatorHashes.attackHash);
		if (isAttacking)
		{
			return true;
		}
		return false;
	}
	
	public bool IsSneaking()
	{
		return CharacterAnimator.GetBool("sneak");
	}
	
	public bool IsSwitchingWeapon()
	{
		return CharacterAnimator.GetInteger(AnimatorHashes.equippingHash) > 0;
	}
	
	private void OnAttackTrailStop(int attack)
	{
		allowNextSwitchTime = Time.time + 0.5f;
	}

	/// <summary>
	/// Ends the game with "PlayerCaptured" and plays a surrender pose. SendMessage requires a
	/// receiver for "StopMouseMotion" on this GameObject; without one, Unity logs an error.
	/// </summary>
	public void OnPlayerCaptured()
	{
		Singleton<GameState>.Instance.EnableControls = false;
		
		Hashtable data = new Hashtable();
		data["gameEndType"] = "PlayerCaptured";
		NotificationCenter.PostNotification("NotificationEndGame", this, data);
		MissionTimerController.Clear();
		
		AudioController.Play("PlayerCaptured");
		
		SendMessage("StopMouseMotion");
		
		CharacterAnimator.SetBool(AnimatorHashes.runHash, false);
		CharacterAnimator.SetBool(AnimatorHashes.walkHash, true);
		CharacterAnimator.SetBool("surrender", true);
	}
	
	public void DestroyPlayer()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Tired sets the conversation animation integer to 110; None and any other value clear it to
	/// -1.
	/// </summary>
	public void StartDisabledAnimation(CDSwitchPlayerControls.DisabledPlayerControlAnimation animationToPlay)
	{
		switch (animationToPlay)
		{
		case CDSwitchPlayerControls.DisabledPlayerControlAnimation.Tired:
			CharacterAnimator.SetInteger(AnimatorHashes.conversationAnimationHash, 110);
			break;

		case CDSwitchPlayerControls.DisabledPlayerControlAnimation.None:
		default:
			CharacterAnimator.SetInteger(AnimatorHashes.conversationAnimationHash, -1);
			break;
		}
	}
	
	public void StopDisabledAnimation()
	{
		CharacterAnimator.SetInteger(AnimatorHashes.conversationAnimationHash, -1);
	}

	/// <summary>
	/// Stopping and starting by name is needed because StopCoroutine with a string only stops
	/// coroutines started with a string. Restarting this way replays the flash each time the player
	/// is spotted.
	/// </summary>
	public bool CheckInvisibleCheat()
	{
		if (invisibleCheatOn)
		{
			StopCoroutine("PlayerSpottedWhileInvisibleRoutine");
			StartCoroutine("PlayerSpottedWhileInvisibleRoutine");
		}
		
		return invisibleCheatOn;
	}
	
	/// <summary>
	/// Accessing renderer.material creates a per-renderer material instance, which is why the name
	/// carries the " (Instance)" suffix. The body flashes black, then fades to mid-gray over one
	/// second and stays at that gray.
	/// </summary>
	IEnumerator PlayerSpottedWhileInvisibleRoutine()
	{
		Color startingColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		
		SkinnedMeshRenderer[] renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		SkinnedMeshRenderer body = null;
		foreach (SkinnedMeshRenderer renderer in renderers)
		{
			if (renderer.material.name == "Pier_Diffuse (Instance)")
			{
				body = renderer;
				break;
			}
		}
		
		if (body == null)
		{
			yield break;
		}
		
		Color black = new Color(0f, 0f, 0f, 1f);
		body.material.color = black;
		
		float duration = 1f;
		float startTime = Time.time;
		while (Time.time < startTime + duration)
		{	
			float normTime = (Time.time - startTime) / duration;
			body.material.color = Color.Lerp(black, startingColor, normTime);
			yield return 0;
		}
		
		body.material.color = startingColor;
	}
}
