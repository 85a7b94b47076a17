/*
 * Drives an outline highlight on a character through a HighlightingSystem Highlighter, deciding
 * again every frame in a coroutine until the character is dead. The outline comes from a forced
 * always-on flag, from the pointer being over the object or a linked collider, from a named object
 * standing in its trigger, or from a mission state. Pointer and cursor state arrive as
 * NotificationCenter messages. Objects with enableTriggerObject register with
 * MissionObjectsManager and read their initial state from it. Colours can be replaced at runtime
 * by a notification naming this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;

public class NPCHighlighting : MissionObject
{
	public Color highLightMouseOverColor = Color.white;
	public Color highLightTriggerObject = Color.white;
	public bool enableMousOver = false;
	public bool enableTriggerObject = false;
	public string triggerObjectNameHighlighter = "Pier";
	public GameObject mouseCollider;
	public bool alwaysOn = false;
	public bool seeThrough = false;

	private Highlighter highlighter;
	private Character npcCharacter;
	private bool mouseOver = false;
	private bool mouseDisabled = false;

	private bool objectInTrigger = false;
	private bool objectState = false;

	protected override void Start()
	{
		//Prepare highlighter
		if(highlighter == null)
		{
			highlighter = gameObject.AddComponent<Highlighter>();
			if(!seeThrough)
				highlighter.SeeThroughOff();
			else
				highlighter.SeeThroughOn();
		}
		if(npcCharacter != null)
				npcCharacter = GetComponent<Character>();

		//Start highlight runner
		StopAllCoroutines();
		StartCoroutine(HighLightCheckRunner());

		//Do these things only for objects that are states capable
		if(enableTriggerObject == true)
		{
			//ID
			ObjectIdentifier = string.Format("{0}_{1}_NPCHighlighting", LevelLoader.LoadedLevelName, name);
			MissionObjectsManager.RegisterObject(this);
			objectState = MissionObjectsManager.GetObjectState(this);
		}

		if (enableMousOver)
		{
			NotificationCenter.AddObserver(this, "NotificationOnMouseHit", OnMouseHitHighlightCheck);
			NotificationCenter.AddObserver(this, "NotificationOnCursorInvisible", OnCursorVisibility);
		}
		NotificationCenter.AddObserver(this, "NotificationSetHighlightColor", OnSetHighlightColor);

	}
	private void OnSetHighlightColor (Notification notification)
	{
		// Colour updates apply only to the object whose "level_object" name matches the "name" value;
		// an NPC is matched by its name before the "::State" suffix.
		string name = (string)notification.Data ["name"];
		NPC npc = npcCharacter as NPC;

		if (string.Format("{0}_{1}", LevelLoader.LoadedLevelName, npc != null ? npc.PrefixName : gameObject.name) == name)
		{
			highLightMouseOverColor = (Color)notification.Data ["mouseOverColor"];
			highLightTriggerObject = (Color)notification.Data ["enterTriggerColor"];
		}
	}

	private void OnEnable()
	{
		//Prepare highlighter
		if(highlighter == null)
		{
			highlighter = gameObject.AddComponent<Highlighter>();
		}
		npcCharacter = GetComponent<Character>();

		if(!seeThrough)
			highlighter.SeeThroughOff();
		else
			highlighter.SeeThroughOn();
		
		StopAllCoroutines();
		StartCoroutine(HighLightCheckRunner());
	}

	protected override void OnDestroy ()
	{
		if(enableTriggerObject == true)
		{
			MissionObjectsManager.UnRegisterObject(this);
		}
		if (enableMousOver)
		{
			NotificationCenter.RemoveObserver(this, "NotificationOnMouseHit", OnMouseHitHighlightCheck);
			NotificationCenter.RemoveObserver(this, "NotificationOnCursorInvisible", OnCursorVisibility);
		}
		NotificationCenter.RemoveObserver(this, "NotificationSetHighlightColor", OnSetHighlightColor);
		base.OnDestroy();
	}

	void OnTriggerEnter(Collider other)
	{
		// Trigger tracking is gated by enableMousOver, not by enableTriggerObject, and only a
		// collider whose name equals triggerObjectNameHighlighter counts.
		if(enableMousOver == false)
			return;

		if(other.name != triggerObjectNameHighlighter)
			return;
		
		objectInTrigger = true;
	}

	void OnTriggerExit(Collider other)
	{
		if(enableMousOver == false)
			return;

		if(other.name != triggerObjectNameHighlighter)
			return;
		
		objectInTrigger = false;
	}

	private void OnMouseHitHighlightCheck(Notification notification)
	{
		if(enableMousOver == false)
			return;
		
		// A hit with no "Collider" entry, or a hidden cursor, clears the pointer state.
		if (!notification.Data.ContainsKey("Collider") ||
			mouseDisabled)
		{
			mouseOver = false;
			return;
		}
		
		Collider collider = notification.Data["Collider"] as Collider;
		
		mouseOver = collider == gameObject.collider || collider == mouseCollider.collider;
	}

	private void OnCursorVisibility(Notification notification)
	{
		mouseDisabled = (bool) notification.Data["isDisabled"];
	}

	//Handles the highlight check if object is activated
	private IEnumerator HighLightCheckRunner()
	{
		while(!npcCharacter.IsDead())
		{
			//Always on override on Mouseover or objectstate
			if(alwaysOn)
			{
				highlighter.ConstantOn(highLightMouseOverColor);
			}
			else
			{
				bool highlightable = true;
				NPC npc = npcCharacter as NPC;
				if (npc == null)
				{
					highlightable = false;
				}
				else
				{
					// Only NPCs with casualTalkTo, mainTalkTo or isEnemy set can light up. Any
					// other Character stays dark whatever the pointer, trigger or state says.
					highlightable = (npc.casualTalkTo || npc.mainTalkTo || npc.isEnemy);
				}
				
				if (!highlightable)
				{
					highlighter.ConstantOff();
				}
				else if (mouseOver && !mouseDisabled || objectInTrigger)
				{
					highlighter.ConstantOn(highLightMouseOverColor);
				}
				else if(objectState == true)
				{
					highlighter.ConstantOn(highLightTriggerObject);
				}
				else
				{
					highlighter.ConstantOff();
				}
			}
			yield return null;
		}
		// Once the character dies the loop exits and the outline is switched off until OnEnable or
		// Start starts the runner again.
		highlighter.ConstantOff();
	}
	
	public override void SetState(bool state)
	{
		// The state is only read by the runner, which shows it on its next frame.
		objectState = state;
	}
}
