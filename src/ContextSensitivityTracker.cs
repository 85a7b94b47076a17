using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tracks hits, nearby breakables and usable objects, and posts show or hide requests for the
/// attack, special-attack and interact hints through NotificationCenter.
/// </summary>
public class ContextSensitivityTracker : MonoBehaviour {

	public const string NotificationAddInteractionPossiblity = "NotificationAddInteractionPossiblity";
	public const string NotificationRemoveInteractionPossiblity = "NotificationRemoveInteractionPossiblity";
	public const string NotificationAddDestructableClose = "NotificationAddDestructableClose";
	public const string NotificationRemoveDestructableClose = "NotificationRemoveDestructableClose";
	
	private CotDActionSet actionSet;

	//hitcounter counts the hits m8, reset after "hitTimeCooldown" has passed since timestamp of the latest hit - but only when there are no other destructables close by.
	//as many have understood already, the normalAttackHitThreshold is a value for how many times the enemy should hit the player to trigger the context tip
	private const int normalAttackHitThreshold = 0;
	/// <summary>
	/// Holds the hit count from the start of this frame's UpdateHits, so a drop to zero is seen
	/// once and the hide is posted only on that frame.
	/// </summary>
	private int previousHitCounter;
	private int hitcounter;
	private float hitTimeCooldown = 4.0f;//reset the hitcounter after this amount (in seconds) has passed since we got our last attack from that wanker
	private float currentHitTimestamp;//timestamp for when we got hit again - resets every hit, g-g-guys!
	private bool isHitShowing;

	//SPECIAL ATTACK HIT THRESHOLD - nuff said, real
	private const int specialAttackHitThreshold = 2;

	//interactables
	public List<string> interactionPossibilities = new List<string>();//we only get the name, since we know all about everything i think-think
	private int previousInteractionCount;

	//destructables
	private int previousNormalDestructableCount;
	public List<string> closeByNormalDestructables = new List<string>();
	private int previousSpecialDestructableCount;
	private List<string> closeBySpecialDestructables = new List<string>();
	/// <summary>
	/// True from the first hit on; the threshold constants are never read, so one hit is enough to
	/// show the attack hint.
	/// </summary>
	public bool ShouldShowAttack {
		get {
			if(hitcounter > 0) {
				return true;
			}
			return false;
		}
	}
	private bool shouldDisplayInteract = true;

	void Start () {

		// Loaded again whenever key bindings change, so the hints always name the current
		// bindings.
		actionSet = CotDActionSet.LoadActionSet (string.Empty);

		NotificationCenter.AddObserver( this, "NotificationKeyBindingsChanged", OnKeyBindingChanged );
		NotificationCenter.AddObserver (this, "NotificationOnPlayerGotHit", OnPlayerGotHit);
		NotificationCenter.AddObserver (this, "NotificationOnPlayerHeavyAttack", OnPlayerHeavyAttack);

		NotificationCenter.AddObserver (this, NotificationAddInteractionPossiblity, OnInteractionPossiblityAdd);
		NotificationCenter.AddObserver (this, NotificationRemoveInteractionPossiblity, OnInteractionPossiblityRemove);
		NotificationCenter.AddObserver (this, NotificationAddDestructableClose, OnDestructableCloseAdd);
		NotificationCenter.AddObserver (this, NotificationRemoveDestructableClose, OnDestructableCloseRemove);
		
		NotificationCenter.AddObserver (this, "NotificationDialogDone", OnDialogDone);
		NotificationCenter.AddObserver (this, "NotificationOpenShop", OnOpenShop);
		NotificationCenter.AddObserver (this, "NotificationCloseUpgradesPanel", OnCloseShop);
	}

	/// <summary>
	/// Every observer added in Start is removed here, so a destroyed tracker gets no more
	/// notifications.
	/// </summary>
	void OnDestroy() {
		NotificationCenter.RemoveObserver( this, "NotificationKeyBindingsChanged", OnKeyBindingChanged );
		NotificationCenter.RemoveObserver(this, "NotificationOnPlayerGotHit", OnPlayerGotHit );
		NotificationCenter.RemoveObserver (this, "NotificationOnPlayerHeavyAttack", OnPlayerHeavyAttack);

		NotificationCenter.RemoveObserver (this, NotificationAddInteractionPossiblity, OnInteractionPossiblityAdd);
		NotificationCenter.RemoveObserver (this, NotificationRemoveInteractionPossiblity, OnInteractionPossiblityRemove);
		NotificationCenter.RemoveObserver (this, NotificationAddDestructableClose, OnDestructableCloseAdd);
		NotificationCenter.RemoveObserver (this, NotificationRemoveDestructableClose, OnDestructableCloseRemove);
		
		NotificationCenter.RemoveObserver (this, "NotificationDialogDone", OnDialogDone);
		NotificationCenter.RemoveObserver (this, "NotificationOpenShop", OnOpenShop);
		NotificationCenter.RemoveObserver (this, "NotificationCloseUpgradesPanel", OnCloseShop);
	}
	
