/*
 * Shows up to two button hints, a primary and a secondary slot. Requests arrive as notifications
 * whose Hashtable holds the keys "playerAction", "show" and "canBeSecondary". OnNewContextHelper
 * assigns each action to a slot, ShowView fills the slot's icon and text, and HideView frees it.
 * The whole widget's alpha is also zeroed for a while during saving, loading, game over and
 * dialogs. When the device or the key bindings change, the hints are redrawn or the bindings
 * reloaded.
 */
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using FENRIREX;

public class ContextSenstiveHelperViewController : ViewController
{
	public const string NotificationContextHelperPost = "NotificationContextHelperPost";
	public const string NotificationOnActiveDeviceChanged = "NotificationOnActiveDeviceChanged";
	public const string NotificationShowUpgradeTips = "NotificationShowUpgradeTips";

    public SOContextSensitiveHelper contextSensitiveHelper;

	[System.Serializable]
	public class HelperView
	{
		/// <summary>
		/// A null action marks the slot as free, and ActionName then returns an empty string.
		/// </summary>
		public PlayerAction playerAction;
		public bool canBeSecondary;
		public UIWidget widget;
		public UISprite sprite;
		public UILabel buttonLabel;
		public UILabel descriptionLabel;

		public string ActionName
		{
			get
			{
				if (playerAction == null)
				{
					return string.Empty;
				}
				return playerAction.Name;
			}
		}
	}

	public HelperView primaryObject;
	public HelperView secondaryObject;

	/// <summary>
	/// Its alpha hides or shows both slots at once.
	/// </summary>
	private UIWidget uiwidget;
	/// <summary>
	/// Loaded in Start and reloaded when key bindings change. OnDialogShowing reads its attack
	/// actions.
	/// </summary>
	private CotDActionSet actionSet;

	public override void Awake()
	{
		base.Awake();
		uiwidget = GetComponent<UIWidget>();
	}

	private void Start()
	{
		actionSet = CotDActionSet.LoadActionSet(string.Empty);
		
		NotificationCenter.AddObserver(this, NotificationContextHelperPost, OnNewContextHelper);
		NotificationCenter.AddObserver(this, NotificationOnActiveDeviceChanged, OnActiveDeviceChanged);
		NotificationCenter.AddObserver(this, NotificationShowUpgradeTips, OnUpgradeTips);
		NotificationCenter.AddObserver(this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);
		NotificationCenter.AddObserver(this, "NotificationShowLoadingSpinner", OnShowLoadSpinner);
		NotificationCenter.AddObserver(this, "NotificationShowSavingSpinner", OnShowSaveSpinner);
		NotificationCenter.AddObserver(this, "NotificationShowGameOverPanel", OnGameOver);
		NotificationCenter.AddObserver(this, "NotificationShowDialog", OnDialogShowing);
		NotificationCenter.AddObserver(this, "NotificationDialogDone", OnDialogDone);
		
		InputManager.OnActiveDeviceChanged += InputManager_OnActiveDeviceChanged;
	}

