/*
 * Runs melee combat for a character that is either the player or a Wyerd, depending on isPlayer.
 * Button handlers and UpdateAttackState drive Animator parameters, and the Animator-side handlers
 * reset them. DoDamage and DoHeavyDamage find colliders inside the attack's frontal cone, then
 * push characters back, break destructibles, damage Wyerds, players and enemy NPCs, and trigger
 * hit effects and camera shake. Both damage methods read player data and stamina from
 * CharactersController.Instance.player, so that player must exist.
 */
using UnityEngine;

public abstract class PlayerCombatController : MonoBehaviour
{
    /// <summary>
    /// Attack values at or above this count as heavy in OnAttackStarted, and DoHeavyDamage passes
    /// it to ApplyShake, adding 10 * 0.02 = 0.2 to the first shake value.
    /// </summary>
    public const int HeavyShakeAttackTypeValue = 10;
    private Animator animator;

    protected PlayerParticleScript playerParticleScript;
    protected PlayerAudioController playerAudioController;
    protected bool attackButtonPushed;
    /// <summary>
    /// Nothing in this class assigns this field, so it stays false unless a derived class sets it.
    /// It decides whether the player or the Wyerd is the attacker.
    /// </summary>
    protected bool isPlayer;
    /// <summary>
    /// Read by DoDamage for camera shake. ApplyShake copies it into a three-element array, so it
    /// must hold at most three values.
    /// </summary>
    protected float[] shakeValues;

    /// <summary>
    /// Fetches the Animator with GetComponent on first use and caches it. It fetches again if the
    /// cached reference reads as null, for example after the component is destroyed.
    /// </summary>
    protected Animator Animator
    {
        get
        {
            if (animator == null)
                animator = GetComponent<Animator>();
            return animator;
        }

    }

    public abstract void OnEnemyHit();

    /// <summary>
    /// Derived classes must call this before any hit lands, because StartHitEffects calls
    /// playerAudioController without a null check.
    /// </summary>
    protected void Init()
    {
        playerParticleScript = GetComponent<PlayerParticleScript>();
        playerAudioController = GetComponent<PlayerAudioController>();
    }

    public virtual bool AttackButtonPushed()
    {
        return attackButtonPushed;
    }

    /// <summary>
    /// Only sets a flag. The attack starts on the next UpdateAttackState call, so input and
    /// animation logic stay in one place.
    /// </summary>
    public virtual void OnAttackButton()
    {
        this.attackButtonPushed = true;
    }

    public virtual void UpdateAttackState()
    {
        if (attackButtonPushed)
        {
            HandleAttack();
        }
    }

    /// <summary>
    /// The flag is cleared first, so each press is consumed even when holding, sneaking or not
    /// being the player blocks the attack. A blocked press is dropped and does not wait for later.
    /// </summary>
    private void HandleAttack()
    {
        attackButtonPushed = false;
        if (!Animator.GetBool(AnimatorHashes.holdingAttackHash) &&
            !Animator.GetBool("sneak") && isPlayer)
        {
            // Setting equipping to -1 before raising the attack flag stops an equip animation from
            // competing with the attack.
            Animator.SetInteger(AnimatorHashes.equippingHash, -1);
            Animator.SetBool(AnimatorHashes.attackHash, true);
            CharactersController.Instance.player.OnPerformAttack(false);
        }
    }

    /// <summary>
    /// Stamina is only compared here, not spent. DoHeavyDamage deducts it phase by phase when the
    /// hits land. With no special attack selected, the method returns silently.
    /// </summary>
    public void OnStrongAttackButton()
    {
        if (isPlayer && !Animator.GetBool("sneak"))
        {
            Player player = CharactersController.Instance.player;
            if (player.SelectedPrimarySpecialAttack == null)
            {
                return;
            }
            if (player.curStamina >= player.SelectedPrimarySpecialAttack.staminaCost)
            {
                // The heavyAttack integer picks which special attack animation plays.
                // OnHeavyAttackEnded or OnAttackStarted sets it back to 0.
                Animator.SetInteger(AnimatorHashes.heavyAttackHash,
                                    player.SelectedPrimarySpecialAttack.heavyAttackIndex);
                Animator.SetInteger(AnimatorHashes.fidgetHash, -1);
                CharactersController.Instance.player.OnPerformAttack(true);
            }
            else
            {
                AudioController.Play("PlayerLowStamina");
            }

        }
    }

