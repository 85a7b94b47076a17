using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class DialogNotifcationViewController : FENRIREX.ViewController
{
	public AnimationCurve transitionAlphaIn;
	public AnimationCurve transitionAlphaOut;
	public SOContextSensitiveHelper contextSensitiveHelper;

	private SOContextSensitiveHelper.HelperObject interactButtonHelperObject;
	private CotDActionSet actionSet;
	private UISprite interactButtonIcon;
	
	private UIWidget leftTextboxWidget;
	private UIWidget leftHeadIconWidget;
	private UILabel leftName;
	private UILabel leftText;
	
	
	private UIWidget rightTextboxWidget;
	private UIWidget rightHeadIconWidget;
	private UILabel rightName;
	private UILabel rightText;

	private enum UsePress {
		listening,
		press,
		waiting
	}
	
	private UsePress usePress;
	private bool useLeftPanel = false;
	
	/// <summary>
	/// Keys are the sprite object names under "avatars_left". Duplicate names make Add in Start
	/// throw.
	/// </summary>
	private Dictionary<String, UISprite> avatarsLeft = new Dictionary<String, UISprite>();	//do not assign it from the editor, it will be done automatically in the start
	private Dictionary<String, UISprite> avatarsRight = new Dictionary<String, UISprite>();	//do not assign it from the editor, it will be done automatically in the start
	
	private List<CDActor> actors;
	private CDActor currentLeftActor;
	private CDActor currentRightActor;
	
	public SOConversation conversationData;

	private CDConversation currentConversation;
	private CDDialogEntry currentEntry;

	// Reference to the NPC that initiated the dialogue
	private NPC npcDialogStarter;
	
	// List of NPC's that are somehow participating in the dialog
	private List<NPC> participatingNPCs = new List<NPC>();
	
	private bool isTypewriterFinished;

	private Vector3 specificCameraLookAtPosition = Vector3.zero;
	
	//get the UIView components
	public void Start()
	{
		usePress = UsePress.waiting;
		
		interactButtonIcon = FindChildWithName<UISprite>("img_button_interact");
		
		//get the left and right textbox with their corresponding actor icons
		leftTextboxWidget = FindChildWithName<UIWidget>("conversation_textbox_left");
		leftHeadIconWidget = FindChildWithName<UIWidget>("conversation_head_icon_left");
		leftName = FindChildWithName<UILabel>("lbl_left_name");
		leftText = FindChildWithName<UILabel>("lbl_conversation_left");

		Transform avatarsParent = FindChildWithName<Transform>("avatars_left");
		UISprite[] avatarSprites = avatarsParent.GetComponentsInChildren<UISprite>();

		foreach (UISprite avatar in avatarSprites)
		{
			// Sprites must have unique names under "avatars_left", or Dictionary.Add throws.
			avatarsLeft.Add(avatar.name, avatar);
		}

		rightTextboxWidget = FindChildWithName<UIWidget>("conversation_textbox_right");
		rightHeadIconWidget = FindChildWithName<UIWidget>("conversation_head_icon_right");
		rightName = FindChildWithName<UILabel>("lbl_right_name");
		rightText = FindChildWithName<UILabel>("lbl_conversation_right");

		avatarsParent = FindChildWithName<Transform>("avatars_right");
		avatarSprites = avatarsParent.GetComponentsInChildren<UISprite>();
		
		foreach (UISprite avatar in avatarSprites)
		{
			avatarsRight.Add(avatar.name, avatar);
		}
		
		DisableSprites(avatarsLeft.Values.ToArray());
		DisableSprites(avatarsRight.Values.ToArray());
		
		// Make sure the typewriter is completed by default.
		leftText.GetComponent<TypewriterEffect>().Finish();
		rightText.GetComponent<TypewriterEffect>().Finish();
		isTypewriterFinished = true;
		
		NotificationCenter.AddObserver(this, "NotificationShowDialog", ShowDialog);
		NotificationCenter.AddObserver(this, "NotificationUseInput", OnUse);
		NotificationCenter.AddObserver(this, "NotificationEndGame", OnPlayerDeath);
		NotificationCenter.AddObserver(this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);
		NotificationCenter.AddObserver(this, "NotificationOnPlayerGotHit", OnPlayerGotHit);
		
		// The action set is loaded before the helper lookup, which needs actionSet.Interact.
		actionSet = CotDActionSet.LoadActionSet(string.Empty);
		interactButtonHelperObject = contextSensitiveHelper.FindHelperObject(actionSet.Interact.Name);
	}

	public override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "NotificationShowDialog", ShowDialog);
		NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnUse);
		NotificationCenter.RemoveObserver(this, "NotificationEndGame", OnPlayerDeath);
		NotificationCenter.RemoveObserver(this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);
		NotificationCenter.RemoveObserver(this, "NotificationOnPlayerGotHit", OnPlayerGotHit);
		
		base.OnDestroy();
	}
	
	private void OnKeyBindingsChanged(Notification notification)
	{
		actionSet = CotDActionSet.LoadActionSet(string.Empty);
	}
	
	/// <summary>
	/// Getting hit always ends the dialog, whether or not it is forced.
	/// </summary>
	private void OnPlayerGotHit(Notification notification)
	{
		if (PlayerMotionScript.isInDialog)
		{
			SkipDialog();
		}
	}
	
	private void ShowDialog(Notification notification)
	{
		// The conversation title is expected at key 0. Optional keys are "npcName" and "forced";
		// "forced" must be a bool or the cast throws.
		if (notification.Data == null || notification.Data.Count < 1)
		{
			return;
		}

		var conversationTitle = notification.Data[0] as string;
		// Checks the raw value, not the cast result. A non-string value passes this check and
		// reaches GetConversation as null.
		if (notification.Data[0] == null) {
			return;
		}
		CDConversation conversation = DialogCenter.GetConversation(conversationTitle);
		if (conversation == null)
		{
			SkipDialog();
			Debug.LogError(string.Format("Conversation \"{0}\" not found in DialogCenter", conversationTitle));
			return;
		}
		
		// Checks to see if this was a forced start of the conversation.
		bool forced = false;
		if (notification.Data.ContainsKey("forced"))
		{
			forced = (bool) notification.Data["forced"];
		}
		
		// A non-forced request during a running dialog is dropped. A forced one closes the current
		// dialog and then runs the new one.
		if (PlayerMotionScript.isInDialog)
		{
			if (forced)
			{
				StartCoroutine(SkipDialogAndStartNew(conversation));
			}
			else
			{
				Debug.Log("ShowDialog: Player is in a dialog that cannot be skipped, returning");
				return;
			}
		}
		else
		{
			// StopCoroutine by string only stops coroutines started by string name; RunDialog is
			// started with an IEnumerator, so a previous RunDialog keeps running. The same applies
			// to "Hidewidget", which also differs in case from HideWidget.
			StopCoroutine("RunDialog");
			StartCoroutine(RunDialog(conversation));
			
			StopCoroutine("Hidewidget");
			StartCoroutine(ShowWidget(Widget));
		}

		if (notification.Sender != null)
		{
			if (notification.Sender == CharactersController.Instance.wyerd)
			{
				CharactersController.Instance.wyerd.OnDialogStarted();
			}
			else
			{
				npcDialogStarter = notification.Sender.GetComponentInChildren<NPC>();
				if (npcDialogStarter == null && notification.Data.ContainsKey("npcName"))
				{
					npcDialogStarter = CharactersController.GetNPCByName(notification.Data["npcName"] as string);
				}
			}
		}

		// if no NPC was found yet, use the NPC name from the Notify parms.
		if (npcDialogStarter == null && notification.Data.ContainsKey("npcName")) 
		{
			npcDialogStarter = CharactersController.GetNPCByName(notification.Data["npcName"] as string);
		}

		// Needs npcDialogStarter resolved first, which the steps above do.
		participatingNPCs = GetParticipatingNPCs(conversation);

		// Set after the in-dialog check, so a refused request leaves the running dialog's starter
		// and participants as they are.
		participatingNPCs.ForEach(npc => npc.OnDialogStarted());
	}
	
	/// <summary>
	/// Call after npcDialogStarter is set; the starter comes first in the list.
	/// </summary>
	private List<NPC> GetParticipatingNPCs(CDConversation conversation)
	{
		var npcs = new List<NPC>();
		
		// Add the npc that initiated the dialog
		if (npcDialogStarter != null)
		{
			npcs.Add(npcDialogStarter);	
		}
		
		// Go through the dialog and also find all npcs that is referenced in them
		foreach (CDDialogEntry entry in conversation.DialogEntries.Values)
		{
			// We don't care about the player
			if (entry.Actor.IsPlayer)
			{
				List<NPC> npcsWithTheConversantsName = CharactersController.GetNPCsByName(entry.Conversant.Name);
				
				// Try with object name, gotta love how sloppily our systems are glued together...
				string objectName =  SOGameSettings.Instance.GetObjectNameFromActorName(entry.Conversant.Name);
				npcsWithTheConversantsName.AddRange(CharactersController.GetNPCsByName(objectName));
				
				foreach (var npc in npcsWithTheConversantsName)
				{
					// Dead or attacking NPCs never join the dialog, so they are not turned or
					// animated by it.
					if (npc.CurrentState == NPC.State.Dead || npc.CurrentState == NPC.State.Attack)
					{
						continue;
					}
					
					// Name and object-name lookups can both return the same NPC, so duplicates are
					// filtered here.
					if (!npcs.Contains(npc))
					{
						npcs.Add(npc);
					}
				}
				
				continue;
			}
			
			List<NPC> npcsWithTheActorsName = CharactersController.GetNPCsByName(entry.Actor.Name);
			
			// Try with object name, gotta love how sloppily our systems are glued together...
			string actorObjectName =  SOGameSettings.Instance.GetObjectNameFromActorName(entry.Actor.Name);
			npcsWithTheActorsName.AddRange(CharactersController.GetNPCsByName(actorObjectName));
			
			foreach (var npc in npcsWithTheActorsName)
			{
				if (npc.CurrentState == NPC.State.Dead || npc.CurrentState == NPC.State.Attack)
				{
					continue;
				}
				
				if (!npcs.Contains(npc))
				{
					npcs.Add(npc);
				}
			}
		}
		
		return npcs;
	}
	
	/// <summary>
	/// Stops everything at once and clears the line, actors and starter, without the rest of the
	/// StopDialogRoutine cleanup, so "NotificationDialogDone" is not posted on death.
	/// </summary>
	private void OnPlayerDeath(Notification notification)
	{
		PlayerMotionScript.isInDialog = false;
		StopAllCoroutines();
		currentEntry = null;
		currentLeftActor = null;
		currentRightActor = null;
		npcDialogStarter = null;
		StartCoroutine(HideWidget(Widget));
	}
	
	/**
	 * Given the conversation and the dialgoue entry it sets the lists for the controller
	 */
	private void SetActors(CDConversation conversation, CDDialogEntry dialogEntry)
	{
		actors = new List<CDActor>();
		
		do
		{
			if (!actors.Contains(dialogEntry.Actor))
				actors.Add(dialogEntry.Actor);
			if (!actors.Contains(dialogEntry.Conversant))
				actors.Add(dialogEntry.Conversant);
		
			// int.MinValue marks the last entry. A chain that loops back to an earlier entry never
			// reaches it, so this loop would not end.
			if(dialogEntry.NextDialogEntry != int.MinValue)
				dialogEntry = conversation.DialogEntries[dialogEntry.NextDialogEntry];
			else
				dialogEntry = null;
			
		} while(dialogEntry != null);
	}

	private class ActorData
	{
		public CDActor actor;
		public Transform transform;
		public NPC npc;
	}
	
	private ActorData GetActorDataForActor(CDActor actor)
	{
		ActorData actorData = new ActorData();
		actorData.actor = actor;
		
		NPC npc = CharactersController.GetNPCByName(actor.Name);

		if (npc == null)
		{	// Try with object name, gotta love how sloppily our systems are glued together...
			string objectName =  SOGameSettings.Instance.GetObjectNameFromActorName(actor.Name);
			npc = CharactersController.GetNPCByName(objectName);
			
			// No npc could be found, and this is not the player, it has to be...
			if (npc == null)
			{
				actorData.transform = CharactersController.Instance.player.transform;
			}
		}
		
		if(npc != null)
		{
			actorData.npc = npc;
			actorData.transform = npc.transform;
		}
		
		return actorData;
	}

	/**
	 * Given both actors ofthe current dialogue, it makes them look each other, and the rest of the participants look to the mid point
	 */
	private void NotifyActors(CDActor actor, CDActor conversant)
	{
		// Get the character controller(s) for these actor and conversant
		Character actorCharacter = null;
		Character conversantCharacter = null;
		List<Character> othersCharacterControllers = null;
		
		// Determine actor and conversant characters
		if (actor.IsPlayer)
		{
			actorCharacter = CharactersController.Instance.player;
		}
		else
		{
			List<NPC> btcs = CharactersController.GetNPCsByName(actor.Name);
			
			// Try with object name, gotta love how sloppily our systems are glued together...
			string objectName =  SOGameSettings.Instance.GetObjectNameFromActorName(actor.Name);
			btcs.AddRange(CharactersController.GetNPCsByName(objectName));
			
			if (npcDialogStarter != null && !btcs.Contains(npcDialogStarter)) 
			{
				btcs.Add(npcDialogStarter);
			}
			
			// Sort out all NPC's already dead or preparing attack, the Dialog might be played on someone in carried state during 
			// attack (who's NPC state will not be attack).
			// Special case where we let the Special Officer talk while he attacks.
			foreach (NPC btc in btcs)
			{
				if ((btc.CurrentState == NPC.State.Dead || 
				     btc.CurrentState == NPC.State.Attack) 
				    && 
				    (actor.Name != "SpecialOfficer"))
				{
					continue;
				}

				actorCharacter = btc;
				break;
			}
		}
		
		if (conversant.IsPlayer)
		{
			conversantCharacter = CharactersController.Instance.player;
		}
		else
		{
			List<NPC> btcs = CharactersController.GetNPCsByName(conversant.Name);
			
			// Try with object name, gotta love how sloppily our systems are glued together...
			string conversantObjectName =  SOGameSettings.Instance.GetObjectNameFromActorName(conversant.Name);
			btcs.AddRange(CharactersController.GetNPCsByName(conversantObjectName));
			
			if (npcDialogStarter != null && !btcs.Contains(npcDialogStarter))
			{
				btcs.Add(npcDialogStarter);			
			}
			
			// Find the npc with the appropriate name that is not dead.
			foreach (NPC btc in btcs)
			{
				if (btc.CurrentState == NPC.State.Dead || 
				    btc.CurrentState == NPC.State.Attack)
				{
					continue;
				}

				conversantCharacter = btc;
				break;
			}
		}
		
		// Ensures the NPC who initiated the dialog is also put into the list of controllers that is not part of the two people
		// talking
		if (npcDialogStarter != null && !participatingNPCs.Contains(npcDialogStarter))
		{
			participatingNPCs.Add(npcDialogStarter);
		}
		
		// Create a list with all the other characters the dialog concerns (to make them look in the direction
		// somewhere in the middle of the dialog participants.
		othersCharacterControllers = new List<Character>();
		for (int i=0; i<participatingNPCs.Count; i++)
		{
			NPC btcCandidate = participatingNPCs[i];
			
			if (btcCandidate != actorCharacter && btcCandidate != conversantCharacter)
			{
				othersCharacterControllers.Add(btcCandidate);
			}
		}
		
		// We always want at least two points of center, the actors and the player
		if (!actor.IsPlayer && !conversant.IsPlayer)
		{
			othersCharacterControllers.Add(CharactersController.Instance.player);
		}
		
		Vector3 actorPosition = Vector3.zero;
		Transform actorTransform = null;
		Vector3 conversantPosition = Vector3.zero;
		Transform conversantTransform = null;
		
		if(actorCharacter != null)
		{
			actorPosition = actorCharacter.transform.position;
			actorTransform = actorCharacter.transform;	
		}	
		
		if(conversantCharacter != null)
		{
			conversantPosition = conversantCharacter.transform.position;
			conversantTransform = conversantCharacter.transform;	
		}
		
		// Order matters: the conversation target sets both transforms, then the entry's conversant
		// target replaces the actor transform and the entry's actor target replaces the conversant
		// transform. Later targets win.
		var actorTarget = GameObject.Find(currentConversation.ConversationTarget);
		var conversantTarget = GameObject.Find(currentEntry.ConversantTarget);
		var actorEntryTarget = GameObject.Find(currentEntry.ActorTarget);
		if(actorTarget != null)
		{
			conversantTransform = actorTarget.transform;
			actorTransform = actorTarget.transform;
		}
		
		if(conversantTarget != null)
		{
			actorTransform = conversantTarget.transform;
		}
		
		if(actorEntryTarget != null)
		{
			conversantTransform = actorEntryTarget.transform;
		}

		Vector3 lookToOther = Vector3.zero;
		
		if (conversantTransform != null)
		{
			// Uses actorPosition, the character's real position, not actorTransform, so a target
			// object only changes the point looked at, not where the look starts.
			lookToOther = conversantTransform.position - actorPosition;
		}

		lookToOther.y = 0; // Don't care about the height
		lookToOther.Normalize();
		
		if (lookToOther != Vector3.zero) // If the vector has a length
		{
			Quaternion lookRotation = Quaternion.LookRotation(lookToOther);
			
			// Only rotate the Player, the NPC's have different logic for look at behaviour.
			if (actor.IsPlayer)
			{
				// A Slerp factor of 5 * deltaTime moves about 8% of the way per frame at 60 fps.
				// Because this runs every LateUpdate, the turn eases in over several frames.
				actorCharacter.transform.rotation = Quaternion.Slerp(actorCharacter.transform.rotation, lookRotation, 5 * Time.deltaTime);
				MouseMotionController actorMMC = actorCharacter.GetComponent<MouseMotionController>();
				actorMMC.SetTargetRotation(lookRotation);
			}
			else if (actorCharacter != null)
			{
				actorCharacter.desiredLookatTarget = conversantTransform;
			}
		}
		else if (Application.isEditor || Debug.isDebugBuild && currentEntry.ActorTarget != "NO_TARGET_LOOK")
		{
			Debug.LogError("DialogNotificationViewController::NotifyActors: Look rotation is undefined for Actor! Check the chatmapper settings!");
		}
		
		Vector3 lookToActor = Vector3.zero;
		
		// A conversant position of exactly Vector3.zero counts as "no conversant", so a conversant
		// standing at the origin is never turned.
		if (actorTransform != null && conversantPosition != Vector3.zero)
		{
			lookToActor = actorTransform.position - conversantPosition;
		}
		
		lookToActor.y = 0;
		lookToActor.Normalize();
		
		if (lookToActor != Vector3.zero) // If the vector has a length
		{	
			Quaternion lookRotation = Quaternion.LookRotation(lookToActor);
			
			// Only rotate the Player, the NPC's have different logic for look at behaviour.
			if (conversant.IsPlayer)
			{
				MouseMotionController conversantMMC = conversantCharacter.GetComponent<MouseMotionController>();
				conversantMMC.SetTargetRotation(lookRotation);
				conversantCharacter.transform.rotation = Quaternion.Slerp(conversantCharacter.transform.rotation, lookRotation, 5 * Time.deltaTime);
			}
			else
			{
				conversantCharacter.desiredLookatTarget = actorTransform;
			}
		}
		else if (Application.isEditor || Debug.isDebugBuild)
		{	
			if(conversantCharacter != null && currentEntry.ConversantTarget != "NO_TARGET_LOOK") 
			{
				Debug.LogError("DialogNotificationViewController::NotifyActors: Look rotation is undefined for Conversant! Check the chatmapper settings!");
			}
		}
		
		for (int i = 0; i < othersCharacterControllers.Count; i++)
		{
			Vector3 lookToPoint = Vector3.zero;
			
			if (actorTransform != null)
			{
				lookToPoint = actorTransform.position - othersCharacterControllers[i].transform.position;
			}
			
			lookToPoint.y = 0;
			lookToPoint.Normalize();
			
			// When actorTransform is null, lookToPoint stays zero and LookRotation receives a zero
			// vector.
			Quaternion lookRotation = Quaternion.LookRotation(lookToPoint);
			
			// Only rotate the Player, the NPC's have different logic for look at behaviour.
			if (othersCharacterControllers[i].Type == Character.CharacterType.Player)
			{
				othersCharacterControllers[i].transform.rotation = Quaternion.Slerp(othersCharacterControllers[i].transform.rotation, lookRotation, 5 * Time.deltaTime);
				MouseMotionController playerMMC = othersCharacterControllers[i].GetComponent<MouseMotionController>();
				playerMMC.SetTargetRotation(lookRotation);
			}
			else
			{
				othersCharacterControllers[i].desiredLookatTarget = actorTransform;
			}
		}
		
		// The name is whatever the localization returns for this key, upper-cased to match the
		// names set in SetLeftHeadShot and SetRightHeadShot.
		string localizedShopkeeperName = Singleton<TSLocalization>.Instance.GetTranslation("alternate_actorname_shopkeeper").ToUpper();

		if (currentEntry.IsActorLeft)
		{
			// Runs after the headshot has written the name, and overrides it for any character
			// whose object name starts with "Shopkeeper".
			if (actorCharacter != null && leftName.text != localizedShopkeeperName && actorCharacter.name.StartsWith("Shopkeeper"))
			{
				leftName.text = localizedShopkeeperName;
			}
			if (conversantCharacter != null && rightName.text != localizedShopkeeperName && conversantCharacter.name.StartsWith("Shopkeeper"))
			{
				rightName.text = localizedShopkeeperName;
			}
		}
		else
		{
			if (actorCharacter != null && rightName.text != localizedShopkeeperName && actorCharacter.name.StartsWith("Shopkeeper"))
			{
				rightName.text = localizedShopkeeperName;
			}
			if (conversantCharacter != null && leftName.text != localizedShopkeeperName && conversantCharacter.name.StartsWith("Shopkeeper"))
			{
				leftName.text = localizedShopkeeperName;
			}
		}
	}
	
	private IEnumerator UpdateCameraForEntry()
	{
		// Get the character controller(s) for these actor and conversant
		PlayerCamera playerCamera = CharactersController.Instance.playerCamera;
		
		ActorData actorData = GetActorDataForActor(currentEntry.Actor);
		ActorData conversantData = GetActorDataForActor(currentEntry.Conversant);
		
		// Waits one frame before looking up target objects and again before using them, so the
		// scene lookups are spread over frames.
		yield return 0;

		var actorTargetObject = GameObject.Find(currentEntry.ActorTarget);
		var conversantTargetObject = GameObject.Find(currentEntry.ConversantTarget);

		yield return 0;
		
		// If we have a target object, use its position instead.
		if (actorTargetObject != null)
		{
			actorData.transform = actorTargetObject.transform;
		}
		
		// If we have a target object, use its position instead.
		if (conversantTargetObject != null)
		{
			conversantData.transform = conversantTargetObject.transform;
		}

		Vector3 centerPoint = Vector3.zero;
		Vector3 latestCenterPoint = Vector3.zero;
		
		while(currentEntry != null && currentConversation != null)
		{
			// actorData.transform is null when an NPC lookup fails and no target object is found,
			// so this line would throw.
			Vector3 actorPosition = actorData.transform.position;
			Vector3 conversantPosition = conversantData.transform.position;
			
			// Vector3.zero means no camera target, so a target object placed exactly at the world
			// origin is ignored and the midpoint is used.
			if (specificCameraLookAtPosition != Vector3.zero)
			{
				centerPoint = specificCameraLookAtPosition;
			}
			else
			{
				centerPoint = (actorPosition + conversantPosition) / 2;		
			}
			
			// Check if we should update the look at point.
			// Without this overhead the current waypoint animation will be stopped, which is 
			// a problem if we are close to it.
			if (Vector3.Distance(latestCenterPoint, centerPoint) > 0.01f)
			{
				playerCamera.useLookAtPoint = true;
				playerCamera.lookAtPoint = centerPoint;
				latestCenterPoint = centerPoint;
			}
			
			yield return 0;			
		}
		
		// Reached only when currentEntry or currentConversation is null. If the coroutine is
		// stopped instead, the next line's routine takes over, or StopDialogRoutine clears
		// useLookAtPoint.
		playerCamera.useLookAtPoint = false;
	}

	private void ReturnActorsToNeutral()
	{
		for (int i = 0; i < participatingNPCs.Count; i++)
		{
			NPC btc = participatingNPCs[i];
			btc.desiredLookatTarget = null;
			btc.SetConversationAnimation(-1);
		}
		
		if (actors != null)
		{
			for (int i = 0; i < actors.Count; i++)
			{
				CDActor actor = actors[i];
				NPC npc = CharactersController.GetNPCByName(actor.Name);
				
				if (npc != null)
				{	
					npc.desiredLookatTarget = null;
					npc.SetConversationAnimation(-1);
				}
			}
		}
		
		if (npcDialogStarter != null)
		{
			npcDialogStarter.desiredLookatTarget = null;
			npcDialogStarter.SetConversationAnimation(-1);
		}
	}
	
	void Update()
	{
		if (Application.isEditor || Debug.isDebugBuild)
		{
			if (Input.GetKeyDown(KeyCode.End))
			{
				SkipDialog();
			}
		}
	}
	
	/// <summary>
	/// Shows the interact button only after typing ends and both sides have an actor.
	/// StopDialogRoutine clears the actors, which hides it.
	/// </summary>
	private void FixedUpdate()
	{
		// interactButtonHelperObject is found once in Start and not refreshed when key bindings
		// change; only actionSet is reloaded.
		if (isTypewriterFinished && currentLeftActor != null && currentRightActor != null)
		{
			string reticle = interactButtonHelperObject.GetIconSpriteNameForAction(actionSet.Interact);
			if (!string.IsNullOrEmpty(reticle))
			{
				interactButtonIcon.spriteName = reticle;
				interactButtonIcon.parent.alpha = 1;
				interactButtonIcon.MakePixelPerfect();
			}
		}
		else
		{
			interactButtonIcon.parent.alpha = 0;
		}
	}

	/// <summary>
	/// StopAllCoroutines also stops RunDialog and the camera loop; StopDialogRoutine then resets
	/// actors and posts "NotificationDialogDone".
	/// </summary>
	private void SkipDialog()
	{
		StopAllCoroutines();
		StartCoroutine(StopDialogRoutine());
		StartCoroutine(HideWidget(Widget));
	}
	
	/// <summary>
	/// StopAllCoroutines here also ends this coroutine, so the lines after it and the new
	/// conversation do not run.
	/// </summary>
	private IEnumerator SkipDialogAndStartNew(CDConversation conversation)
	{
		StopAllCoroutines();
		
		Debug.LogWarning("StopDialogRoutine Started");
		yield return StartCoroutine(StopDialogRoutine(conversation));
	}
	
	/// <summary>
	/// With newConversation null the dialog ends and "NotificationDialogDone" is posted. Otherwise
	/// the panel is shown again for the next conversation and isInDialog stays set.
	/// </summary>
	private IEnumerator StopDialogRoutine(CDConversation newConversation = null)
	{
		AudioController.Play("DialogDown");

		StopCoroutine("UpdateCameraForEntry");
		
		PlayerCamera playerCamera = CharactersController.Instance.playerCamera;
		playerCamera.useLookAtPoint = false;
		
		interactButtonIcon.parent.alpha = 0;
		
		StartCoroutine(HideWidget(rightTextboxWidget));
		StartCoroutine(HideWidget(leftTextboxWidget));
		StartCoroutine(HideWidget(rightHeadIconWidget));
		// The four panels fade out together; only the last fade is waited on, which is enough
		// because all use the same curve.
		yield return StartCoroutine(HideWidget(leftHeadIconWidget));
		
		leftText.GetComponent<TypewriterEffect>().Finish();
		rightText.GetComponent<TypewriterEffect>().Finish();
		isTypewriterFinished = true;
		currentLeftActor = null;
		currentRightActor = null;

		// Runs before npcDialogStarter is cleared so the starter is still reset.
		ReturnActorsToNeutral();
	
		// Store conersation title in table here, before setting currentConversation to null
		var data = new System.Collections.Hashtable();
		// The title is read before currentConversation is cleared. A skip with no conversation
		// reports "skipped".
		if(currentConversation != null)
		{
			data["title"] = currentConversation.Title;
		}
		else
		{
			data["title"] = "skipped";
		}
		
		npcDialogStarter = null;
		// Clearing these ends the UpdateCameraForEntry loop and stops NotifyActors in LateUpdate.
		currentConversation = null;
		currentEntry = null;
		
		yield return StartCoroutine(HideWidget(Widget));

		if (newConversation != null)
		{
			StartCoroutine(RunDialog(newConversation));
			StartCoroutine(ShowWidget(Widget));
		}
		else
		{
			// Only cleared when no new conversation follows, so input stays blocked between two
			// back-to-back dialogs.
			PlayerMotionScript.isInDialog = false;
			
			NotificationCenter.PostNotification("NotificationDialogDone", this, data);
		}
	}
	
	private IEnumerator ShowLeftActor(CDActor leftActor, String emotionName)
	{		
		if (currentLeftActor != null && currentLeftActor != leftActor)
		{
			//hide left widget
			yield return StartCoroutine(HideWidget(leftHeadIconWidget));
		}
		
		currentLeftActor = leftActor;
		if (leftActor != null && currentEntry != null)
		{
			yield return ShowActorEmotion(leftActor.Name, emotionName, true, currentEntry.IsActorLeft);	
		}
		else
		{
			leftHeadIconWidget.gameObject.SetActive(false);
		}
	}
	
	private IEnumerator ShowRightActor(CDActor rightActor, String emotionName)
	{
		if (currentRightActor != null && currentRightActor != rightActor)
		{
			//hide right widget
			yield return StartCoroutine(HideWidget(rightHeadIconWidget));
		}
		currentRightActor = rightActor;
		if (rightActor != null)
		{
			// Unlike the left side, currentEntry is not checked for null here.
			yield return ShowActorEmotion(rightActor.Name, emotionName, false, !currentEntry.IsActorLeft);	
		}
		else 
		{
			rightHeadIconWidget.gameObject.SetActive(false);	
		}	
	}
	
	private IEnumerator RunDialog(CDConversation conversation)
	{	
		yield return null;
		
		// Set the current conversation first, so that checks use the right info.
		currentConversation = conversation;
		
		// Skip the dummy root and skip to the first dialogentry
		CDDialogEntry entry = conversation.DialogEntries.Values.First();
		// The first value in DialogEntries is the root entry and is never shown; its
		// NextDialogEntry must point at a real entry or the indexer throws.
		entry = conversation.DialogEntries[entry.NextDialogEntry];
		
		currentEntry = entry;
		// Started by string name so StopDialogRoutine can stop it with
		// StopCoroutine("UpdateCameraForEntry"). Started with an IEnumerator, that call would not
		// find it.
		StartCoroutine("UpdateCameraForEntry");
		// Walks the whole chain once so ReturnActorsToNeutral can reset every actor that speaks or
		// is spoken to, not only the current pair.
		SetActors(conversation, entry);
		
		usePress = UsePress.listening;
		
		AudioController.Play("DialogUp");
		
		// Run the conversation
		do
		{
			GameObject cameraLookAtGO = GameObject.Find(entry.CameraLookAtTarget);
			if (cameraLookAtGO != null)
			{
				specificCameraLookAtPosition = cameraLookAtGO.transform.position;
			}
			else
			{
				specificCameraLookAtPosition = Vector3.zero;
			}
			
			yield return StartCoroutine(RunDialogEntry(entry));
			
			yield return StartCoroutine(WaitForTypeWriterRoutine());

			// Same end marker as in SetActors: int.MinValue means no next line, which ends the
			// loop and the conversation.
			if (entry.NextDialogEntry != int.MinValue)
			{
				AudioController.Play("DialogSwitch");
				entry = conversation.DialogEntries[entry.NextDialogEntry];
			}
			else
			{
				entry = null;
			}
		}
		while (entry != null);
		
		//the dialog has ended, reset the actors back to their states
		yield return StartCoroutine(StopDialogRoutine());
	}
	
	private void LateUpdate()
	{
		if(currentEntry != null)
		{
			NotifyActors(currentEntry.Actor, currentEntry.Conversant);
		}
	}
	
	/// <summary>
	/// Two phases: the first Use press finishes the typing; a second press, after listening is set
	/// again, moves to the next line.
	/// </summary>
	private IEnumerator WaitForTypeWriterRoutine()
	{
		TypewriterEffect typeWriterEffect = null;
		
		if (useLeftPanel)
		{
			typeWriterEffect = leftText.GetComponent<TypewriterEffect>();
		}
		else
		{
			typeWriterEffect = rightText.GetComponent<TypewriterEffect>();
		}
		
		usePress = UsePress.listening;
		
		// isTypewriterFinished is set by OnTypewriterFinished, called from outside this class; if
		// it never comes, only a Use press leaves this loop.
		while (!isTypewriterFinished)
		{
			if (usePress != UsePress.listening)
			{
				typeWriterEffect.Finish();
				break;
			}
			
			yield return null;
		}
		
		string reticle = interactButtonHelperObject.GetIconSpriteNameForAction(actionSet.Interact);
		interactButtonIcon.spriteName = reticle;
		
		// Only show the interact button if there is a reticle
		if (!string.IsNullOrEmpty(reticle))
		{
			interactButtonIcon.parent.alpha = 1;
			interactButtonIcon.MakePixelPerfect();
		}
		else
		{
			interactButtonIcon.parent.alpha = 0;
		}
		
		// Reset after the first loop so the press that skipped the typing does not also skip the
		// line.
		usePress = UsePress.listening;
		
		while (usePress == UsePress.listening)
		{
			yield return null;	
		}
		
		interactButtonIcon.parent.alpha = 0;
	}
	
	public void OnTypewriterFinished()
	{
		isTypewriterFinished = true;
	}
	
	/// <summary>
	/// Presses count only while listening; repeats are ignored until the dialog resets the state to
	/// listening.
	/// </summary>
	private void OnUse(Notification notification)
	{
		if (usePress == UsePress.listening)
		{
			usePress = UsePress.press;
		}
	}
	
	/// <summary>
	/// Posts the entry to listeners first, then swaps portraits, and only then sets the text so the
	/// typewriter starts from the beginning.
	/// </summary>
	private IEnumerator RunDialogEntry(CDDialogEntry entry)
	{
		currentEntry = entry;
		// The camera looks between this line's actors, so its routine starts again for each line.
		StopCoroutine("UpdateCameraForEntry");
		StartCoroutine("UpdateCameraForEntry");
		
		var parameters = new System.Collections.Hashtable();
		parameters[0] = entry;
		NotificationCenter.PostNotification("NotificationShowDialogEntry", this, parameters);


		if (entry.IsActorLeft)
		{
			CDActor oldActor = currentLeftActor;
			
			//set the actors
			StartCoroutine(ShowLeftActor(entry.Actor, entry.ActorEmotion));
			StartCoroutine(ShowRightActor(entry.Conversant, entry.ConversantEmotion));
			// The text box fades out and back in only when the speaker on this side changes.
			if (oldActor != entry.Actor)
			{
				//hide left widget
				yield return StartCoroutine(HideWidget(leftTextboxWidget));
				StartCoroutine(ShowWidget(leftTextboxWidget));
			}
			
			TypewriterEffect twEffect = leftText.gameObject.GetComponent<TypewriterEffect>();
			twEffect.ResetToBeginning();
			
			// Waits a frame after ResetToBeginning so the new text is typed out, not shown at
			// once.
			yield return new WaitForEndOfFrame();
			leftText.text = entry.Dialogue;
		}
		else
		{
			CDActor oldActor = currentRightActor;
			
			//set the actors
			StartCoroutine(ShowRightActor(entry.Actor, entry.ActorEmotion));
			StartCoroutine(ShowLeftActor(entry.Conversant, entry.ConversantEmotion));
			if (oldActor != entry.Actor)
			{
				//hide right widget
				yield return StartCoroutine(HideWidget(rightTextboxWidget));
				StartCoroutine(ShowWidget(rightTextboxWidget));
			}
			
			TypewriterEffect twEffect = rightText.gameObject.GetComponent<TypewriterEffect>();
			twEffect.ResetToBeginning();
			
			yield return new WaitForEndOfFrame();
			rightText.text = entry.Dialogue;
		}
		
		// Set after the text is assigned, so OnTypewriterFinished from the previous line cannot
		// end this one.
		isTypewriterFinished = false;
		
		// Only when this side's box is fully hidden: fades out the other box, fades this one in,
		// and picks which typewriter WaitForTypeWriterRoutine waits on.
		if (entry.IsActorLeft && leftTextboxWidget.alpha <= 0)
		{
			// fade in the dialog panel for the left text
			yield return StartCoroutine(HideWidget(rightTextboxWidget));
			yield return StartCoroutine(ShowWidget(leftTextboxWidget));
			
			useLeftPanel = true;
		}
		else if (!entry.IsActorLeft && rightTextboxWidget.alpha <= 0)
		{
			// fade in the dialog panel for the right text
			yield return StartCoroutine(HideWidget(leftTextboxWidget));
			yield return StartCoroutine(ShowWidget(rightTextboxWidget));
			
			useLeftPanel = false;
		}
	}

	/*
	 * Fadesthe widget in if it is not already faded in.
	 */
	private IEnumerator ShowWidget(UIRect widget)
	{
		// Exact comparison; an alpha like 0.9999 still runs a full-length fade.
		if (widget.alpha == 1) yield break;

		float startTime = Time.time;
		// The fade lasts as long as the last key time of the curve. Example: last key at 0.3 means
		// a 0.3 s fade. Progress is taken from the curve, so a curve ending below 1 snaps to full
		// alpha at the end.
		float endTime = Time.time + transitionAlphaIn[transitionAlphaIn.length - 1].time;
		float widgetAlpha = widget.alpha;

		if (widgetAlpha >= 1) yield break;

		while (Time.time < endTime)
		{
			float progress = transitionAlphaIn.Evaluate(Time.time - startTime);
			widget.alpha = Mathf.Lerp(widgetAlpha, 1, progress);
				
			yield return null;
		}
		
		widget.alpha = 1;
	}

	/*
	 * Fades out the widget in there is not already faded out.
	 */
	private IEnumerator HideWidget(UIRect widget)
	{
		// Same as ShowWidget, using transitionAlphaOut and ending at alpha 0.
		if (widget.alpha == 0) yield break;
		
		float startTime = Time.time;
		float endTime = Time.time + transitionAlphaOut[transitionAlphaOut.length - 1].time;
		float widgetAlpha = widget.alpha;

		if (widgetAlpha <= 0) yield break;

		while (Time.time < endTime)
		{
			float progress = transitionAlphaOut.Evaluate(Time.time - startTime);
			widget.alpha = Mathf.Lerp(widgetAlpha, 0, progress);
			
			yield return null;
		}
		
		widget.alpha = 0;
	}
	

	/*
	 * Disables all sprites in the list provided
	 */
	private void DisableSprites(IEnumerable<UISprite> sprites)
	{
		foreach (UISprite sprite in sprites)
		{
			sprite.gameObject.SetActive(false);
		}
	}


	private Coroutine ShowActorEmotion(String actorName, String emotionName, bool isLeft, bool isActor)
	{
		// "No-one" stands for an empty seat: no portrait, sound or animation, and the headshot is
		// left as it was.
		if (actorName == "No-one")
		{
			return null;
		}

		var emotionData = conversationData.GetActorEmotion(actorName, emotionName);

		if (emotionData == null) 
		{
			return null;
		}

		// -1 is the neutral animation, also used by ReturnActorsToNeutral. Indexes below -1 leave
		// animations alone.
		if (emotionData.animationIndex >= -1)
		{
			List<Character> characters = new List<Character>();
			
			Player player = CharactersController.Instance.player;
			Wyerd wyerd = CharactersController.Instance.wyerd;
			
			// The player is matched only by the actor name "Pier".
			if (player != null && actorName == "Pier")
				characters.Add(player);
			if (wyerd != null && actorName == wyerd.name)
				characters.Add(wyerd);
			
			string objectName = SOGameSettings.Instance.GetObjectNameFromActorName(actorName);
			var npcs = CharactersController.GetNPCsByName(actorName);
			npcs.AddRange(CharactersController.GetNPCsByName(objectName));
			
			// The starter is used only when no player, wyerd or NPC matched the name; then the
			// starter is animated for that actor.
			if (characters.Count == 0 && npcs.Count == 0 && !npcs.Contains(npcDialogStarter) && npcDialogStarter != null)
			{
				npcs.Add(npcDialogStarter);
			}
			
			npcs.ForEach(n => characters.Add(n));
			
			foreach(Character character in characters)
			{				
				character.SetConversationAnimation(emotionData.animationIndex);
			}
			
			//reset all npcs, that is not the npc(s) in the list
			if (npcs.Count != 0)
			{
				for (int i=0; i<participatingNPCs.Count; i++)
				{
					NPC n = participatingNPCs[i];
					if (!characters.Contains(n))
					{
						n.SetConversationAnimation(-1);
					}
				}
			}
		}
		
		// The emotion sound plays only for the speaker, not for the conversant shown opposite.
		if (!string.IsNullOrEmpty(emotionData.audio) && isActor)
		{
			AudioController.Play(emotionData.audio);
		}
		
		if (isLeft)
		{
			return SetLeftHeadShot(actorName, emotionData.icon);
		}
		
		return SetRightHeadShot(actorName, emotionData.icon);
	}

	private Coroutine SetLeftHeadShot(string actorName, string iconName)
	{
		if (!string.IsNullOrEmpty(iconName))
		{
			DisableSprites(avatarsLeft.Values);

			// The icon name is a format string whose {0} is replaced by "left" or "right"; a name
			// without a matching sprite leaves both sides blank.
			string spriteName = string.Format(iconName, "left");

			if (avatarsLeft.ContainsKey(spriteName))
			{
				avatarsLeft[spriteName].gameObject.SetActive(true);
			}

			//Check if there is an alias name instead to be displayed
			string aliasName = conversationData.GetAlternateActorName(actorName);

			if (!string.IsNullOrEmpty(aliasName))
			{
				actorName = aliasName;
			}

			// Underscores become spaces only on the left side; right names keep them.
			actorName = actorName.Replace('_', ' ');
			leftName.text = actorName.ToUpper();
			
			return StartCoroutine(ShowWidget(leftHeadIconWidget));
		}

		// An emotion without an icon hides the portrait but keeps the old name.
		return StartCoroutine(HideWidget(leftHeadIconWidget));
	}

	private Coroutine SetRightHeadShot(string actorName, string iconName)
	{
		if (!string.IsNullOrEmpty(iconName))
		{
			DisableSprites(avatarsRight.Values);

			string spriteName = string.Format(iconName , "right");

			if (avatarsRight.ContainsKey(spriteName))
			{
				avatarsRight[spriteName].gameObject.SetActive(true);
			}

			//Check if there is an alias name instead to be displayed
			string aliasName = conversationData.GetAlternateActorName(actorName);
			
			if (!string.IsNullOrEmpty(aliasName))
			{
				actorName = aliasName;
			}

			// Set before the shopkeeper override in NotifyActors, which may replace it.
			rightName.text = actorName.ToUpper();
			return StartCoroutine(ShowWidget(rightHeadIconWidget));
		}
		
		return StartCoroutine(HideWidget(rightHeadIconWidget));
	}
}
