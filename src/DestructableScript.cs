/*
 * Turns a barrel or crate into a breakable object. Start picks the intact model, adds a
 * highlighter and subscribes to mouse and cursor notifications. A per-frame coroutine then
 * switches the highlight from the flags those handlers and the trigger set. Explode breaks the
 * object: it gives each child of the intact model a physics body, pushes the pieces apart, moves
 * them to the Destructables layer and may drop coins. Trigger enter and exit, Explode and
 * OnDestroy post add or remove notifications carrying the special-only flag. A looted record keyed
 * by a hash of UniqueName keeps an already looted object from dropping loot again.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DestructableScript : MonoBehaviour
{
    /// <summary>
    /// Start sets this to whichever of normalCrate or normalBarrel is assigned, and the crate wins
    /// when both are. AddRigidbodiesToParts reads its children, so Explode needs one of the two
    /// set.
    /// </summary>
    private GameObject activeDestructable;

    [HideInInspector]
    public bool isBroken;
    [HideInInspector]
    public List<Rigidbody> rigidbodies;

    private NavMeshObstacle navMeshObstacle;
    public GameObject mouseCollider;
    public GameObject normalBarrel;
    public GameObject normalCrate;

    public Transform highlightTransform;
    public Transform explodeTransform;

    public float explodeForce = 10f;
    public string lootIdentifier = "Crate";
    public float ragdollSleepTime = 3f;
    public Color highlighterColor = Color.white;
    public string triggerObjectNameHighlighter = "Pier";
    public string UniqueName = string.Empty;

    /// <summary>
    /// Hashes UniqueName with MD5 and Base64-encodes the 16 bytes, giving a 24-character key for
    /// the looted-object record. An empty name is only logged and is still hashed, so Start checks
    /// the name before it uses this key.
    /// </summary>
    private string UniqueIdentifier
    {
        get
        {
            if (string.IsNullOrEmpty(UniqueName))
            {
                Debug.LogError("No unique name has been set for a treasurechest!");
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(UniqueName));
                return Convert.ToBase64String(hash);
            }
        }
    }

    private HighlightingSystem.Highlighter highlighter;

    private bool mouseOver = false;
    private bool mouseDisabled = false;
    private bool objectInTrigger = false;

    public bool canOnlyGetHitBySpecialAttacks = false;

    void Start()
    {
        // If both models are set, both are activated, and the crate, checked second, becomes
        // activeDestructable.
        if (normalBarrel != null)
        {
            normalBarrel.SetActive(true);
            activeDestructable = normalBarrel;
        }
        if (normalCrate != null)
        {
            normalCrate.SetActive(true);
            activeDestructable = normalCrate;
        }
        // The exploded version is hidden only when a highlight transform also exists, the same
        // condition under which Explode swaps the two.
        if (explodeTransform != null && highlightTransform != null)
        {
            explodeTransform.gameObject.SetActive(false);
        }
        // The highlighter goes on the highlight transform's object when there is one, otherwise on
        // this object. HighlighterCheckRunner overrides ConstantOn from the next frame on.
        if (highlightTransform != null)
        {
            highlighter = highlightTransform.gameObject.AddComponent<HighlightingSystem.Highlighter>();
            highlighter.SeeThroughOff();
            highlighter.ConstantOn();
        }
        else
        {
            highlighter = gameObject.AddComponent<HighlightingSystem.Highlighter>();
            highlighter.SeeThroughOff();
            highlighter.ConstantOn();
        }

        NotificationCenter.AddObserver(this, "NotificationOnMouseHit", OnMouseHitHighlightCheck);
        NotificationCenter.AddObserver(this, "NotificationOnCursorInvisible", OnCursorVisibility);

        StartCoroutine(HighlighterCheckRunner());

        // The first if should not trigger.... only so CTD in this case is not happening
        if (!string.IsNullOrEmpty(UniqueName) && PlayerValues.IsObjectLooted(UniqueIdentifier))
        {
            // Clearing the loot identifier makes Explode skip DropLoot for an object already
            // recorded as looted.
            lootIdentifier = string.Empty;
        }

        // May be null; Explode disables the obstacle only when one is found.
        navMeshObstacle = GetComponent<NavMeshObstacle>();
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationOnMouseHit", OnMouseHitHighlightCheck);
        NotificationCenter.RemoveObserver(this, "NotificationOnCursorInvisible", OnCursorVisibility);

        // This is posted on every destroy, even if the object never entered a trigger or Explode
        // already posted it. Listeners get the same specialOnly payload as with the add
        // notification.
        Hashtable data = new Hashtable();
        data["specialOnly"] = canOnlyGetHitBySpecialAttacks;
        NotificationCenter.PostNotification("NotificationRemoveDestructableClose", this, data);
    }

    IEnumerator WaitForSleepRoutine(float maxTime)
    {
        float startTime = Time.time;
        // Yields one frame at a time until more than maxTime seconds of scaled time have passed,
        // then ends with no further action.
        while (Time.time - startTime <= maxTime)
        {
            yield return null;
        }
    }

    void DisableRigidbody()
    {
        foreach (Rigidbody rb in rigidbodies)
        {
            rb.useGravity = false;
            rb.isKinematic = true;
            rb.collider.enabled = false;
        }
        Collider[] colliders = GetComponents<Collider>();
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }
        ChangeLayer(transform);
    }

    void AddRigidbodiesToParts()
    {
        // The list is rebuilt on every call. Children without a collider get a BoxCollider,
        // existing bodies are reused, and all are left kinematic until Explode releases them.
        rigidbodies = new List<Rigidbody>();
        int childCount = activeDestructable.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = activeDestructable.transform.GetChild(i);
            Collider collider = child.gameObject.GetComponent<Collider>();
            if (collider == null)
            {
                child.gameObject.AddComponent<BoxCollider>();
            }
            Rigidbody rb = child.gameObject.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = child.gameObject.AddComponent<Rigidbody>();
            }
            rb.isKinematic = true;
            rigidbodies.Add(rb);
        }
    }

    public void Explode(Vector3 impactForce, int AttackType)
    {
        // When the object is special-only, attacks of type 4 or lower only play the invulnerable
        // impact sound. Nothing else changes and the object stays intact.
        if (canOnlyGetHitBySpecialAttacks && AttackType <= 4)
        {
            if (normalBarrel != null)
            {
                AudioController.Play("BarrelImpactInvulnerable");
            }
            else if (normalCrate != null)
            {
                AudioController.Play("BarrelImpactInvulnerable");
            }
            return;
        }
        // Tells listeners the object is no longer a nearby destructable before it breaks.
        Hashtable data = new Hashtable();
        data["specialOnly"] = canOnlyGetHitBySpecialAttacks;
        NotificationCenter.PostNotification("NotificationRemoveDestructableClose", this, data);

        // Setting this ends HighlighterCheckRunner on its next frame, which switches the highlight
        // off.
        isBroken = true;

        // Swaps to the exploded version only when both transforms are set, the same condition
        // Start used to hide it.
        if (explodeTransform != null && highlightTransform != null)
        {
            explodeTransform.gameObject.SetActive(true);
            highlightTransform.gameObject.SetActive(false);
        }

        AddRigidbodiesToParts();

        if (normalBarrel != null)
        {
            AudioController.Play("BarrelImpact");
        }
        else if (normalCrate != null)
        {
            AudioController.Play("CrateImpact");
        }
        // kinematic => gets influenced by physics simulation or not
        foreach (Rigidbody rb in rigidbodies)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
            // Each piece's mass is set to 50 before the forces are applied, so the resulting speed
            // does not depend on the mass set in the prefab.
            rb.mass = 50;
            // With the default explodeForce of 10, the push along the impact direction is 10 × 100
            // × 2.15 = 2150 whatever impactForce's length. The explosion adds 10 × 200 = 2000 from
            // this object's position, with radius 2 and no upward modifier.
            rb.AddForce(impactForce.normalized * explodeForce * 100f * 2.15f);
            rb.AddExplosionForce(explodeForce * 200f, transform.position, 2f, 0f);
        }

        // Only the colliders on this object are disabled; the pieces keep their own colliders.
        Collider[] colliders = GetComponents<Collider>();
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }

        // This is empty when Start found the object already looted.
        if (!string.IsNullOrEmpty(lootIdentifier))
        {
            DropLoot();
        }
        // Crates are also counted through the barrel counter.
        AchievementsController.AddNumberOfBarrelsDestroyed(1);

        StartCoroutine(WaitForSleepRoutine(ragdollSleepTime));

        // Moves every descendant, but not this object itself, to the Destructables layer.
        ChangeLayer(transform);

        // Navmesh reset avoidance
        if (navMeshObstacle != null)
        {
            navMeshObstacle.enabled = false;
        }
        
        // SendMessage reaches only the components on this object.
        gameObject.AddComponent<DeadObject>();
        SendMessage("OnObjectGotKilled", SendMessageOptions.DontRequireReceiver);
    }

    void DropLoot()
    {
        // Returns when the coin display flag is off, so nothing is recorded as looted and no coins
        // appear.
        if ((PlayerValues.hudFlag & PlayerValues.HUDEnum.COIN_DISPLAY) <= 0)
        {
            return;
        }
        // The object is recorded as looted before the drop roll. A failed ShouldDrop still counts
        // as looted, and Start will clear lootIdentifier for it.
        PlayerValues.StoreLootedObject(UniqueIdentifier);
        SOGameSettings.CoinLootInfo info = SOGameSettings.GetLootInfo(lootIdentifier);
        if (info.ShouldDrop())
        {
            GameObject goldDrop = info.CreateGoldDrop();
            // The drop is placed 0.1 above this object, and DropCoinsRunner then slides it down to
            // the terrain.
            goldDrop.transform.position = transform.position + Vector3.up * 0.1f;
            StartCoroutine(DropCoinsRunner(goldDrop));
        }
    }

    /// <summary>
    /// Recurses depth first through all descendants of the given transform and sets each to the
    /// Destructables layer. The transform passed in keeps its own layer, and null does nothing.
    /// Inside this method the parameter hides the component's own transform.
    /// </summary>
    void ChangeLayer(Transform transform = null)
    {
        int childCount = 0;
        if (transform != null)
        {
            childCount = transform.childCount;
        }
        for (int i = 0; i < childCount; i++)
        {
            Transform child = transform.GetChild(i);
            child.gameObject.layer = LayerMask.NameToLayer("Destructables");
            ChangeLayer(child);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only a collider whose name equals triggerObjectNameHighlighter counts. When it enters,
        // the object is marked close and the highlight check picks that up.
        if (other.name != triggerObjectNameHighlighter)
        {
            return;
        }
        objectInTrigger = true;
        Hashtable data = new Hashtable();
        data["specialOnly"] = canOnlyGetHitBySpecialAttacks;
        NotificationCenter.PostNotification("NotificationAddDestructableClose", this, data);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.name != triggerObjectNameHighlighter)
        {
            return;
        }
        objectInTrigger = false;
        Hashtable data = new Hashtable();
        data["specialOnly"] = canOnlyGetHitBySpecialAttacks;
        NotificationCenter.PostNotification("NotificationRemoveDestructableClose", this, data);
    }

    private void OnMouseHitHighlightCheck(Notification notification)
    {
        // A hit notification without a collider means the mouse is over nothing, so the flag is
        // cleared.
        if (!notification.Data.ContainsKey("Collider"))
        {
            mouseOver = false;
            return;
        }
        Collider col = notification.Data["Collider"] as Collider;
        // The hit counts when it is this object's collider or the mouseCollider's. mouseCollider
        // must be assigned whenever the hit lands on some other collider.
        if (gameObject.collider != col && mouseCollider.collider != col)
        {
            mouseOver = false;
            return;
        }
        mouseOver = true;
    }

    private void OnCursorVisibility(Notification notification)
    {
        // Expects an isDisabled boolean in the payload; the unboxing cast throws if it is missing.
        mouseDisabled = (bool)notification.Data["isDisabled"];
    }

    private IEnumerator HighlighterCheckRunner()
    {
        while (!isBroken)
        {
            // Highlighting needs QuickAttackUnlocked plus either the trigger object nearby or the
            // mouse over the object with the cursor enabled. For example, a hovering mouse while
            // the cursor is disabled leaves it off unless the trigger object is inside.
            if (PlayerValues.QuickAttackUnlocked &&
               (objectInTrigger || (mouseOver && !mouseDisabled)))
            {
                highlighter.ConstantOn(highlighterColor);
            }
            else
            {
                highlighter.ConstantOff();
            }
            yield return null;
        }
        highlighter.ConstantOff();
    }

    private IEnumerator DropCoinsRunner(GameObject coinDrop)
    {
        // Casts straight down from the drop and uses the first hit whose collider is named
        // Terrain, aiming 0.1 above that point.
        RaycastHit[] hits = Physics.RaycastAll(coinDrop.transform.position, Vector3.down);
        Vector3 startPos = coinDrop.transform.position;
        if (hits.Length == 0)
        {
            yield break;
        }
        Vector3 targetPos = Vector3.zero;
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.name == "Terrain")
            {
                targetPos = Vector3.up * 0.1f + hit.point;
                break;
            }
        }
        // Leaves the coins where they are in two cases. One is when no Terrain hit was found,
        // since targetPos then stays zero. The other is when the drop is already within 0.2 of the
        // target.
        if (targetPos == Vector3.zero ||
            Vector3.Distance(targetPos, startPos) < 0.2f)
        {
            yield break;
        }
        float time = 0f;
        float duration = 0.3f;
        // The loop also stops if the drop is destroyed mid-fall.
        while (time < duration && coinDrop != null)
        {
            // Unscaled time keeps the fall running when the time scale changes. Squaring the
            // progress eases in: at 0.15 of the 0.3 seconds, progress 0.5 becomes 0.25, so the
            // coins have covered a quarter of the way.
            time += Time.unscaledDeltaTime;
            float progress = time / duration;
            progress *= progress;
            Vector3 newPos = Vector3.Lerp(startPos, targetPos, progress);
            coinDrop.transform.position = newPos;
            yield return 0;
        }
        if (coinDrop != null)
        {
            coinDrop.transform.position = targetPos;
        }
    }
}
