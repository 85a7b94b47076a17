/*
 * Plays the named audio item when the selected trigger event reaches this UI object. canPlay
 * blocks hover, press, click and select sounds while this component or its UIButton is disabled.
 * The enable and disable triggers skip that check.
 */
using UnityEngine;

/// <summary>
/// This script plays an audiocontroller cound.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Play Audio Controller Sound")]
public class UIPlayAudioControllerSound : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
		OnEnable,
		OnDisable,
	}

	public string audioItemName;
	public Trigger trigger = Trigger.OnClick;

	/// <summary>
	/// Remembers the last hover or press state so that repeated identical events do not replay the
	/// sound. It is shared by both triggers because only one trigger is active.
	/// </summary>
	bool mIsOver = false;

	bool canPlay
	{
		get
		{
			if (!enabled) return false;
			UIButton btn = GetComponent<UIButton>();
			return (btn == null || btn.isEnabled);
		}
	}

	void OnEnable() { if (trigger == Trigger.OnEnable) AudioController.Play(audioItemName); }
	void OnDisable() { if (trigger == Trigger.OnDisable) AudioController.Play(audioItemName); }

	void OnHover (bool isOver)
	{
		if (trigger == Trigger.OnMouseOver)
		{
			if (mIsOver == isOver) return;
			mIsOver = isOver;
		}

		if (canPlay && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
		{
			AudioController.Play(audioItemName);
		}
	}

	void OnPress (bool isPressed)
	{
		if (trigger == Trigger.OnPress)
		{
			if (mIsOver == isPressed) return;
			mIsOver = isPressed;
		}

		if (canPlay && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
		{
			AudioController.Play(audioItemName);
		}
	}

	void OnClick () { if (canPlay && trigger == Trigger.OnClick) AudioController.Play(audioItemName); }

	void OnSelect (bool isSelected)
	{
		// Deselection always forwards to OnHover, but selection only does so under the controller
		// scheme, so controller focus acts like a mouse hover.
		if (canPlay && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller))
			OnHover(isSelected);
	}

	/// <summary>
	/// Plays regardless of trigger, which makes it the way to sound a Custom trigger, since no
	/// handler here reacts to Custom.
	/// </summary>
	public void Play()
	{
		AudioController.Play (audioItemName);
	}
}