    private void OnHoldAttack(bool newValue)
    {
        Animator.SetBool(AnimatorHashes.holdingAttackHash, newValue);
    }

    private void OnHeavyAttackEnded()
    {
        Animator.SetInteger(AnimatorHashes.heavyAttackHash, 0);
    }

    /// <summary>
    /// Nothing in this class calls this method. It clears the attack trigger flag (attackHash for
    /// the player, "attacking" for others) so the attack does not restart, and marks the attack as
    /// held. HandleAttack refuses new attacks until holdingAttack is cleared through
    /// OnHoldAttack(false).
    /// </summary>
    private void OnAttackStarted(int attack)
    {
        if (isPlayer)
        {
            Animator.SetBool(AnimatorHashes.attackHash, false);
        }
        else
        {
            Animator.SetBool("attacking", false);
        }
        Animator.SetBool(AnimatorHashes.holdingAttackHash, true);
        if (attack >= HeavyShakeAttackTypeValue)
        {
            Animator.SetInteger(AnimatorHashes.heavyAttackHash, 0);
        }
    }

    /// <summary>
    /// AttackType is 1-based for quick attacks: type 1 reads element 0 of quickSwordAttacks or
    /// quickFistAttacks. The first loop keeps non-trigger colliders inside the attack cone. The
    /// second loop applies effects in a fixed order. A Character gets knockback. A destructible
    /// explodes and the loop skips to the next collider. A Wyerd or player hit also skips to the
    /// next collider. Enemy NPCs are handled last.
    /// </summary>
    protected void DoDamage(int AttackType, float damageAmount, Collider[] collidersInRange, string audioID)
    {
        Player player = null;
        Wyerd wyerd = null;
        player = CharactersController.Instance.player;
        wyerd = GetComponent<Wyerd>();

        var validColliders = new System.Collections.Generic.List<Collider>();
        for (int i = 0; i < collidersInRange.Length; i++)
        {
            Collider col = collidersInRange[i];
            if (col.isTrigger)
            {
                continue;
            }
            float dot = float.MinValue;
            if (isPlayer)
            {
                var dir = (col.transform.position - player.transform.position).normalized;
                var angle = Vector3.Dot(player.transform.forward * -1, dir);
                // angle is the cosine between the backward direction and the target, so dot runs
                // from 0 (target directly behind) to 2 (target straight ahead). It is 1 when the
                // target is exactly to the side.
                dot = 1 - angle;
            }
            else
            {
                var dir = (col.transform.position - wyerd.transform.position).normalized;
                var angle = Vector3.Dot(wyerd.transform.forward * -1, dir);
                dot = 1 - angle;
            }

            float minAngle = 0;
            if (PlayerValues.IsSwordSelected)
            {
                // Turns the attack angle into the same 0 to 2 scale, linear in cosine rather than
                // degrees. Worked values: attackAngle 90 gives 1, which keeps targets in the front
                // half. 180 gives 0, which keeps everything. 0 gives 2, which keeps only targets
                // dead ahead.
                minAngle = (180 - player.data.quickSwordAttacks[AttackType - 1].attackAngle) / 90.0f;
            }
            else
            {
                minAngle = (180 - player.data.quickFistAttacks[AttackType - 1].attackAngle) / 90.0f;
            }

            if (minAngle <= dot)
            {
                validColliders.Add(col);
            }
        }

        // Only when at least one collider passes the cone test do achievements, shake and the
        // CurrentAttack reset run.
        if (validColliders.Count > 0)
        {
            int killCounter = 0;
            bool didHitEnemy = false;

            for (int i = 0; i < validColliders.Count; i++)
            {
                Collider col = validColliders[i];

                if (col.isTrigger)
                {
                    continue;
                }
                if (player == null)
                {
                    continue;
                }

                if (col.gameObject == player.gameObject && isPlayer)
                {
                    continue;
                }
                if (!isPlayer && wyerd == null)
                {
                    continue;
                }
                else if (!isPlayer &&
                         (wyerd != null && col.gameObject == wyerd.gameObject))
                {
                    continue;
                }


                Character character = col.gameObject.GetComponent<Character>();
                if (character != null)
                {

                    Vector3 forceDirection = Vector3.zero;
                    if (isPlayer)
                    {
                        forceDirection = (col.transform.position - player.transform.position).normalized;
                        // Rotates the weapon's force vector into a frame facing the target. The
                        // next lines remove its vertical part, so knockback stays horizontal.
                        forceDirection = Quaternion.LookRotation(forceDirection) * player.GetWeaponForce(AttackType);
                    }
                    else
                    {
                        forceDirection = (col.transform.position - wyerd.transform.position).normalized;
                        forceDirection = Quaternion.LookRotation(forceDirection) * wyerd.SelectedWeaponForce;
                    }
                    forceDirection -= Vector3.Project(forceDirection, Vector3.up);
                    character.SetHitForce(forceDirection);
                }


                DestructableScript destructableScript = col.GetComponent<DestructableScript>();
                if (destructableScript != null)
                {
                    Vector3 forceDirection = Vector3.zero;
                    if (isPlayer)
                    {
                        forceDirection = (col.transform.position - player.transform.position).normalized;
                        forceDirection = Quaternion.LookRotation(forceDirection) * player.GetWeaponForce(AttackType);
                    }
                    else
                    {
                        forceDirection = (col.transform.position - wyerd.transform.position).normalized;
                        forceDirection = Quaternion.LookRotation(forceDirection) * wyerd.SelectedWeaponForce;
                    }
                    forceDirection -= Vector3.Project(forceDirection, Vector3.up);
                    destructableScript.Explode(forceDirection, AttackType);
                    // Skipping the rest means a destructible is never also damaged as a Wyerd,
                    // player or NPC. It still gets knockback first if it is a Character.
                    continue;
                }


                if (isPlayer)
                {
                    // While the Wyerd is befriended, player hits on it are ignored. The Wyerd's
                    // hits on the player are ignored too, in the branch below.
                    if (!PlayerValues.BefriendedWyerd)
                    {
                        if (CharactersController.Instance.wyerd != null)
                        {
                            Wyerd wyerdHit = col.GetComponent<Wyerd>();
                            if (wyerdHit != null)
                            {
                                wyerdHit.Damage(damageAmount, AttackType, player);
                                var dir = (wyerdHit.transform.position - player.transform.position).normalized;
                                // Flattening the direction keeps the blood spray level with the
                                // ground.
                                dir = (dir - Vector3.Project(dir, Vector3.up)).normalized;
                                StartHitEffects(wyerdHit.transform.position, dir, audioID);
                                OnEnemyHit();
                                continue;
                            }
                        }
                    }
                }
                else
                {
                    Player playerHit = col.GetComponent<Player>();
                    if (playerHit != null)
                    {
                        if (!PlayerValues.BefriendedWyerd)
                        {
                            playerHit.Damage(damageAmount, AttackType, wyerd);
                            var dir = (playerHit.transform.position - wyerd.transform.position).normalized;
                            dir = (dir - Vector3.Project(dir, Vector3.up)).normalized;
                            StartHitEffects(playerHit.transform.position, dir, audioID);
                            OnEnemyHit();
                            continue;
                        }
                    }
                }


                NPC npc = col.GetComponent<NPC>();
                if (npc != null && npc.isEnemy)
                {
                    // Only enemy NPC hits set didHitEnemy, so Wyerd or destructible hits alone
                    // never cause camera shake.
                    didHitEnemy = true;
                    npc.Damage(damageAmount, AttackType, player);
                    if (playerParticleScript != null)
                    {
                        var dir = (npc.transform.position - player.transform.position).normalized;

                        StartHitEffects(npc.transform.position, dir, audioID,
                            npc.canOnlyGetHitBySpecialAttacks);
                        OnEnemyHit();
                    }

                    if (npc != null && npc.IsDead())
                    {
                        killCounter++;
                    }
                }
            }
            // killCounter counts enemy NPCs reporting IsDead right after this swing's damage.
            // Wyerd and player kills are not counted.
            AchievementsController.KilledInOneBlow(killCounter, 0);

            if (didHitEnemy && isPlayer)
            {
                ApplyShake(AttackType,shakeValues);
            }

            if (CharactersController.Instance.player != null)
            {
                CharactersController.Instance.player.CurrentAttack = Player.AttackType.None;
            }

        }
    }

