/*
 * Makes a chest that opens once. Start freezes the animator and restores the opened state if the
 * hashed UniqueName is already recorded as looted; otherwise it prepares a hidden coin drop as a
 * child. Pressing use inside a child PlayerUseRadiusInformer asks a PlayerMotionScript to
 * KickChestOpen with this chest. OpenChest records the loot, plays the opening and reveals the
 * coins, which HideLoot credits 0.6 seconds later. Trigger enter and exit post interaction
 * notifications, and a per-frame coroutine highlights the chest until it is opened.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class TreasureChest : MonoBehaviour
{
    public GameObject openParticle;
    public GameObject mouseCollider;
    public string triggerObjectName = "Pier";
    public string missionContinueTrigger = string.Empty;
    public string lootIdentifier = "Chest";
    public Color highlighterColor = Color.white;
    public string UniqueName = string.Empty;

    /// <summary>
    /// Builds the same MD5-and-Base64 key as DestructableScript, here for the looted-chest record.
    /// An empty name is logged but is still hashed.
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

    private GameObject coinLoot;
    private Animator chestAnimator;

    private bool objectInTrigger = false;
    /// <summary>
    /// OnTriggerEnter sets this and exit does not clear it, so the last trigger object to enter
    /// stays the one asked to kick the chest open.
    /// </summary>
    private GameObject objectEnteredTrigger = null;

    private HighlightingSystem.Highlighter highlighter;
    private bool mouseOver = false;
    private bool mouseDisabled = false;

    [HideInInspector]
    public bool isOpened = false;

    private void Start()
    {
        // GetComponentInChildren also searches this object. Without an informer, the chest cannot
        // be opened through the use button.
        PlayerUseRadiusInformer informer = GetComponentInChildren<PlayerUseRadiusInformer>();
        if(informer != null)
        {
            informer.SetOnUseAction(OnInformerUseButton);
        }

        chestAnimator = GetComponentInChildren<Animator>();
        // A child Animator is required. Speed 0 holds it still until the chest opens.
        chestAnimator.speed = 0;

        // The first if should not trigger.... only so CTD in this case is not happening
        if (!string.IsNullOrEmpty(UniqueName) && PlayerValues.IsChestLooted(UniqueIdentifier))
        {
            // An already looted chest starts opened, with its animation running and no loot.
            // HighlighterCheckRunner therefore switches the highlight off at once.
            isOpened = true;
            chestAnimator.speed = 1;
            chestAnimator.SetBool("OpenChest", true);
            lootIdentifier = string.Empty;
        }

        if (!string.IsNullOrEmpty(lootIdentifier))
        {
            SOGameSettings.CoinLootInfo info = SOGameSettings.GetLootInfo(lootIdentifier);
            // The coin drop is built now and kept inactive under the chest, so OpenChest only has
            // to reveal it.
            coinLoot = info.CreateGoldDrop();
            coinLoot.transform.parent = transform;
            coinLoot.transform.localPosition = Vector3.zero;
            coinLoot.transform.rotation = transform.localRotation;
            coinLoot.SetActive(false);
        }

        highlighter = gameObject.AddComponent<HighlightingSystem.Highlighter>();
        highlighter.SeeThroughOff();
        StartCoroutine(HighlighterCheckRunner());
    }

    private void Awake()
    {
        // Subscribing in Awake means the handlers are in place before Start runs.
        NotificationCenter.AddObserver(this, "NotificationOnMouseHit", OnMouseHitHighlightCheck);
        NotificationCenter.AddObserver(this, "NotificationOnCursorInvisible", OnCursorVisibility);
    }

    private void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationOnMouseHit", OnMouseHitHighlightCheck);
        NotificationCenter.RemoveObserver(this, "NotificationOnCursorInvisible", OnCursorVisibility);

        if (coinLoot != null)
        {
            Destroy(coinLoot);
        }

        NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this);
    }

    private void OnInformerUseButton()
    {
        // The informer calls this only while the player is inside its trigger, hence the fixed
        // true.
        OnUseButtonPressed(true);
    }

    private void OnUseButtonPressed(bool isInsideInformerTrigger)
    {
        if (!isOpened && isInsideInformerTrigger)
        {
			// When a trigger object is recorded, that object must carry the PlayerMotionScript.
			// Otherwise, only keyboard and mouse input falls back to the player from
			// CharactersController.
			if(objectEnteredTrigger != null)
			{
	            PlayerMotionScript script = objectEnteredTrigger.GetComponent<PlayerMotionScript>();
	            if (script == null)
	            {
	                return;
	            }
	            script.KickChestOpen(this);
			}
			else if(PlayerValues.ActiveControllerType == ControllerType.KeyboardMouse)
			{
				PlayerMotionScript script = Singleton<CharactersController>.Instance.player.GetComponent<PlayerMotionScript>();
				if (script == null)
				{
					return;
				}
				script.KickChestOpen(this);
			}
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name != triggerObjectName)
        {
            return;
        }
        objectEnteredTrigger = other.gameObject;
        objectInTrigger = true;
        // An opened chest still records the object but offers no interaction.
        if (!isOpened)
        {
            NotificationCenter.PostNotification("NotificationAddInteractionPossiblity", this);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.name != triggerObjectName)
        {
            return;
        }
        objectInTrigger = false;
        NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this);
    }

    /// <summary>
    /// Opens the chest and spawns the loot.
    /// </summary>
    public void OpenChest()
    {
        // The animator flag doubles as the opened guard, so a second call returns before recording
        // or playing anything again.
        if (chestAnimator.GetBool("OpenChest"))
        {
            return;
        }
        PlayerValues.StoreLootedChest(UniqueIdentifier);

        if (coinLoot != null)
        {
            coinLoot.SetActive(true);
        }
        isOpened = true;
        chestAnimator.speed = 1;
        chestAnimator.SetBool("OpenChest", true);
        AudioController.Play("ChestOpen");

        // The particle, its removal after 0.7 seconds and the chest achievement all happen only
        // when the loot carries a CoinPickup.
        CoinPickup coinPickup = (coinLoot != null) ? coinLoot.GetComponent<CoinPickup>() : null;
        if (coinPickup != null)
        {
            GameObject particle = Instantiate(coinPickup.pickupParticle) as GameObject;
            if (particle != null)
            {
                particle.transform.position = transform.position;
                ParticleSystem ps = particle.GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.Play();
                }
                Destroy(particle, 0.7f);
            }
            AchievementsController.AddNumberOfChestsLooted(1);
        }

        // After 0.6 seconds, HideLoot hides the coins and credits them.
        StartCoroutine(HideLoot(0.6f));
        NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this);
    }

    public void ChestMissionContinueTrigger()
    {
        if (!string.IsNullOrEmpty(missionContinueTrigger))
        {
            // For example, level Harbor and trigger Gate give TSTrigger_Harbor_Gate_Enter; an
            // empty missionContinueTrigger posts nothing.
            string trigger = string.Format("TSTrigger_{0}_{1}_Enter", LevelLoader.LoadedLevelName, missionContinueTrigger);
            NotificationCenter.PostNotification(trigger, this);
        }
    }

    private IEnumerator HideLoot(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (coinLoot != null)
        {
            coinLoot.SetActive(false);
            CoinPickup coinPickup = coinLoot.GetComponent<CoinPickup>();
            if (coinPickup != null)
            {
                // Clearing coinLoot afterwards means OnDestroy no longer destroys the hidden loot
                // object. Without a CoinPickup, the reference stays and nothing is credited.
                PlayerValues.GoldCurrency += coinPickup.coinsAmount;
                NotificationCenter.PostNotification("NotificationCurrencyUpdated", this);
                AudioController.Play("LootPickup");
                coinLoot = null;
            }
        }
    }

    private void OnMouseHitHighlightCheck(Notification notification)
    {
        if (!notification.Data.ContainsKey("Collider"))
        {
            mouseOver = false;
            return;
        }
        Collider col = notification.Data["Collider"] as Collider;
        // As with the destructable, the hit must be this object's collider or mouseCollider's.
        if (gameObject.collider != col && mouseCollider.collider != col)
        {
            mouseOver = false;
            return;
        }
        mouseOver = true;
    }

    private void OnCursorVisibility(Notification notification)
    {
        mouseDisabled = (bool)notification.Data["isDisabled"];
    }

    private IEnumerator HighlighterCheckRunner()
    {
        while (!isOpened)
        {
            // No unlock is required here: either the trigger object being inside or the mouse
            // hovering with the cursor enabled is enough.
            if(objectInTrigger ||
              (mouseOver && !mouseDisabled))
            {
                highlighter.ConstantOn(highlighterColor);
            }
            else
            {
                highlighter.ConstantOff();
            }
            yield return null;
        }
        // Reached once the chest opens, which leaves the highlight off for good.
        highlighter.ConstantOff();
    }
}
