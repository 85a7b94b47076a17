/*
 * An NPC whose side follows player values. Each frame Update reads the passive, follower and
 * befriended flags from PlayerValues. When the side flips, it posts the matching removed and added
 * notifications and swaps the highlight colors. It then refreshes enemy and distance data and
 * starts AttackRoutine when an enemy is in view. SetWeapon swaps a sword or unarmed combat
 * component and copies the matching range and damage into the shared data those components read.
 * OnAnimatorMove feeds animation root motion into the NavMeshAgent, and coroutines handle hit
 * reactions, sitting at a seat and the attack loop.
 */
using UnityEngine;
using System.Collections;

public class Wyerd : NPC
{
    /// <summary>
    /// The one active combat component; SetWeapon destroys and replaces it, and Update calls
    /// UpdateAttackState on it every frame, so Start must set it first.
    /// </summary>
    protected PlayerCombatController wyerdCombatController;
    /// <summary>
    /// Full-path hash of the run-stop state, compared against layer 0's current state in
    /// OnAnimatorMove.
    /// </summary>
    private readonly int AnimatorStopRunHash = Animator.StringToHash("Base Layer.Run_Stop");
    /// <summary>
    /// Hash of the animator integer that WoundedHitRunner sets by name; OnAnimatorMove reads it
    /// through this hash.
    /// </summary>
    private readonly int AnimatorWoundedHash = Animator.StringToHash("woundedHitDirection");

    public Transform weapon;    
    public Transform drinkTransform;

    /// <summary>
    /// The base data cast to the Wyerd type in Awake; the explicit cast throws if the assigned
    /// object is of another non-null type.
    /// </summary>
    private SOWyerdData wData;
    /// <summary>
    /// True from the start of AttackRoutine until it ends or IdleRoutine is called; OnAnimatorMove
    /// follows root motion while it is set.
    /// </summary>
    private bool isAttacking;
    private bool isOnBridge;
    private Vector3 sitLocation;
    /// <summary>
    /// Used as a world point: SitRoutine faces it by subtracting the current position.
    /// </summary>
    private Vector3 benchSitLookDirection;    
    /// <summary>
    /// None while no hit reaction is running; Damage starts WoundedHitRunner only from None.
    /// </summary>
    private WoundedHitDirectionStates woundedHitDirectionState = WoundedHitDirectionStates.None;

    public Vector3 SelectedWeaponForce
    {
        get { return wData.fistImpactForceDirection; }
    }

    protected override void Awake()
    {
        wData = (SOWyerdData)data;
        base.Awake();

        Type = Character.CharacterType.Wyerd;
    }

    protected override void Start()
    {
        base.Start();

        agent.stoppingDistance = 0.5f;

        // Registers itself as the controller's wyerd; OnDead clears that reference.
        Singleton<CharactersController>.Instance.wyerd = this;

        // Starts unarmed, which creates the first combat component and sets fist range and damage.
        SetWeapon(false);

        // Announces itself on the side it starts on; Update posts a removed and added pair on
        // every side change, and OnDestroy posts the matching removal.
        if (!isEnemy)
        {
            Hashtable table = new Hashtable();
            table["npc"] = this;
            NotificationCenter.PostNotification("NotificationFriendlyAdded", this, table);
        }
        else
        {
            Hashtable table = new Hashtable();
            table["npc"] = this;
            NotificationCenter.PostNotification("NotificationEnemyAdded", this, table);
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.CompareTag("Terrain"))
        {
            isOnBridge = true;
        }
        if (col.collider is TerrainCollider)
        {
            isOnBridge = false;
        }
    }