    /// <summary>
    /// Runs one phase of a special attack. The sphere position and range come from the phase data,
    /// not from a caller's collider list. Sword specials start at AttackType 1 (index 0) and fist
    /// specials at AttackType 5 (index 0). Unlike DoDamage, no branch skips to the next collider,
    /// so one collider can get knockback, Wyerd damage, NPC damage and explode in the same pass.
    /// </summary>
    protected void DoHeavyDamage(int AttackType, int AttackPhase)
    {
        Player player = CharactersController.Instance.player;
        player.CurrentAttack = Player.AttackType.HeavyAttack;

        SOPlayerData.SpecialAttackData specialAttacksData;


        if (PlayerValues.IsSwordSelected)
        {
            specialAttacksData = player.data.specialSwordAttacks[AttackType - 1];
        }
        else
        {
            specialAttacksData = player.data.specialFistAttacks[AttackType - 5];
        }
        SOPlayerData.SpecialAttackData.AttackPhase attackData = specialAttacksData.phases[AttackPhase];

        // spherePosition is in this object's local space, so the hit volume moves and turns with
        // the attacker.
        Vector3 worldSpherePosition = transform.TransformPoint(attackData.spherePosition);
        Collider[] collidersInRange = Physics.OverlapSphere(worldSpherePosition, attackData.range,
            player.data.playerHitLayerMask);

        var validColliders = new System.Collections.Generic.List<Collider>();
        for (int i = 0; i < collidersInRange.Length; i++)
        {
            Collider col = collidersInRange[i];
            if (col.isTrigger)
            {
                continue;
            }
            if (col.gameObject == player.gameObject)
            {
                continue;
            }
            var dir = (col.transform.position - player.transform.position).normalized;
            var angle = Vector3.Dot(player.transform.forward * -1, dir);
            var dot = 1 - angle;
            float angleToCheck = (180 - attackData.attackAngle) / 90.0f;
            if (angleToCheck <= dot)
            {
                validColliders.Add(col);
            }
        }
        float staminaCost = specialAttacksData.staminaCost;
        if (specialAttacksData.phases.Count > 1)
        {
            // The total cost is split evenly across phases: a cost of 30 over 3 phases spends 10
            // per call. Stamina is spent even when nothing is hit, and the clamp keeps it between
            // 0 and maxStamina.
            staminaCost = specialAttacksData.staminaCost/specialAttacksData.phases.Count;
        }
        player.curStamina = Mathf.Clamp(player.curStamina - staminaCost,0,player.maxStamina);
        if (validColliders.Count > 0)
        {
            int killCounter = 0;
            bool didHitEnemy = false;

            for (int i = 0; i < validColliders.Count; i++)
            {
                Collider col = validColliders[i];
                Character character = col.gameObject.GetComponent<Character>();
                if (character != null)
                {
                    Vector3 forceDirection = attackData.impactForceDirection;
                    // impactForceDirection is defined in a frame facing the target. The transform
                    // is turned toward the collider to convert it, then restored at once so the
                    // visible rotation does not change.
                    Quaternion prevRot = transform.rotation;
                    transform.LookAt(col.transform);
                    forceDirection = transform.TransformDirection(forceDirection);
                    transform.rotation = prevRot;
                    character.SetHitForce(forceDirection);
                    didHitEnemy = true;
                }


                if (!PlayerValues.BefriendedWyerd)
                {
                    if (CharactersController.Instance.wyerd != null)
                    {
                        Wyerd wyerd = col.GetComponent<Wyerd>();
                        if (wyerd != null)
                        {
                            // Damage uses the fixed attack type 1337 instead of AttackType.
                            wyerd.Damage(attackData.damage, 1337, player);
                            var dir = (wyerd.transform.position - player.transform.position);
                            dir = (dir - Vector3.Project(dir, Vector3.up)).normalized;

                            StartHitEffects(wyerd.transform.position, dir, attackData.enemyHitAudioClipID);
                            didHitEnemy = true;
                        }
                    }
                }
                NPC npc = col.GetComponent<NPC>();
                if (npc != null && npc.isEnemy)
                {
                    npc.Damage(attackData.damage, 1337, player);
                    var dir = (npc.transform.position - player.transform.position).normalized;
                    StartHitEffects(npc.transform.position, dir, attackData.enemyHitAudioClipID);
                    didHitEnemy = true;
                }
                DestructableScript destructableScript = col.GetComponent<DestructableScript>();
                if (destructableScript != null)
                {
                    Vector3 forceDirection = attackData.impactForceDirection;
                    Quaternion prevRot = transform.rotation;
                    transform.LookAt(col.transform);
                    forceDirection = transform.TransformDirection(forceDirection);
                    transform.rotation = prevRot;
                    destructableScript.Explode(forceDirection, 1337);
                    didHitEnemy = true;
                }

                // A collider without an enemy NPC still reaches this check when it has a non-enemy
                // NPC, so a dead non-enemy NPC also raises the count.
                if (npc != null && npc.IsDead())
                {
                    killCounter++;
                }
            }
            AchievementsController.KilledInOneBlow(killCounter, 0);
            // Written only when some collider passed the cone test. Otherwise the previous value
            // stays.
            playerParticleScript.didHitEnemy = didHitEnemy;
        }
        // Shake is applied on every phase, hit or miss, using the phase's own shake values plus
        // the heavy-attack bonus.
        ApplyShake(HeavyShakeAttackTypeValue, attackData.hitShakeValues);

        player.CurrentAttack = Player.AttackType.None;

    }

