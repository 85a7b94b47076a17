/*
 * Highlights a world object in one colour through a Highlighter component, checked again every
 * frame by a coroutine while the object is active. The outline shows when the pointer is over the
 * object or its mouseCollider, when an object with a set name is inside its trigger, or when its
 * mission state is true. State-capable objects register with MissionObjectsManager and take their
 * initial state from it. SetState also enables or disables an ItemTrigger on the same object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HighlightingSystem;

public class ObjectHighlighting : MissionObject
{
	public Color highLightColor = Color.yellow;
	public bool enableMousOver = false;
	public bool enableTriggerObject = false;
	public string triggerObjectNameHighlighter = "Pier";
	public GameObject mouseCollider;

	private Highlighter highlighter;
	private bool objectInTrigger = false;
	private bool mouseOver = false;
	private bool mouseDisabled = false;
	private bool objectState = false;

	protected override void Start()
	{
		//Prepare highlighter
		highlighter = gameObject.AddComponent<Highlighter>();
		// See-through rendering is always off for these objects, unlike the configurable NPC
		// version.
		highlighter.SeeThroughOff();

		//Do these things only for objects that are states capable
		if(enableTriggerObject == true)
		{
			//ID
			ObjectIdentifier = string.Format("{0}_{1}_ObjectHighlighting", LevelLoader.LoadedLevelName, name);
			MissionObjectsManager.RegisterObject(this);
			objectState = MissionObjectsManager.GetObjectState(this);
		}

		StartCoroutine(HighLightCheckRunner());

		if (enableMousOver)
		{
			NotificationCenter.AddObserver(this, "NotificationOnMouseHit", OnMouseHitHighlightCheck);
			NotificationCenter.AddObserver(this, "NotificationOnCursorInvisible", OnCursorVisibility);
		}
		NotificationCenter.AddObserver(this, "NotificationSetHighlightColor", OnSetHighlightColor);
	}
	private void OnSetHighlightColor (Notification notification)
	{
		string name = (string)notification.Data ["name"];

		// Only the "enterTriggerColor" entry is used here. The name is matched against the level
		// name plus the object name, such as "Level1_Crate".
		if (string.Format("{0}_{1}", LevelLoader.LoadedLevelName, gameObject.name) == name)
		{
			highLightColor = (Color)notification.Data ["enterTriggerColor"];
		}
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

		if (!notification.Data.ContainsKey("Collider") ||
			mouseDisabled)
		{
			mouseOver = false;
			return;
		}

		Collider collider = notification.Data["Collider"] as Collider;
		
		// A hit on any other collider clears the pointer state.
		if(gameObject.collider != collider && mouseCollider.collider != collider)
		{
			mouseOver = false;
			return;
		}
		mouseOver = true;
	}

	private void OnCursorVisibility(Notification notification)
	{
		mouseDisabled = (bool) notification.Data["isDisabled"];
	}

	private IEnumerator HighLightCheckRunner()
	{
		// The loop ends once the object is deactivated. Pointer, trigger and state all use
		// highLightColor. The hidden-cursor check applies only to the pointer, not to the trigger.
		while(gameObject.activeSelf)
		{
			if(mouseOver && !mouseDisabled || objectInTrigger)
			{
				highlighter.ConstantOn(highLightColor);
			}
			else if(objectState)
			{
				highlighter.ConstantOn(highLightColor);
			}
			else
			{
				highlighter.ConstantOff();
			}
			yield return null;
		}
	}
	
	public override void SetState(bool state)
	{
		objectState = state;

		// The state also gates an ItemTrigger component on this object, which is disabled along
		// with the highlight when the state is false.
		ItemTrigger itemTrigger = GetComponent<ItemTrigger>();
		if(itemTrigger != null)
		{
			itemTrigger.enabled = state;
		}
	}
}