	public override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, NotificationContextHelperPost, OnNewContextHelper);
		NotificationCenter.RemoveObserver(this, NotificationOnActiveDeviceChanged, OnActiveDeviceChanged);
		NotificationCenter.RemoveObserver(this, NotificationShowUpgradeTips, OnUpgradeTips);
		NotificationCenter.RemoveObserver(this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);
		NotificationCenter.RemoveObserver(this, "NotificationShowLoadingSpinner", OnShowLoadSpinner);
		NotificationCenter.RemoveObserver(this, "NotificationShowSavingSpinner", OnShowSaveSpinner);
		NotificationCenter.RemoveObserver(this, "NotificationShowGameOverPanel", OnGameOver);
		NotificationCenter.RemoveObserver(this, "NotificationShowDialog", OnDialogShowing);
		NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
		
		InputManager.OnActiveDeviceChanged -= InputManager_OnActiveDeviceChanged;
		base.OnDestroy();
	}

	private void OnGameOver(Notification notification)
	{
		if (notification.Data != null)
		{
			// Needs a bool under "show". Waiting float.MaxValue keeps the helper hidden until
			// StopAllCoroutines cancels the wait in a dialog handler.
			bool show = (bool)notification.Data["show"];
			if (show)
			{
				StartCoroutine(TemporaryHelperHide(float.MaxValue));
			}
		}
	}

	private void InputManager_OnActiveDeviceChanged(InputDevice newInputDeviec)
	{
		// The handler ignores its argument, so null is passed.
		OnActiveDeviceChanged(null);
	}

	private void OnActiveDeviceChanged(Notification notification)
	{
		// Redraws each occupied slot so that its icon matches the new device.
		if (primaryObject.playerAction != null)
		{
			ShowView(primaryObject, primaryObject.playerAction, primaryObject.canBeSecondary);
		}

		if (secondaryObject.playerAction != null)
		{
			ShowView(secondaryObject, secondaryObject.playerAction, secondaryObject.canBeSecondary);
		}
	}

	private void OnKeyBindingsChanged(Notification obj)
	{
		actionSet = CotDActionSet.LoadActionSet(string.Empty);
	}

	private void OnShowSaveSpinner(Notification notification)
	{
		StartCoroutine(TemporaryHelperHide(5f));
	}

	private void OnShowLoadSpinner(Notification notification)
	{
		StartCoroutine(TemporaryHelperHide(SOGameSettings.Instance.LoadingFadeWaitingTime));
	}

	private void OnDialogShowing(Notification notification)
	{
		// Cancels any pending TemporaryHelperHide, which would otherwise set alpha back to 1 while
		// the dialog is open.
		StopAllCoroutines();
		uiwidget.alpha = 0f;
		
		Hashtable data = new Hashtable();
		// Hides both attack hints through the same path as external requests. The Hashtable is
		// reused, with only "playerAction" changed between the two posts.
		data["playerAction"] = actionSet.SimpleAttack;
		data["show"] = false;
		data["canBeSecondary"] = false;
		NotificationCenter.PostNotification(NotificationContextHelperPost, this, data);
		data["playerAction"] = actionSet.SpecialAttack;
		NotificationCenter.PostNotification(NotificationContextHelperPost, this, data);

		Hashtable upgradeTipData = new Hashtable();
		upgradeTipData["show"] = false;
		// Built directly and passed to OnUpgradeTips, so both slots are cleared.
		Notification upgradeNotification = new Notification(this, string.Empty, upgradeTipData);
			
		OnUpgradeTips(upgradeNotification);
	}

	private void OnDialogDone(Notification notification)
	{
		StopAllCoroutines();
		uiwidget.alpha = 1f;
	}

	private IEnumerator TemporaryHelperHide(float waitTime)
	{
		// Several of these can run at once. The first to finish sets alpha back to 1.
		uiwidget.alpha = 0f;
		yield return new WaitForSeconds(waitTime);
		uiwidget.alpha = 1f;
	}

	private void OnUpgradeTips(Notification notification)
	{
		if (notification == null || notification.Data == null || !notification.Data.ContainsKey("show"))
		{
			return;
		}

		bool show = (bool)notification.Data["show"];
		if (show)
		{
			// Uses fixed helper names with raw controls. This overload does not set the slot's
			// playerAction, so a device change will not redraw these hints.
			ShowView(primaryObject, InputManager.ActiveDevice.Action2, true, "CloseUpgrade");
			ShowView(secondaryObject, InputManager.ActiveDevice.Action1, true, "BuyUpgrade");
		}
		else
		{
			HideView(primaryObject);
			HideView(secondaryObject);
		}
	}

	private void OnNewContextHelper(Notification notification)
	{
		// Needs all three keys, and a non-null action because its Name is read.
		PlayerAction playerAction = notification.Data["playerAction"] as PlayerAction;
		string actionName = playerAction.Name;
		bool show = (bool)notification.Data["show"];
		bool canBeSecondary = (bool)notification.Data["canBeSecondary"];

		if (!show)
		{
			// When the primary is hidden while the secondary is filled, the secondary moves up.
			// Example: primary A, secondary B, hide A, then primary becomes B and secondary is
			// empty. As a result, the secondary is only filled while the primary is.
			if (secondaryObject.ActionName == actionName)
			{
				HideView(secondaryObject);
			}
			else if (primaryObject.ActionName == actionName)
			{
				if (secondaryObject.playerAction != null)
				{
					CopyViewToOtherView(secondaryObject, primaryObject);
					HideView(secondaryObject);
				}
				else
				{
					HideView(primaryObject);
				}
			}
		}
		else
		{
			// Compares by reference, so a repeated show for an action already displayed does
			// nothing.
			if (primaryObject.playerAction == playerAction || secondaryObject.playerAction == playerAction)
			{
				return;
			}

			// A free primary takes any action, whatever its canBeSecondary value.
			if (string.IsNullOrEmpty(primaryObject.ActionName))
			{
				ShowView(primaryObject, playerAction, canBeSecondary);
			}
			else 
			{
				// Example: primary A can be secondary and B arrives that cannot, so A moves to the
				// secondary slot and B takes the primary. If A could not be secondary, B replaces
				// it and A is dropped.
				if (!canBeSecondary)
				{
					if (primaryObject.canBeSecondary)
					{
						CopyViewToOtherView(primaryObject, secondaryObject);
					}
					ShowView(primaryObject, playerAction, canBeSecondary);
				}
				else
				{
					// Overwrites whatever the secondary slot held.
					ShowView(secondaryObject, playerAction, canBeSecondary);
				}
			}
		}
	}

	private void ShowView(HelperView view, PlayerAction playerAction, bool canBeSecondary)
	{
		Player player = CharactersController.Instance.player;
		// Returns without assigning the slot, so it keeps its previous state.
		if (player == null || player.IsDead())
		{
			return;
		}
		string actionName = playerAction.Name;
		SOContextSensitiveHelper.HelperObject helperObject = contextSensitiveHelper.FindHelperObject(actionName);
		string iconSprite = helperObject.GetIconSpriteNameForAction(playerAction);
		string helperText = helperObject.GetTextString();
		// Assigned before the icon check, so a slot without an icon still counts as occupied even
		// though its widget is hidden.
		view.playerAction = playerAction;
		view.canBeSecondary = canBeSecondary;
		if (string.IsNullOrEmpty(iconSprite))
		{
			view.descriptionLabel.text = string.Empty;
			view.widget.gameObject.SetActive(false);
			return;
		}

		// Keyboard-and-mouse icons clear both the sprite and the description. Either branch gives
		// the button label the same blank padding.
		if (!iconSprite.StartsWith("keyboardmouse_"))
		{
			view.sprite.spriteName = iconSprite;
			view.buttonLabel.text = "             ";
		}
		else
		{
			helperText = string.Empty;
			view.sprite.spriteName = string.Empty;
			view.buttonLabel.text = "             ";
		}
		view.descriptionLabel.text = helperText;
		view.widget.gameObject.SetActive(true);
		// MakePixelPerfect waits one frame after the widget is activated.
		StartCoroutine(DelayedPixelPerfect(view));
	}

	private void ShowView(HelperView view, InputControl inputControl, bool canBeSecondary, string actionName)
	{
		SOContextSensitiveHelper.HelperObject helperObject = contextSensitiveHelper.FindHelperObject(actionName);
		string iconSprite = helperObject.GetIconSpriteNameForInputControl(inputControl);
		string helperText = helperObject.GetTextString();
		if (string.IsNullOrEmpty(iconSprite))
		{
			view.descriptionLabel.text = string.Empty;
			view.widget.gameObject.SetActive(false);
			return;
		}

		if (!iconSprite.StartsWith("keyboardmouse_"))
		{
			view.sprite.spriteName = iconSprite;
			view.buttonLabel.text = "             ";
		}
		else
		{
			helperText = string.Empty;
			view.sprite.spriteName = string.Empty;
			view.buttonLabel.text = "             ";
		}
		view.descriptionLabel.text = helperText;
		view.widget.gameObject.SetActive(true);
		StartCoroutine(DelayedPixelPerfect(view));
	}

	private IEnumerator DelayedPixelPerfect(HelperView view)
	{
		yield return 0;
		view.sprite.MakePixelPerfect();
	}

	private void HideView(HelperView view)
	{
		// Clearing the action makes ActionName empty, so OnNewContextHelper treats the slot as
		// free.
		view.playerAction = null;
		view.canBeSecondary = false;
		view.descriptionLabel.text = string.Empty;
		view.buttonLabel.text = string.Empty;
		view.widget.gameObject.SetActive(false);
	}

	/// <summary>
	/// Copies canBeSecondary and the widget's active state too, so the moved hint shows as it did.
	/// </summary>
	private void CopyViewToOtherView(HelperView from, HelperView to)
	{
		// The source is left unchanged. Callers either hide it or overwrite it with ShowView
		// afterwards.
		to.playerAction = from.playerAction;
		to.canBeSecondary = from.canBeSecondary;
		to.widget.gameObject.SetActive(from.widget.gameObject.activeSelf);
		to.sprite.spriteName = from.sprite.spriteName;
		to.buttonLabel.text = from.buttonLabel.text;
		to.descriptionLabel.text = from.descriptionLabel.text;
	}
}