    /// <summary>
    /// Effects spawn 1.5 units above the target's origin, and blood is moved 0.8 units further
    /// along bloodDir. Blood and audio are skipped when excludeBloodAndAudio is true.
    /// </summary>
    private void StartHitEffects(Vector3 position, Vector3 bloodDir, string enemyHitAudioClipID,
        bool excludeBloodAndAudio = false)
    {
        if (playerParticleScript != null)
        {
            playerParticleScript.SpawnSwordHit(position + (Vector3.up * 1.5f));
            if (!excludeBloodAndAudio)
            {
                playerParticleScript.SpawnBloodHit(position + (Vector3.up * 1.5f) + (bloodDir * 0.8f),
                    bloodDir, 0);
            }
        }

        if (!excludeBloodAndAudio)
        {
            playerAudioController.OnEnemyHit(enemyHitAudioClipID);
        }
    }

    /// <summary>
    /// Copies into a new three-element array so the caller's array is never changed. CopyTo throws
    /// if cameraShakeValues has more than three entries. Only the first value is raised: AttackType
    /// 2 adds 0.04.
    /// </summary>
    protected void ApplyShake(int AttackType, float[] cameraShakeValues)
    {
        var newShakeValues = new float[3];
        cameraShakeValues.CopyTo(newShakeValues,0);
        newShakeValues[0] += AttackType * 0.02f;
        CharactersController.Instance.playerCamera.Shake(newShakeValues);
    }
}