	void Update () {
		UpdateHits();
	}

	void OnOpenShop (Notification notification) {
		shouldDisplayInteract = false;
		// Forced so the interact hint is hidden now, even when the count of usable objects has not
		// changed.
		CheckInteractionPossiblity (true);

		SetUpgradeTips (true);
	}

	void OnCloseShop (Notification notification) {
		SetUpgradeTips (false);

		shouldDisplayInteract = true;
		// Forced so the interact hint comes back once the shop closes, with the list kept from
		// before.
		CheckInteractionPossiblity (true);
	}

	void SetUpgradeTips (bool active) {
		Hashtable data = new Hashtable();	//Used to define which upgrade should be "selected" - no, bad wording - think, think.
		// The listener reads the flag under "show".
		data["show"] = active;

		NotificationCenter.PostNotification ("NotificationShowUpgradeTips", this, data);
	}

	private void OnKeyBindingChanged(Notification notification) {
		actionSet = CotDActionSet.LoadActionSet (string.Empty);
	}

	
	private void OnPlayerGotHit(Notification notification) {		//It's really just OnPlayeredHit!...jeez
		hitcounter++;
		// The cooldown runs from the latest hit, so a run of hits keeps the hint up until four
		// seconds after the last one.
		currentHitTimestamp = Time.time;//always update every hit - it should reset after the last damn hit - if the enemy only hits twice, it should suffice!
		CheckHitCounter();
	}
	private void CheckHitCounter() {//seperated since it might not be the only way the hitcounter is checked...i don't know that either
		if(ShouldShowAttack) {//use it, might be useful in the future
			Hashtable notificationData = new Hashtable();	//Used to define which input should be shown
			notificationData[ "playerAction" ] = actionSet.SimpleAttack;
			notificationData[ "show" ] = true;
			notificationData [ "canBeSecondary" ] = false;

			NotificationCenter.PostNotification( "NotificationContextHelperPost", this, notificationData );

			//also show special if unlocked
			if (PlayerValues.IsSpecialBought (0)) {
				// The same table is posted again with the action changed; "show" stays true from
				// the first post.
				notificationData[ "playerAction" ] = actionSet.SpecialAttack;
				notificationData [ "canBeSecondary" ] = true;
				NotificationCenter.PostNotification( "NotificationContextHelperPost", this, notificationData );
			}

			isHitShowing = true;
		}
	}
	
	private void UpdateHits() {
		// Taken before the reset below, so the hide posts run only on the frame the count drops to
		// zero.
		previousHitCounter = hitcounter;

		//reset hits, if clearance is high (since it really doesn't matter that much)
		//but not if we have a destructable close m8!
		if(closeByNormalDestructables.Count == 0 && Time.time > currentHitTimestamp + hitTimeCooldown) {
			hitcounter = 0;
		}

		//Just show attack - it's enough if we show it once (somewhere else)
		if (hitcounter == 0 && previousHitCounter != 0) {
			Hashtable notificationData = new Hashtable();	//Used to define which input should be shown
			notificationData[ "playerAction" ] = actionSet.SimpleAttack;
			notificationData[ "show" ] = false;
			notificationData [ "canBeSecondary" ] = false;
			
			NotificationCenter.PostNotification( "NotificationContextHelperPost", this, notificationData );

			// The special hint is hidden even when the special was never bought; this should have
			// no visible effect when it was never shown. A close special-only breakable keeps it.
			if (closeBySpecialDestructables.Count == 0) {
				notificationData[ "playerAction" ] = actionSet.SpecialAttack;
				NotificationCenter.PostNotification( "NotificationContextHelperPost", this, notificationData );
			}

			isHitShowing = false;

			//we've shown the attack tips, now see if we care about interactable stuff
			CheckInteractionPossiblity(true);
		}
	}

