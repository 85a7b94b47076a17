/*
 * Drives the player character. Each frame Update polls either keyboard and mouse or gamepad input,
 * depending on PlayerValues.ActiveControllerType. The input components added in Start call back
 * into the handlers below, which turn input into movement vectors, animator parameters, combat,
 * use actions or notifications. Most handlers are blocked by gameState.EnableControls, the static
 * isInDialog flag and isMovingOutOfScreen. Weapon choice lives in PlayerValues and is mirrored
 * here by swapping the combat controller component and reparenting the sword on both character
 * models. Awake must set up the camera target and agent before Start, which creates the input
 * components and applies the saved equipment.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Primary player controller.
/// 
/// NOTES:
/// - This component makes use of the Input Manager.
/// </summary>
[AddComponentMenu("Scripts/Character/Player/PlayerMotionScript")]
public class PlayerMotionScript : MonoBehaviour {
    /// <summary>
    /// Name of the notification posted when use or attack input arrives during dialog, or when use
    /// is pressed on a gamepad.
    /// </summary>
    public const string NotificationUseInput = "NotificationUseInput";

    /// <summary>
    /// The three mouse properties read mouseController, which is only created in Start, so reading
    /// them earlier throws a NullReferenceException.
    /// </summary>
    public bool IsMouseDown {
        get { return mouseController.isMouseDown; }
    }

    public bool IsHoldMouseDown {
        get { return mouseController.HoldMouseDown; }
    }

    public bool IsMouseReleased {
        get { return mouseController.isMouseReleased; }
    }

    /// <summary>
    /// World-space direction of travel; Vector3.zero means not moving (see IsMoving), and Update
    /// turns the gamepad player toward it.
    /// </summary>
    public Vector3 MovementVector {
        get { return movementVector; }
        set { movementVector = value; }
    }  

    public bool AllowMovement {
        get { return allowMovement; }
        set { allowMovement = value; }
    }

    public bool IsMovingOutOfScreen {
        get { return isMovingOutOfScreen; }
        set { isMovingOutOfScreen = value; }
    }

    public Vector3 OutOfScreenPosition {
        get { return outOfScreenPosition; }
        set { outOfScreenPosition = value; }
    }

    /// <summary>
    /// Shared by every instance; each input handler stamps it with Time.time.
    /// </summary>
    public static float lastInputTime = 0;
    public static bool isInDialog; //Done to simplify the dialog trigger checks.  Ideally this should be done through notification manager.

    private GameState gameState;
    private Animator anim;
    private PlayerCamera playerCamera;
    private Transform cameraTarget;
    /// <summary>
    /// Local offset of CameraTarget under the player, captured in Awake before any detaching so
    /// FocusOnPlayerRoutine and MoveIntoScreen can restore or subtract it.
    /// </summary>
    private Vector3 originalCameraTargetPos;
    private KeyboardController keyboardController;
    private GamepadController gamepadController;
    private MouseController mouseController;
    private MouseMotionController mouseMotionController;
    private NavMeshAgent agent;
    private PlayerCombatController playerCombatController;

    //PlayerMotionScript Public Members----------------------------------------------------------------
    //---------------------------------------------
    // These members are set in the inspector and are used during runtime.
    //---------------------------------------------

    [Range(0.0f, 1.0f)]
    public float walkRunCrossoverValue = 0.5f; //A value between 0-1 that represents the value of the input at which the character will switch between a walk and a run.

    /// <summary>
    /// Cleared through OnSetMoveState; while false, OnMoveButton leaves movementVector unchanged,
    /// IsIdle returns false and Update skips gamepad turning.
    /// </summary>
    private bool allowMovement = true;

    //---------------------------------------------
    // These members are public, but are technically internal members to this class.
    //---------------------------------------------

    public PierTransformReferences transformReferences;

    private Vector3 movementVector;
    /// <summary>
    /// Keeps ForcedTurnTowards looping until OnKickDone clears it.
    /// </summary>
    private bool forceLook;
    private bool isMovingOutOfScreen;
    private Vector3 outOfScreenPosition;

    /// <summary>
    /// Sword selection remembered at dialog start so OnDialogDone can restore it.
    /// </summary>
    private bool swordSelectionBeforeDialog;

    /// <summary>
    /// Chest being kicked, used by the animation events OnKickedChest and OnKickDone; it stays set
    /// after the kick ends.
    /// </summary>
    private TreasureChest tempChest;

    private Player player;
    private CotDActionSet actionSet;

    /// <summary>
    ///  This method is similar to Start.  The main difference is that this is used for initializing data in this component.
    ///  This method is different than Start in that it is guaranteed to be called before the Start method.  If you need
    ///  a enforce your initialization order you can use this method to do it.
    /// </summary>
    private void Awake() {
        // FindChild searches direct children only; if CameraTarget is missing, the next line
        // throws.
        cameraTarget = transform.FindChild("CameraTarget");
        originalCameraTargetPos = cameraTarget.localPosition;

        // If CharactersController already holds a camera target, this one is detached, moved to
        // that target's world position, and the old object is destroyed. The camera then keeps
        // following from the same spot before this target is registered in its place.
        if (CharactersController.Instance.playerCameraTarget != null) {
            cameraTarget.parent = null;
            cameraTarget.position = CharactersController.Instance.playerCameraTarget.position;

            Destroy(CharactersController.Instance.playerCameraTarget.gameObject);
        }

        CharactersController.Instance.playerCameraTarget = cameraTarget;

        player = GetComponent<Player>();
        agent = GetComponent<NavMeshAgent>();
        // Loaded here and reloaded by OnKeyBindingsChanged, so Update always polls the current
        // bindings.
        actionSet = CotDActionSet.LoadActionSet();
    }

    /// <summary>
    /// This method is called to initialize member fields used in the component.  This is guaranteed to be called after Awake.
    /// </summary>
    private void Start () {
        // Every observer added here is removed in OnDestroy with the same name and handler, so the
        // two lists must change together.
        NotificationCenter.AddObserver(this, "NotificationShowDialog", OnDialogStart);
        NotificationCenter.AddObserver(this, "NotificationDialogDone", OnDialogDone);
        NotificationCenter.AddObserver(this, "NotificationItemPickUp", OnItemPickUp);
        NotificationCenter.AddObserver(this, "PlayerSwordSelectedChanged", OnWeaponSet);
        NotificationCenter.AddObserver(this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);

        gameState = GameState.Instance;
        playerCamera = CharactersController.Instance.playerCamera;
        // A default controller is added so playerCombatController is never null. EquipPlough and
        // SetWeapon below each destroy it and add a replacement; Destroy is deferred to the end of
        // the frame, so several may briefly coexist.
        playerCombatController = gameObject.AddComponent<PlayerUnarmedController>();

        // anim must be assigned before the equipment calls at the end of Start, which all touch
        // the animator. OnEnable runs before Start, which is why the idle routine null-checks
        // anim.
        anim = GetComponent<Animator>();

        // Only the gamepad gets Move and Attack. Keyboard-and-mouse movement and attacks come
        // through the mouse controller's MouseMove and Attack callbacks, which route to
        // mouseMotionController.
        gamepadController = gameObject.AddComponent<GamepadController>();
        gamepadController.Move = OnMoveButton;
        gamepadController.Attack = OnAttackButton;
        gamepadController.StrongAttack = OnStrongAttackButton;
        gamepadController.Use = OnUseButton;
        gamepadController.Pause = OnPauseButton;
        gamepadController.Navigation = OnNavigationButton;

        keyboardController = gameObject.AddComponent<KeyboardController>();
        keyboardController.Use = OnUseButton;
        keyboardController.Pause = OnPauseButton;
        keyboardController.Navigation = OnNavigationButton;

        mouseController = gameObject.AddComponent<MouseController>();
        mouseController.MouseMove = OnMouseMoveButton;
        mouseController.Attack = OnMouseAttackButton;
        mouseController.StrongAttack = OnStrongAttackButton;
        mouseController.Use = OnUseButton;
        mouseController.Pause = OnPauseButton;
        mouseController.Navigation = OnNavigationButton;

        // Fetched rather than added, so it must already be on the object; OnDestroy therefore
        // leaves it in place.
        mouseMotionController = GetComponent<MouseMotionController>();

        // Applies the saved state. SetWeapon runs with instant true, so the sword snaps to hand or
        // body without the equip animation.
        SetArmorEquipped(PlayerValues.IsArmorEquipped);
        EquipPlough(false);
        SetWeapon(PlayerValues.IsSwordSelected, true);
        EnableSword(PlayerValues.IsSwordFound);
    }

    void OnKeyBindingsChanged(Notification obj) {
        actionSet = CotDActionSet.LoadActionSet();
    }

    /// <summary>
    /// Swaps the Animator avatar and activates exactly one of the two model roots. Other methods
    /// update both models alike, so either can be shown.
    /// </summary>
    public void SetArmorEquipped(bool equipped) {
        if (equipped) {
            anim.avatar = transformReferences.pier_armor.avatar;
        } else {
            anim.avatar = transformReferences.pier_normal.avatar;
        }

        transformReferences.pier_armor.root.gameObject.SetActive(equipped);
        transformReferences.pier_normal.root.gameObject.SetActive(!equipped);
    }

    void OnEnable() {
        // Runs from OnEnable, so it restarts whenever the component is enabled again.
        StartCoroutine(UpdateRandomIdleRoutine());
    }

    private IEnumerator UpdateRandomIdleRoutine() {
        while (gameObject.activeSelf) {
            // Random.Range with ints excludes the upper bound, so this yields 1 or 2.
            int randomFidget = UnityEngine.Random.Range(1, 3);

            // With an animator and no dialog, a fidget is requested and the loop waits 10 s;
            // otherwise it checks again after 2 s. The loop ends once the object is inactive.
            if (anim != null && !isInDialog) {
                anim.SetInteger(AnimatorHashes.fidgetHash, randomFidget);
                yield return new WaitForSeconds(10.0f);
            } else {
                yield return new WaitForSeconds(2.0f);
            }            
        }
    }

    private void OnItemPickUp(Notification obj) {
        // Clears any pending click target before stopping so mouseMotionController does not resume
        // the walk.
        mouseMotionController.ResetMouseTarget();
        StopMoving();
    }

    private void OnNavigationButton(bool show) {
        // Ignored during scripted screen exits or when controls are disabled; the "show" key
        // carries the button state to the listener.
        if (isMovingOutOfScreen || !gameState.EnableControls) return;
        Hashtable info = new Hashtable();
        info["show"] = show;
        NotificationCenter.PostNotification("NotificationShowWorldMap", this, info);
    }

    private void OnPauseButton(bool paused) {
        if (isMovingOutOfScreen || !gameState.EnableControls) return;
        Hashtable info = new Hashtable();
        info["show"] = paused;
        NotificationCenter.PostNotification("NotificationShowPausePanel", this, info);
    }


	void Update () {

        // Mass is 1000 while idle or attacking and 1 otherwise, so other rigidbodies push the
        // player far less while standing or swinging.
        gameObject.rigidbody.mass = (IsIdle() || IsAttacking()) ? 1000 : 1;

        // Only the active scheme is polled. Gamepad turning is applied here every frame from
        // movementVector, whereas keyboard-and-mouse turning goes through mouseMotionController.
        if (PlayerValues.ActiveControllerType == ControllerType.KeyboardMouse) {
            keyboardController.UpdateInput(actionSet);
            mouseController.UpdateInput(actionSet);
            mouseMotionController.UpdateMouseMotion();
        } else {
            gamepadController.UpdateInput(actionSet);

            if (allowMovement && movementVector != Vector3.zero) {
                TurnTowards(movementVector);
            }
        }

        if (!isInDialog) {
            // Combat state is frozen during dialog.
            playerCombatController.UpdateAttackState();
        }

        bool pressedSwitchWeapon = actionSet.SwitchWeapon.WasPressed;
        // The Insert shortcut works only in the editor or development builds. Before toggling it
        // also grants the sword and armor.
        bool debugSwitchWeapon = (Application.isEditor || Debug.isDebugBuild) && Input.GetKeyDown(KeyCode.Insert);
        if (pressedSwitchWeapon || debugSwitchWeapon) {
            //Hack for finding the weapon in the tutorial.
            if (debugSwitchWeapon) {
                EnableSword(true);
                PlayerValues.IsSwordFound = true;
                PlayerValues.IsArmorEquipped = true;
            }
            // Toggles between fists and sword through PlayerValues.
            if (PlayerValues.IsSwordSelected) {
                PlayerValues.AttemptToSelectFists(false);
            } else {
                PlayerValues.AttemptToSelectSword(false);
            }                          
        }

        if (IsMovingOutOfScreen) {
            // Arrival is checked every frame as well as from the input handlers, so the exit ends
            // even without input.
            MoveOutOfScreenRoutine();
        }
    }	
    
    public void KickChestOpen(TreasureChest chest) {
        // Controls stay disabled until the OnKickDone animation event re-enables them.
        gameState.EnableControls = false;
        Vector3 direction = (chest.transform.position - transform.position).normalized;
        // Flattening keeps the turn horizontal, so the character does not tilt toward a chest
        // above or below it.
        direction.y = 0;
        StartCoroutine(ForcedTurnTowards(direction));
        if (anim != null) {            
            anim.SetBool("kickChest", true);
            anim.SetBool(AnimatorHashes.runHash, false);
            tempChest = chest;
        }
    }

    /// <summary>
    /// Calls TurnTowards once per frame until forceLook is cleared. On keyboard and mouse this only
    /// updates mouseMotionController's target rotation.
    /// </summary>
    private IEnumerator ForcedTurnTowards(Vector3 direction) {
        forceLook = true;
        while (forceLook) {
            TurnTowards(direction);
            yield return 0;
        }
    }

    // Called from animation.  A damage opportunity for the chest.
    public void OnKickedChest() {
        if (tempChest != null) {
            tempChest.OpenChest();
        }
    }

    /// <summary>
    /// Called from the animation.
    /// </summary>
    public void OnKickDone() {
        // Resets the kick flag, ends the forced turn and restores controls before letting the
        // chest continue its mission step.
        anim.SetBool("kickChest", false);
        forceLook = false;
        gameState.EnableControls = true;
        if (tempChest != null) {
            tempChest.ChestMissionContinueTrigger();
        }
    }

    private void OnWeaponSet(Notification notification) {
        // Reads the already-updated PlayerValues rather than the notification, and uses the
        // non-instant path so the equip animation parameter is set.
        this.SetWeapon(PlayerValues.IsSwordSelected, false);
        EnableSword(PlayerValues.IsSwordFound);
    }

    void OnDestroy() {  
        NotificationCenter.RemoveObserver(this, "NotificationShowDialog", OnDialogStart);
        NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
        NotificationCenter.RemoveObserver(this, "NotificationItemPickUp", OnItemPickUp);
        NotificationCenter.RemoveObserver(this, "PlayerSwordSelectedChanged", OnWeaponSet);
        NotificationCenter.RemoveObserver(this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);

        // Only the three input components added in Start are destroyed here.
        GameObject.Destroy(gamepadController);
        GameObject.Destroy(keyboardController);
        GameObject.Destroy(mouseController);
    }

    private void OnDialogStart(Notification notification) {
        if (anim != null) {
            // Conversation value 1 starts the talking pose; a fidget value of -1 cancels any idle
            // fidget.
            anim.SetInteger(AnimatorHashes.conversationAnimationHash, 1);
            anim.SetInteger(AnimatorHashes.fidgetHash, -1);
        }          

        // Deselect the sword so the player doesn't stand around awkwardly during conversations.
        //
        if (PlayerValues.IsSwordFound) {
            // The selection is recorded only when the sword has been found, so OnDialogDone
            // restores only in that case.
            swordSelectionBeforeDialog = PlayerValues.IsSwordSelected;
            if (PlayerValues.IsSwordSelected) {
                PlayerValues.AttemptToSelectFists(true);
            }
        }
    }

    private void OnDialogDone(Notification notification) {
        if (anim != null) {
            // A value of -1 ends the conversation pose.
            anim.SetInteger(AnimatorHashes.conversationAnimationHash, -1);
        }

        // Select the sword back.
        //
        if (PlayerValues.IsSwordFound) {
            if (swordSelectionBeforeDialog) {
                PlayerValues.AttemptToSelectSword(true);
            }
            // Reset so the next dialog records its own state.
            swordSelectionBeforeDialog = false;
        }
    }

    private void OnTeleport() {
        // Warps the agent to wherever the transform now is so the NavMeshAgent matches a position
        // set elsewhere. It then clears the mouse target and stops.
        agent.Warp(transform.position);
        mouseMotionController.ResetMouseTarget();
        StopMoving();

        // Looked up again rather than using the cached field; nextPosChangeInstant makes the
        // camera jump instead of easing.
        PlayerCamera playerCamera = CharactersController.Instance.playerCamera;
        if (playerCamera != null) {
            playerCamera.nextPosChangeInstant = true;
        }
    }

    private void OnDoneSwitching(int expectedValue) {
        // Clears the equipping parameter only if it still holds the expected value (1 for
        // equipping, 2 for putting away, as set in SetWeapon). For example, SetWeapon(true, false)
        // sets 1; if SetWeapon(false, false) then sets 2 before OnDoneSwitching(1) arrives, the 2
        // is kept.
        if (anim.GetInteger(AnimatorHashes.equippingHash) == expectedValue) {
            anim.SetInteger(AnimatorHashes.equippingHash, 0);
        }
    }

    private void OnSetSwordParent(bool isSwordEquipped) {
        // Both models are moved identically. In hand the sword sits at zero offset with a fixed
        // rotation; otherwise it goes on the body at a fixed offset and rotation.
        if (isSwordEquipped) {
            transformReferences.pier_armor.sword.parent = transformReferences.pier_armor.swordHand;
            transformReferences.pier_armor.sword.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 90f, 0f));
            transformReferences.pier_armor.sword.transform.localPosition = Vector3.zero;

            transformReferences.pier_normal.sword.parent = transformReferences.pier_normal.swordHand;
            transformReferences.pier_normal.sword.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 90f, 0f));
            transformReferences.pier_normal.sword.transform.localPosition = Vector3.zero;
        } else {
            transformReferences.pier_armor.sword.parent = transformReferences.pier_armor.swordBody;
            transformReferences.pier_armor.sword.transform.localRotation = Quaternion.Euler(new Vector3(-9.274261f, -87.68896f, -28.56857f));
            transformReferences.pier_armor.sword.transform.localPosition = new Vector3(-0.488164f, -0.1786943f, -0.08738527f);

            transformReferences.pier_normal.sword.parent = transformReferences.pier_normal.swordBody;
            transformReferences.pier_normal.sword.transform.localRotation = Quaternion.Euler(new Vector3(-9.274261f, -87.68896f, -28.56857f));
            transformReferences.pier_normal.sword.transform.localPosition = new Vector3(-0.488164f, -0.1786943f, -0.08738527f);
        }

        // Assigning Transform.parent keeps world scale, which changes localScale, so local scale
        // is set again after reparenting.
        transformReferences.pier_armor.sword.transform.localScale = new Vector3(75.0f, 75.0f, 75.0f);
        transformReferences.pier_normal.sword.transform.localScale = new Vector3(75.0f, 75.0f, 75.0f);
    }

    public bool IsIdle() {
        // The walk flag is not consulted, so a walking player with movement allowed counts as
        // idle.
        return !anim.GetBool(AnimatorHashes.runHash) &&
            !this.IsAttacking() &&
            allowMovement;
    }

    public bool IsArmed() {
        return anim.GetBool(AnimatorHashes.armedHash);
    }

    public bool IsMoving() {
        return movementVector != Vector3.zero;
    }

    public bool IsRunning() {
        // Compares the current state of animator layer 0 with the run-state hashes listed.
        AnimatorStateInfo animatorState = anim.GetCurrentAnimatorStateInfo(0);
        return animatorState.nameHash == AnimatorHashes.baseLayerUnarmedRunHash ||
            animatorState.nameHash == -1 ||
            animatorState.nameHash == AnimatorHashes.baseLayerSwordRunHash;
    }

    public bool IsAttacking() {
        // True if any of the three attack parameters is set, including a heavy-attack count above
        // zero.
        return anim.GetBool(AnimatorHashes.attackHash) ||
            anim.GetBool(AnimatorHashes.holdingAttackHash) ||
            anim.GetInteger(AnimatorHashes.heavyAttackHash) > 0;
    }

    public bool IsHolding() {
        return anim.GetBool(AnimatorHashes.holdingAttackHash);
    }

    public bool IsPosing() {        
        // Hashes are computed from state names on every call. Posing covers the first 60% of
        // Attack_04.Hold, the first 50% of Attack_4.Hold and all of the heavy attack. For example,
        // normalizedTime 0.55 counts in Attack_04.Hold but not in Attack_4.Hold. TurnTowards
        // refuses to rotate while this is true.
        AnimatorStateInfo animatorState = anim.GetCurrentAnimatorStateInfo(0);
        int hashAttack4Hold = Animator.StringToHash("Attack_4.Hold");
        int hashAttack04Hold = Animator.StringToHash("Attack_04.Hold");
        int hashHeavy = Animator.StringToHash("Sword_Heavy.Heavy_Attack");
        float time = animatorState.normalizedTime;
        if (animatorState.nameHash == hashAttack04Hold && time < 0.6f
            || animatorState.nameHash == hashAttack4Hold && time < 0.5f
            || animatorState.nameHash == hashHeavy) {
            return true;
        }    
        return false;
    }

    public bool IsTalking() {
        return isInDialog;
    }

    public Vector3 GetMousePosition() {
        return this.mouseController.currentMousePosition;
    }

    public void StartRunning() {
        // Run and walk are kept mutually exclusive; fidget -1 cancels any idle fidget.
        anim.SetBool(AnimatorHashes.runHash, true);
        anim.SetBool(AnimatorHashes.walkHash, false);
        anim.SetInteger(AnimatorHashes.fidgetHash, -1);
    }

    public void StartWalking() {
        anim.SetBool(AnimatorHashes.walkHash, true);
        anim.SetBool(AnimatorHashes.runHash, false);
        anim.SetInteger(AnimatorHashes.fidgetHash, -1);
    }

    public void StopMoving() {
        // Clears the direction, both locomotion flags and any navigation. Because it uses anim and
        // mouseMotionController, it needs Start to have run.
        movementVector = Vector3.zero;
        anim.SetBool(AnimatorHashes.runHash, false);
        anim.SetBool(AnimatorHashes.walkHash, false);
        mouseMotionController.StopNavigation();
    }

    public void DoCombatAttack() {
        // Cancels any pending equip transition and snaps the sword to match the current selection
        // before the combat controller handles the attack.
        anim.SetInteger(AnimatorHashes.equippingHash, -1);
        anim.SetInteger(AnimatorHashes.fidgetHash, -1);
        this.OnSetSwordParent(PlayerValues.IsSwordSelected);
        this.playerCombatController.OnAttackButton();        
    }

    public void SetWeapon(bool enabled, bool instant)
    {
        // The combat controller is replaced rather than reconfigured, so sword and unarmed logic
        // live in separate components.
        if (playerCombatController != null) {
            // Stop the player from attacking.
            Destroy(playerCombatController);
        }

        anim.SetBool(AnimatorHashes.armedHash, enabled);

        if (instant)
        {
            // The instant path sets IsSwordSelected only when enabling, and reparents the sword
            // immediately.
            if (enabled) {
                PlayerValues.IsSwordSelected = true;
            }
            this.OnSetSwordParent(enabled);
        }
        else
        {
            // The non-instant path hands the transition to the animator: 1 means draw the sword, 2
            // means put it away.
            int val = enabled ? 1 : 2;
            anim.SetInteger(AnimatorHashes.equippingHash, val);
        }

        if (enabled) {
            playerCombatController = gameObject.AddComponent<PlayerSwordController>();
        } else {
            playerCombatController = gameObject.AddComponent<PlayerUnarmedController>();
        }

        anim.SetInteger(AnimatorHashes.fidgetHash, -1);
    }

    public void EquipPlough(bool enabled) {
        if (playerCombatController != null) {
            // Stop the player from attacking.
            Destroy(playerCombatController);
        }

        // Plough references are optional and null-checked; sword references are assumed present.
        if (transformReferences.pier_armor.plough != null) {
          transformReferences.pier_armor.plough.gameObject.SetActive(enabled);
        }
        if (transformReferences.pier_normal.plough != null) {
            transformReferences.pier_normal.plough.gameObject.SetActive(enabled);
        }

        // The plough reuses the sword combat controller and the armed flag.
        if (enabled) {
            playerCombatController = gameObject.AddComponent<PlayerSwordController>();
        } else {
            playerCombatController = gameObject.AddComponent<PlayerUnarmedController>();
        }

        anim.SetBool(AnimatorHashes.armedHash, enabled);    
     }

    public void EnableSword(bool enabled) {
        // Changes visibility only, on both models; selection and parenting are untouched.
        transformReferences.pier_armor.sword.gameObject.SetActive(enabled);
        transformReferences.pier_normal.sword.gameObject.SetActive(enabled);
    }

    public void TurnTowards(Vector3 movementVector) {
        // No turn while posing or with a zero vector, because LookRotation needs a direction.
        if (this.IsPosing() || movementVector == Vector3.zero) {
            return;
        }
        Quaternion from = this.transform.rotation;
        Quaternion to = Quaternion.LookRotation(movementVector);

        if (PlayerValues.ActiveControllerType == ControllerType.KeyboardMouse) {
            // On keyboard and mouse, rotation is delegated to mouseMotionController and only the
            // target is passed on.
            mouseMotionController.SetTargetRotation(to);
        } else {
            // The slerp factor is deltaTime times the rate. At 60 fps with rate 20 that is about
            // 0.33, closing a third of the remaining angle each frame. While attacking the
            // player's controllerRotateSpeed is used, and dialog overrides both with 5.
            float lookRate = 20.0f;

            if (this.IsAttacking() && player != null) {
                lookRate = player.data.controllerRotateSpeed;
            }
                                
            if (isInDialog) {
                lookRate = 5;
            }

            float lookSpeed = Time.deltaTime * lookRate;
            this.transform.rotation = Quaternion.Slerp(from, to, lookSpeed);
        
            //Calculate the degrees of rotation.
            float angle = Vector3.Angle(from * this.transform.forward, to * this.transform.forward);

            //Determine left or right rotation.
            if (Vector3.Cross((from * this.transform.forward), (to * this.transform.forward)).y < 0) {
                angle = -angle;
            }

            SetAnimationRotationIntensity(angle, anim);
        }
    }

    public void MoveOutOfScreen(Vector3 destination) {
        // A zero destination falls back to transform.forward.
        if (destination == Vector3.zero) {
            destination = transform.forward;
        }

        isMovingOutOfScreen = true;
        outOfScreenPosition = destination;

        // Detaching the camera target leaves the camera where it is while the character runs away.
        cameraTarget.parent = null;
        movementVector = outOfScreenPosition;
        StartRunning();

        // Used as the exit target for the gamepad path in OnMoveButton and for the mouse target in
        // MouseMove.
        mouseMotionController.MoveOutOfScreen();
    }

    public void MoveOutOfScreenRoutine() {
        // Only the XZ plane is compared, so height differences do not block arrival. For example,
        // from (0,0,0) to (1,0,1) is 1.41 and the move continues; from (0.2,0,0.2) the distance is
        // 1.13 and the exit ends.
        Vector2 currentPosition = new Vector2(this.transform.position.x, this.transform.position.z);
        Vector2 desiredPosition = new Vector2(outOfScreenPosition.x, outOfScreenPosition.z);
        if (Vector2.Distance(currentPosition, desiredPosition) < 1.3f) {
            // On arrival the camera eases back, the mode ends and movement stops.
            StartCoroutine(this.FocusOnPlayerRoutine());
            isMovingOutOfScreen = false;
            mouseMotionController.ResetMouseTarget();
            StopMoving();
        }

        anim.SetBool(AnimatorHashes.runHash, true);
    }

    public void OnStartLoadingScene() {
        this.mouseMotionController.OnStartLoadingScene();
    }

    public void MoveIntoScreen() {
        isMovingOutOfScreen = true;
        // Subtracting the camera target's original local offset gives the player position that
        // would sit under the current camera spot. For example, a camera target at (10,2,7) with
        // offset (0,2,-3) gives (10,0,10).
        outOfScreenPosition = cameraTarget.position - originalCameraTargetPos;
        cameraTarget.parent = null;

        mouseMotionController.MoveIntoScreen();
    }

    public void OnSetMoveState(bool enabled) {
        allowMovement = enabled;
    }

    public void StartCamera() {
        StartCoroutine(this.FocusOnPlayerRoutine());
    }

    /// <summary>
    /// Over 0.5 s the detached camera target is lerped from where it was to the player's position
    /// plus the original offset. Vector3.Lerp clamps t, so overshooting on the last frame still
    /// lands on the end point. Afterwards it is reparented and its local offset restored.
    /// </summary>
    private IEnumerator FocusOnPlayerRoutine() {
        Vector3 startPosition = cameraTarget.position;

        float time = 0.0f;
        float endTime = 0.5f;
        while (time < endTime) {
            time += Time.deltaTime;
            cameraTarget.position = Vector3.Lerp(startPosition, this.transform.position + originalCameraTargetPos, time / endTime);
            yield return null;
        }

        cameraTarget.parent = this.transform;
        cameraTarget.position = Vector3.zero;
        cameraTarget.localPosition = originalCameraTargetPos;
        yield return null;
    }

    private void OnMouseMoveButton(GameObject target = null) {
        // Mouse-button movement goes straight to mouseMotionController.
        this.mouseMotionController.StartMouseMove(target);	
    }

    public void MouseMove(GameObject target = null) {
        lastInputTime = Time.time;

        // Dialog pressed.
        if (PlayerValues.ActiveControllerType == ControllerType.KeyboardMouse && this.IsTalking() && mouseController.IsMouseDown(KeyCode.Mouse0)) {
            NotificationCenter.PostNotification(NotificationUseInput, this);
            return;
        }

        if (isMovingOutOfScreen) {
            MoveOutOfScreenRoutine();

            // While exiting, the mouse target is pinned to the exit point so player clicks cannot
            // redirect it.
            if (PlayerValues.ActiveControllerType == ControllerType.KeyboardMouse) {
                mouseMotionController.SetMouseTarget(outOfScreenPosition);
            }
        } else if (!gameState.EnableControls || this.IsTalking()) {
            mouseMotionController.ResetMouseTarget();
            this.StopMoving();
        } else {
            lastInputTime = Time.time;
            // Movement is blocked while attacking or holding an attack so clicks do not interrupt
            // swings.
            if (allowMovement && !this.IsAttacking() && !this.IsHolding()) {
                mouseMotionController.Move(target);
            }
        }
	}

    public void OnMoveButton(float forwardInput, float strafeInput) {
        if (isMovingOutOfScreen) {
            MoveOutOfScreenRoutine();
            // Gamepad movement during an exit steers horizontally toward the exit point instead of
            // reading the sticks.
            movementVector = outOfScreenPosition - transform.position;
            movementVector.y = 0;
        } else if (!gameState.EnableControls || this.IsTalking()) {
            this.StopMoving();
        } else {
            float arcAngle = 0;

            // Uses the current angle of the camera to get the arc angle to move the character forward.
            if (playerCamera) {
                // Rotating the input by the camera's yaw makes stick-forward mean camera-forward.
                arcAngle = playerCamera.transform.eulerAngles.y;
            }


            if (forwardInput != 0 || strafeInput != 0) {
                lastInputTime = Time.time;
                if (allowMovement) {
                    Vector3 moveVector = new Vector3(strafeInput, 0f, forwardInput);
                    // Magnitude is taken before normalizing. With the default crossover 0.5, input
                    // (0.3 strafe, 0.4 forward) has magnitude 0.5, which is not greater, so the
                    // player walks; forward 0.6 runs. A full diagonal of 1.41 runs and is
                    // normalized to unit direction.
                    float magnitude = moveVector.magnitude;

                    movementVector = Quaternion.Euler(0f, arcAngle, 0f) * moveVector;
                    movementVector.Normalize();

                    //Find out if we should walk or run
                    if (magnitude > walkRunCrossoverValue) {
                        this.StartRunning();
                    } else {
                        this.StartWalking();
                    }

                    anim.SetInteger(AnimatorHashes.fidgetHash, -1);
                }
            } else {
                movementVector = Vector3.zero;

                //set the animator to idle if no keys are pressed
                anim.SetBool(AnimatorHashes.walkHash, false);
                anim.SetBool(AnimatorHashes.runHash, false);

                // With no stick input the NavMeshAgent is also stopped so no leftover path keeps
                // moving the player.
                agent.Stop();
            }
        }
    }

    private void OnMouseAttackButton(GameObject target = null, bool forceAttack = false) {
        lastInputTime = Time.time;
        // Attack pressed
        if (this.IsTalking()) {
            NotificationCenter.PostNotification(NotificationUseInput, this);
            return;
        }
        if (!gameState.EnableControls || isMovingOutOfScreen || this.IsTalking()) return;
        
        // The click target, cursor position and forceAttack flag are passed to
        // mouseMotionController.
        mouseMotionController.Attack(target, this.mouseController.currentMousePosition, forceAttack);       
	}

    private void OnAttackButton(GameObject target = null, bool forceAttack = false) {
        lastInputTime = Time.time;

        // Attack pressed
        if (!gameState.EnableControls || isMovingOutOfScreen || this.IsTalking()) return;  
        
        // Gamepad attacks go straight to the combat controller through DoCombatAttack.
        this.DoCombatAttack();        
    }


    private void OnStrongAttackButton(GameObject target = null) {
        lastInputTime = Time.time;

        // Special pressed        
        if (!gameState.EnableControls || isMovingOutOfScreen || this.IsTalking()) return;

        // Checks run in order: controls, a selected special, stamina (playing a low-stamina sound
        // on failure), then purchase.
        if (player.SelectedPrimarySpecialAttack == null) {
            return;
        }

        if (player.curStamina < player.SelectedPrimarySpecialAttack.staminaCost) {
            AudioController.Play("PlayerLowStamina");
            return;
        }

        int sword = PlayerValues.IsSwordSelected ? 1 : 0;
        int specialID = -1;
        if (PlayerValues.IsSwordSelected) {
            specialID = PlayerValues.SelectedSpecialSwordAttack;
        } else {
            specialID = PlayerValues.SelectedSpecialFistAttack;
        }

        // Fist specials use their own ID as the purchase index and sword specials are offset by 4.
        // Sword special 2 checks index 6; fist special 2 checks index 2.
        if (!PlayerValues.IsSpecialBought(specialID + sword * 4)) {
            return;
        }
    
        // Always play the special attacks!
        StopMoving();

        // On keyboard and mouse the player first faces the cursor so the special attack aims
        // there.
        if (PlayerValues.ActiveControllerType == ControllerType.KeyboardMouse) {
            mouseMotionController.SetMouseTarget(mouseController.currentMousePosition);
            mouseMotionController.RotateToMouseTarget();
        }

        playerCombatController.OnStrongAttackButton();
    }

    private void OnUseButton(GameObject target = null) {
        lastInputTime = Time.time;

        // Dialog pressed.
        if (this.IsTalking()) {
            NotificationCenter.PostNotification(NotificationUseInput, this);
            return;
        }

        // Use pressed
        if (!gameState.EnableControls || isMovingOutOfScreen) {
            return;
        }

        // On gamepad, use is broadcast for listeners to handle; only keyboard and mouse hand the
        // cursor position to mouseMotionController.
        if (PlayerValues.ActiveControllerType != ControllerType.KeyboardMouse) {
            NotificationCenter.PostNotification(NotificationUseInput, this);
            return;
        }

        mouseMotionController.Use(target, this.mouseController.currentMousePosition);        
        
    }


    public static void SetAnimationRotationIntensity(float angle, Animator animator) {
    }

    public void WarpAgentToPosition(Vector3 newPos) {        
        // Moves the NavMeshAgent straight to the position without pathing.
        agent.Warp(newPos);
    }
}