    /// <summary>
    /// Chooses a footstep sound: wood while isOnBridge is set, otherwise by the terrain tile type
    /// under the Wyerd. None stays silent, and types not listed use the generic sound.
    /// </summary>
    protected override void OnPlayFootstepsAudio(string parametersAsString)
    {
        Vector3 position = transform.position;

        if (isOnBridge)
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
                    AudioController.Play("PlayerFootsteps", transform);
                    break;
            }
        }
    }       

    public override void Damage(float damage, int attackType, MonoBehaviour inflictor)
    {
        // The base applies the damage; the rest reacts only when the inflictor is a Character.
        base.Damage(damage, attackType, inflictor);

        Character inflictingCharacter = inflictor as Character;
        if (inflictingCharacter == null)
        {
            return;
        }

        // Retargeting rule: while alive with an empty enemies list, an archer that hits the Wyerd
        // becomes its enemy if it has none or its current enemy is a swordsman; any other enemy is
        // kept.
        if (!IsDead()
            && inflictingCharacter.Type == Character.CharacterType.Archer
            && enemies.Count == 0)
        {
            if (enemy != null
                && enemy.Type == Character.CharacterType.Swordsman)
            {
                enemy = inflictingCharacter;
            }
            else if (enemy == null)
            {
                enemy = inflictingCharacter;
            }
        }

        // Front or Back comes from the dot product of the facing and the direction to the
        // inflicting character. A hitter 2 units ahead gives a positive dot and Front; one
        // directly behind gives a negative dot, and exactly sideways gives zero, both of which
        // give Back.
        if (woundedHitDirectionState == WoundedHitDirectionStates.None)
        {
            Vector3 moveDirection = transform.forward;
            Vector3 directionToEnemy = inflictingCharacter.transform.position - transform.position;

            if (Vector3.Dot(moveDirection, directionToEnemy) > 0)
            {
                StartCoroutine(WoundedHitRunner(WoundedHitDirectionStates.Front));
            }
            else
            {
                StartCoroutine(WoundedHitRunner(WoundedHitDirectionStates.Back));
            }
        }
    }

    private IEnumerator WoundedHitRunner(WoundedHitDirectionStates newState)
    {
        // Re-checks on entry so an overlapping start cannot run a second reaction.
        if (woundedHitDirectionState != WoundedHitDirectionStates.None)
        {
            yield break;
        }

        woundedHitDirectionState = newState;
        // Stays 0, the base layer, if no layer is named Wounded.
        int woundedLayerIndex = 0;

        for (int i = 0; i < CharacterAnimator.layerCount; i++)
        {            
            if (CharacterAnimator.GetLayerName(i) == "Wounded")
            {
                woundedLayerIndex = i;
                break;
            }
        }

        // The direction is held for a single frame and then reset to -1, the None value, so the
        // animator sees one pulse per hit.
        CharacterAnimator.SetInteger("woundedHitDirection", (int)woundedHitDirectionState);

        yield return 0;

        CharacterAnimator.SetInteger("woundedHitDirection", -1);        

        // Keeps the state away from None, which blocks new reactions, until the Wounded layer
        // reaches its Not_Wounded state.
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

    protected override void Update()
    {        
        // Re-read every frame, so changes in PlayerValues take effect on the next Update.
        disableAttackBehaviour = PlayerValues.IsPassiveWyerd;
        disableFollowBehaviour = !PlayerValues.IsFollowerWyerd;

        // Comparing the old and new side makes the notifications and the highlight swap run once
        // per change, not every frame.
        bool wasEnemy = isEnemy;
        isEnemy = !PlayerValues.BefriendedWyerd;

        if (wasEnemy != isEnemy)
        {                                  
            Hashtable table = new Hashtable();
            table["npc"] = this;

            if (!isEnemy)
            {
                NotificationCenter.PostNotification("NotificationEnemyRemoved", this, table);
                NotificationCenter.PostNotification("NotificationFriendlyAdded", this, table);
            }
            else
            {
                NotificationCenter.PostNotification("NotificationFriendlyRemoved", this, table);
                NotificationCenter.PostNotification("NotificationEnemyAdded", this, table);
            }

            NPCHighlighting highLighting = GetComponent<NPCHighlighting>();
            if (highLighting != null)
            {
                // The mouse-over and trigger highlights both take the color of the new side.
                Color newHighlighting = isEnemy ? wData.enemyHighlightColor : wData.allyHighlightColor;                
                highLighting.highLightMouseOverColor = newHighlighting;
                highLighting.highLightTriggerObject = newHighlighting;                
            }
        }

        UpdateEnemy();
        UpdateDistanceToPlayer();
        UpdateDistanceToEnemy();

        wyerdCombatController.UpdateAttackState();

        // Starts at most one attack loop: AttackRoutine sets CurrentState to Attack before its
        // first yield, so this check fails on later frames.
        if (CurrentState != State.Attack && IsEnemyInViewRange() && !ignoreEnemies)
        {
            StartCoroutine(AttackRoutine());
        }

        // Renames the GameObject every frame so the hierarchy shows the current state.
        name = PrefixName + "::" + CurrentState.ToString();
    }

    protected override void OnAnimatorMove()
    {
        if (agent.enabled)
        {
            bool walking = CharacterAnimator.GetBool(AnimatorHashes.walkHash);
            bool running = CharacterAnimator.GetBool(AnimatorHashes.runHash);            
            bool stopRunning = CharacterAnimator.GetCurrentAnimatorStateInfo(0).nameHash == AnimatorStopRunHash;
            bool isWounded = CharacterAnimator.GetInteger(AnimatorWoundedHash) != (int)WoundedHitDirectionStates.None;
            bool staticWalking = isAttacking;

            // Root motion drives the agent while walking or running short of the stopping
            // distance, while attacking, during the run-stop animation, or while the hit pulse is
            // set. Otherwise the agent is held still with a tiny speed.
            if ((!AgentStopping() && (walking || running))                
                || staticWalking
                || stopRunning 
                || isWounded)
            {                                   
                // Skipped when time is almost paused, because dividing deltaPosition by a
                // near-zero deltaTime gives a huge or non-finite velocity.
                if (Time.timeScale >= 0.01f)                    
                {
                    // Moves 40% of the way toward the root-motion velocity each frame; for
                    // example, from 0 toward 2 m/s gives 0.8.
                    agent.velocity = Vector3.Lerp(agent.velocity, CharacterAnimator.deltaPosition / Time.deltaTime, 0.4f);
                    agent.speed = Mathf.Lerp(agent.speed, CharacterAnimator.deltaPosition.magnitude / Time.deltaTime, 0.4f);
                }
            }
            else
            {
                agent.velocity = Vector3.zero;
                agent.speed = 0.00001f;
            }
        }
        else
        {
            agent.velocity = Vector3.zero;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (!isEnemy)
        {
            Hashtable table = new Hashtable();
            table["npc"] = this;
            NotificationCenter.PostNotification("NotificationFriendlyRemoved", this, table);
        }
        else
        {
            Hashtable table = new Hashtable();
            table["npc"] = this;
            NotificationCenter.PostNotification("NotificationEnemyRemoved", this, table);
        }
    }

    protected override void OnDead()
    {
        // Clears the controller's reference before the base death handling runs.
        Singleton<CharactersController>.Instance.wyerd = null;
        base.OnDead();
    }

    public void SetWeapon(bool enabled)
    {
        // Keeps a single combat component: the old one is destroyed before the new one is added.
        // Unity defers Destroy until the end of the frame.
        if (wyerdCombatController != null)
        {
            Destroy(wyerdCombatController);
        }

        // Writes into the shared data that both combat components read as wyerd.data.attackDamage.
        // With the default field values, unarmed gives range 1.5 and damage 10, and armed gives 3
        // and 15.
        data.attackRange = enabled ? wData.swordAttackRange : wData.fistAttackRange;
        data.attackDamage = enabled ? wData.swordAttackDamage : wData.fistAttackDamage;

        weapon.gameObject.SetActive(enabled);

        if (enabled)
        {
            wyerdCombatController = gameObject.AddComponent<WyerdSwordController>();
        }
        else
        {
            wyerdCombatController = gameObject.AddComponent<WyerdUnarmedController>();
        }
    }

    protected override void PlayHitSound()
    {
    }

    /// <summary>
    /// Stores the seat, the look point and the drink flag, then starts SitRoutine, which walks to
    /// the seat and stays seated until CurrentState leaves Sitting.
    /// </summary>
    public void StartSitting(Vector3 sitPosition, Vector3 lookDirection, bool hasDrink)
    {
        sitLocation = sitPosition;
        benchSitLookDirection = lookDirection;
      
        CharacterAnimator.SetBool(AnimatorHashes.drinkHash, hasDrink);

        StartCoroutine(SitRoutine());
    }

    /// <summary>
    /// These values are written straight into the woundedHitDirection animator integer; -1 is what
    /// WoundedHitRunner writes back once the pulse ends.
    /// </summary>
    private enum WoundedHitDirectionStates
    {
        None = -1,
        Front = 1,
        Back = 2,
    }

    /// <summary>
    /// Undoes a sit: clears the sit and drink flags, hides the drink, and turns physics and
    /// navigation back on after SitRoutine switched them off.
    /// </summary>
    public void StopSitting()
    {        
        CharacterAnimator.SetBool(AnimatorHashes.sitHash, false);
        CharacterAnimator.SetBool(AnimatorHashes.drinkHash, false);
        drinkTransform.gameObject.SetActive(false);
        
        rigidbody.isKinematic = false;

        agent.enabled = true;
    }
    
    protected IEnumerator SitRoutine()
    {
        NavMeshHit hit;

        // Gives up unless a navmesh point lies within 0.8 units of the seat.
        if (!NavMesh.SamplePosition(sitLocation, out hit, 0.8f, 1))
        {
            Debug.Log("Cannot sit at location, ignoring SitRoutine()");
            yield break;
        }

        // Measured on the horizontal plane only, so a height difference between seat and body
        // cannot block arrival.
        float distance = Vector2.Distance(new Vector2(sitLocation.x, sitLocation.z), new Vector2(transform.position.x, transform.position.z));

        // Re-issues the seat as destination each frame until within 0.7 units, walking inside 3
        // units and running beyond; at 5 units it runs, at 2 it walks.
        while (distance > 0.7f)
        {
            distance = Vector2.Distance(new Vector2(sitLocation.x, sitLocation.z), new Vector2(transform.position.x, transform.position.z));

            if (distance < 3f)
            {
                CharacterAnimator.SetBool(AnimatorHashes.walkHash, true);
                CharacterAnimator.SetBool(AnimatorHashes.runHash, false);
            }
            else
            {
                CharacterAnimator.SetBool(AnimatorHashes.runHash, true);
                CharacterAnimator.SetBool(AnimatorHashes.walkHash, false);
            }  

            agent.destination = sitLocation;
            yield return 0;
        }

        // Once seated, physics and the agent are switched off so the body stays put until
        // StopSitting.
        CurrentState = State.Sitting;    
        rigidbody.isKinematic = true;
        agent.enabled = false;

        if (CharacterAnimator.GetBool(AnimatorHashes.drinkHash))
        {
            drinkTransform.gameObject.SetActive(true);
        }

        float startTime = Time.time;
        // Loops until other code changes CurrentState, reasserting the sit flag every frame.
        while (CurrentState == State.Sitting)
        {
            CharacterAnimator.SetBool(AnimatorHashes.sitHash, true);

            // After half a second seated, clears walk and run once the agent reports done or its
            // path is stale.
            if (Time.time - startTime > 0.5f)
            {
                if (AgentDone() || agent.isPathStale)
                {
                    CharacterAnimator.SetBool(AnimatorHashes.runHash, false);
                    CharacterAnimator.SetBool(AnimatorHashes.walkHash, false);
                }
            }

            // Turns toward the look point on the horizontal plane, slerping at 1.3 times
            // rotateScale per second.
            Vector3 direction = benchSitLookDirection - transform.position;
            direction.y = 0f;
            direction.Normalize();

            Quaternion targetRotation = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * rotateScale * 1.3f);

            yield return 0;
        }

        StopSitting();
    }

    protected override IEnumerator IdleRoutine(bool initialState = false)
    {
        // This method has no yield of its own, so the flag is cleared as soon as it is called,
        // before the base routine first steps.
        isAttacking = false;

        return base.IdleRoutine(initialState);
    }

    protected override IEnumerator AttackRoutine()
    {
        isAttacking = true;
        CurrentState = State.Attack;

        bool wasKnockedDown = false;
        // The int overload excludes the upper bound, so the first wait distance is a whole number
        // from 3 to 7.
        float waitDistance = Random.Range(3, 8);

        NPCKnockback npcKnockback = GetComponent<NPCKnockback>();

        StartCoroutine(LookForOtherEnemyRoutine());
        
        // The side at entry; if Update flips isEnemy during the fight, the exit check below ends
        // the loop.
        bool wasEnemy = isEnemy;
        while (CurrentState == State.Attack)
        {
            // While stunned or knocked down the loop only waits; the flag set here also blocks a
            // swing on the first frame after recovery.
            if (npcKnockback != null && npcKnockback.IsStunned || isKnockedDown)
            {
                wasKnockedDown = true;
                yield return null;
            }
            else
            {
                bool canEnemyBeAttacked = enemy != null && enemy.CanBeAttackedByNPC(this);

                if (!canEnemyBeAttacked && enemy != null)
                {
                    // When the enemy cannot be attacked by this NPC yet, the Wyerd queues at 3
                    // units plus its waiting row; for example, row 2 gives 5.
                    waitDistance = 3 + enemy.GetWaitingRow(this);                    
                }
                
                // Approaches when beyond the wait distance or when the enemy can be attacked, but
                // only if not mid-swing, not yet in attack range, still in pursuit range and a
                // path exists. It walks inside attackRange and uses MoveToEnemy farther out.
                if ((distanceToEnemy > waitDistance || canEnemyBeAttacked)
                    && !isInAttackAnimation && !IsEnemyInAttackRange() && IsEnemyInPersuitRange() && CanGoToPath())
                {
                    if (distanceToEnemy < data.attackRange)
                    {
                        WalkToEnemy();
                    }
                    else
                    {                        
                        MoveToEnemy();
                    }
                }
                else if (IsEnemyInAttackRange() || !canEnemyBeAttacked && distanceToEnemy < waitDistance || isInAttackAnimation || lastAttackTime + data.attackCoolDown > Time.time)
                {
                    if (!AgentDone())
                    {                        
                        Stop();               
                    }
                }

                // While searching, it sets the foundPlayer flag and keeps closing in instead of
                // swinging.
                if (searchingPlayer)
                {
                    CharacterAnimator.SetBool("foundPlayer", true);
                    MoveToEnemy();
                }
                else if (!isInAttackAnimation && IsEnemyInAttackRange() && IsEnemyInVisualRange() && lastAttackTime + data.attackCoolDown < Time.time
                         && !wasKnockedDown)
                {
                    if(agent.enabled)
                    {
                        agent.Stop();
                    }
                    isInAttackAnimation = true;

                    // Combo length: 1 to 4 quick attacks when armed and 1 to 3 unarmed, since the
                    // upper bound is excluded.
                    int numberOfQuickAttacks = 1;

                    if (CharacterAnimator.GetBool(AnimatorHashes.armedHash))
                    {
                        numberOfQuickAttacks = Random.Range(1, 5);                        
                    }
                    else
                    {
                        numberOfQuickAttacks = Random.Range(1, 4);
                    }

                    for (int i = 0; i < numberOfQuickAttacks; i++)
                    {
                        CharacterAnimator.SetBool("attacking", true);
                        CharacterAnimator.SetInteger(AnimatorHashes.attackHash, 1);

                        // One frame passes so the animator sees the flag, then the loop waits
                        // until the attacking flag is cleared before the next swing.
                        yield return 0;

                        while (CharacterAnimator.GetBool("attacking"))
                        {
                            yield return 0;
                        }                        
                    }

                    // isInAttackAnimation stays true until OnAttackEnded clears it and starts the
                    // cooldown.
                    CharacterAnimator.SetInteger(AnimatorHashes.attackHash, 0);                    
                }

                // Ends the fight and switches to idle when the enemy is gone, out of pursuit range
                // or ignored, or when the side has changed since entry. The Wyerd first
                // unregisters itself from the enemy.
                if (enemy == null || !IsEnemyInPersuitRange() || wasEnemy != isEnemy || ignoreEnemies)
                {
                    if (enemy != null)
                    {
                        enemy.UnRegisterEnemy(this);
                    }

                    enemy = null;

                    Stop();
                    StartCoroutine(IdleRoutine());
                    yield break;
                }

                // Reset here, so a knockdown suppresses swinging for only one pass.
                wasKnockedDown = false;
                yield return null;
            }
        }

        // Reached only when other code moves CurrentState away from Attack.
        isAttacking = false;

        if (CurrentState != State.Idle)
        {
            StartCoroutine(IdleRoutine()); 
        }

        enemy = null;
    }

    protected override void OnAttackEnded()
    {
        // Starts the cooldown window that the attack conditions check: with attackCoolDown 1.5 and
        // an end at 10 s, the next swing may start after 11.5 s.
        lastAttackTime = Time.time;
        isInAttackAnimation = false;
    }

    protected void OnDoDamage(int i) { }
}