	private void OnPlayerHeavyAttack(Notification notification) {
		//Lawl, really not needed - we don't know if the stupid heavy attack hit anything hurrah..m8
	}

	private void OnInteractionPossiblityRemove(Notification notification) {
		if(notification.Sender != null) {		//I do in fact hate nulls also!
			// Saved before the change, so CheckInteractionPossiblity can tell whether the list
			// just went empty or just filled.
			previousInteractionCount = interactionPossibilities.Count;

			string interName = notification.Sender.name;	//as the markered name - marking names, might be dumb, but it can't hurt to be weird
			// Only editor and debug builds strip a "::" suffix from the object name; an index of 0
			// is skipped so the name is never cut to empty.
			if(Application.isEditor || Debug.isDebugBuild) {//WHEN COOL KIDS CHECK THE BUILD, YOU SHOULD DO THE SAME! HURRAH!
				int endIndex = interName.IndexOf("::");
				if(endIndex > 0) {
					interName = interName.Substring(0, endIndex);
				}
			}
			
			// Removing a name that is not in the list does nothing, and the check that follows
			// then sees no change.
			interactionPossibilities.Remove (interName);
			CheckInteractionPossiblity(false);
		}
	}

	private void OnInteractionPossiblityAdd(Notification notification) {
		if(notification.Sender != null) {		//I do in fact hate nulls also!
			previousInteractionCount = interactionPossibilities.Count;

			string interName = notification.Sender.name;	//as the markered name - marking names, might be dumb, but it can't hurt to be weird
			if (Application.isEditor || Debug.isDebugBuild) {//WHEN COOL KIDS CHECK THE BUILD, YOU SHOULD DO THE SAME! HURRAH!
				int endIndex = interName.IndexOf("::");
				if (endIndex > 0) {
					interName = interName.Substring(0, endIndex);
				}
			}

			//the notification might be sent twice (for example moving in a trigger btw), so only add if it doesn't exist
			if(!interactionPossibilities.Contains(interName)) {
				interactionPossibilities.Add (interName);
				CheckInteractionPossiblity(false);
			}
		}
	}

	/*
	 * interactionPossibilities.Count == 0 && previousInteractionCount != 0	//display
	 * interactionPossibilities.Count == 0 && previousInteractionCount == 0	//dont display
	 * interactionPossibilities.Count != 0 && previousInteractionCount != 0	//dont display
	 * interactionPossibilities.Count != 0 && previousInteractionCount == 0	//display
	 */
	private void CheckInteractionPossiblity(bool forceCheck = false) {
		//We simply check if we should hide it based on condition and previous count - simply the fastest way because fukk it, we're nerdy!
		if(forceCheck || ((previousInteractionCount == 0 && interactionPossibilities.Count > 0) || (previousInteractionCount != 0 && interactionPossibilities.Count == 0))) {

			bool displayInteract = interactionPossibilities.Count > 0 ? true : false;

			//we might not want to show E if we show the attack input
			if(!shouldDisplayInteract || ShouldShowAttack) {
				displayInteract = false;
			}


			Hashtable notificationData = new Hashtable();	//Used to define which input should be shown
			notificationData[ "playerAction" ] = actionSet.Interact;
			notificationData[ "show" ] = displayInteract;
			notificationData [ "canBeSecondary" ] = true;
			
			NotificationCenter.PostNotification( "NotificationContextHelperPost", this, notificationData );
		}
	}

	/// <summary>
	/// A dialog hides the hint, so it is posted again when the dialog ends.
	/// </summary>
	private void OnDialogDone (Notification notification) {//we need to re-show interaction after a dialog is started since AFTER that, an interaction is possible
		CheckInteractionPossiblity (true);
	}

	private void OnDestructableCloseRemove(Notification notification) {
		if(notification.Sender != null) {
			string destName = notification.Sender.name;	//as the markered name - marking names, might be dumb, but it can't hurt to be weird
			if(Application.isEditor || Debug.isDebugBuild) {//WHEN COOL KIDS CHECK THE BUILD, YOU SHOULD DO THE SAME! HURRAH!
				int endIndex = destName.IndexOf("::");
				if(endIndex > 0) {
					destName = destName.Substring(0, endIndex);
				}
			}

			// Throws when the data has no "specialOnly" entry or when the data is null; every
			// sender has to supply it.
			bool isSpecialOnly = (bool)notification.Data[ "specialOnly" ];
			if(isSpecialOnly) {//special one
				previousSpecialDestructableCount = closeBySpecialDestructables.Count;
				closeBySpecialDestructables.Remove (destName);
			}
			else {//normal just check hit
				previousNormalDestructableCount = closeByNormalDestructables.Count;
				closeByNormalDestructables.Remove (destName);
			}

			CheckCloseDestructables();
		}
	}

	private void OnDestructableCloseAdd(Notification notification) {
		if(notification.Sender != null) {		//I do in fact hate nulls also!
			string destName = notification.Sender.name;	//as the markered name - marking names, might be dumb, but it can't hurt to be weird
			if(Application.isEditor || Debug.isDebugBuild) {//WHEN COOL KIDS CHECK THE BUILD, YOU SHOULD DO THE SAME! HURRAH!
				int endIndex = destName.IndexOf("::");
				if(endIndex > 0) {
					destName = destName.Substring(0, endIndex);
				}
			}

			bool isSpecialOnly = (bool)notification.Data[ "specialOnly" ];
			if(isSpecialOnly) {//special one
				//the notification might be sent twice (for example drag drop destructables m8), so only add if it doesn't exist
				if(!closeBySpecialDestructables.Contains(destName)) {
					previousSpecialDestructableCount = closeBySpecialDestructables.Count;
					closeBySpecialDestructables.Add (destName);
					CheckCloseDestructables();
				}
			}
			else {//normal as well, but remove it from the special list if we have it there
				// An object moved to the normal list leaves the special list, so one name is never
				// in both; the check below also sees that removal.
				previousSpecialDestructableCount = closeBySpecialDestructables.Count;
				closeBySpecialDestructables.Remove (destName);

				//the notification might be sent twice (for example drag drop destructables m8), so only add if it doesn't exist
				if(!closeByNormalDestructables.Contains(destName)) {
					// Set just before the add, so the check sees only this one change.
					previousNormalDestructableCount = closeByNormalDestructables.Count;
					closeByNormalDestructables.Add (destName);
					CheckCloseDestructables();
				}
			}
		}
	}

	/*
	 * destructableCloseCount == 0 && previousDestructableCloseCount > 0	//display
	 * destructableCloseCount == 0 && previousDestructableCloseCount == 0	//dont display
	 * destructableCloseCount > 0 && previousDestructableCloseCount > 0		//dont display
	 * destructableCloseCount > 0 && previousDestructableCloseCount == 0	//display
	 */
	private void CheckCloseDestructables() {
		// The attack hint for breakables shows only once quick attack is unlocked; the lists keep
		// filling either way.
		if (PlayerValues.QuickAttackUnlocked) {
			if ((previousNormalDestructableCount == 0 && closeByNormalDestructables.Count > 0) || (previousNormalDestructableCount != 0 && closeByNormalDestructables.Count == 0)) {
			
				bool displayAttack = closeByNormalDestructables.Count > 0 ? true : false;

				//always show if we're already showing it because of hits
				if (isHitShowing) {
					// Keeps the hint up when the last breakable leaves but hits are still counted.
					displayAttack = true;
				}
			
				Hashtable notificationData = new Hashtable ();	//Used to define which input should be shown
				notificationData ["playerAction"] = actionSet.SimpleAttack;
				notificationData ["show"] = displayAttack;
				notificationData ["canBeSecondary"] = true;
			
				NotificationCenter.PostNotification ("NotificationContextHelperPost", this, notificationData);
			}
		}

		// Uses the same special index 0 that CheckHitCounter checks.
		if (PlayerValues.IsSpecialBought (0)) {
			if ((previousSpecialDestructableCount == 0 && closeBySpecialDestructables.Count > 0) || (previousSpecialDestructableCount != 0 && closeBySpecialDestructables.Count == 0)) {
			
				bool displaySpecialAttack = closeBySpecialDestructables.Count > 0 ? true : false;
			
				//Always show if we're already showing it because of hits
				//We shouldn't need this for specialAttack, we always show it until the end of time - rofl
			
				Hashtable notificationData = new Hashtable ();	//Used to define which input should be shown
				notificationData ["playerAction"] = actionSet.SpecialAttack;
				notificationData ["show"] = displaySpecialAttack;
				notificationData ["canBeSecondary"] = true;
			
				NotificationCenter.PostNotification ("NotificationContextHelperPost", this, notificationData);
			}
		}
	}
}
