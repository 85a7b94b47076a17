/*
 * Chooses the mouse cursor texture from what the mouse is over and hides the cursor after a period
 * without mouse activity. Update refreshes the force-attack state from the action set, hides or
 * shows the cursor against a deadline that movement or a held button pushes hideCursorInterval
 * seconds ahead, and switches to the Default cursor while paused. OnMouseHit maps the
 * MouseController command in each NotificationOnMouseHit to a named CursorEntry, adjusted while a
 * dialog is open or the force button is held. The hidden state is posted as
 * NotificationOnCursorInvisible and carried between instances through PlayerValues.IsMouseHidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CursorController : MonoBehaviour
{
	[System.Serializable]
	public class CursorEntry
	{
		/// <summary>
		/// Looked up by name; the code asks for Default, Move, Attack, Pickup and Talk.
		/// </summary>
		public string name;
		public Texture2D normal;
		public Texture2D hover;
		public Texture2D click;
		public Texture2D disabled;
	}
	/// <summary>
	/// The first entry is the cursor shown on Awake; a lookup for a name not in the list gives
	/// null, and SetCursor then leaves the cursor unchanged.
	/// </summary>
	public List<CursorEntry> cursors = new List<CursorEntry> ();

	/// <summary>
	/// Seconds without mouse activity before the cursor hides.
	/// </summary>
	public float hideCursorInterval = 3f;

	public const string NotificationOnCursorInvisible = "NotificationOnCursorInvisible";

	enum CursorState
	{
		normal,
		hover,
		click,
		disabled
	}
	
	private CursorEntry currentCursor;

	Vector2 curssorHotspot;

	/// <summary>
	/// Time.time deadline; once it has passed, Update hides the cursor.
	/// </summary>
	private float hideCursorTime;
	public bool IsHidden { get { return isCursorHidden; } }
	private bool isCursorHidden;

	private bool isShowingDialog = false;
	private bool isForceButtonDown = false;

	private Vector3 lastKnownMousePosition = Vector3.zero;

	private CotDActionSet actionSet;

	private void Awake ()
	{
		if (cursors.Count == 0) {
			Debug.LogError ("No cursors have been set in CursorController!");
			return;
		}

		if (PlayerValues.IsMouseHidden) {
			// Restores a hidden state: the deadline is put in the past and the mouse position
			// recorded, so the cursor stays hidden until the mouse moves or a button is held.
			hideCursorTime = Time.time - 1f;
			lastKnownMousePosition = Input.mousePosition;
			HideCursor ();
		}

		// The same hotspot is used for every cursor texture.
		curssorHotspot = new Vector2 (0, 8);
		SetCursor (cursors [0], curssorHotspot);
	}

	void Start ()
	{
		// Loaded here and reloaded on NotificationKeyBindingsChanged, so the force-attack check
		// follows the current bindings.
		actionSet = CotDActionSet.LoadActionSet ();
		NotificationCenter.AddObserver (this, "NotificationOnMouseHit", OnMouseHit);
		NotificationCenter.AddObserver (this, "NotificationShowDialog", OnShowDialog);
		NotificationCenter.AddObserver (this, "NotificationDialogDone", OnHideDialog);
		NotificationCenter.AddObserver (this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);
	}

	private void OnKeyBindingsChanged (Notification obj)
	{
		actionSet = CotDActionSet.LoadActionSet ();
	}

	void OnDestroy ()
	{
		// Stores the hidden state for the next CursorController, whose Awake reads it.
		PlayerValues.IsMouseHidden = this.IsHidden;
		NotificationCenter.RemoveObserver (this, "NotificationOnMouseHit", OnMouseHit);
		NotificationCenter.RemoveObserver (this, "NotificationShowDialog", OnShowDialog);
		NotificationCenter.RemoveObserver (this, "NotificationDialogDone", OnHideDialog);
		NotificationCenter.RemoveObserver (this, "NotificationKeyBindingsChanged", OnKeyBindingsChanged);
	}

	private void OnForceHold (bool newVal)
	{
		isForceButtonDown = newVal;
	}

	private void OnHideDialog (Notification notification)
	{
		isShowingDialog = false;
	}

	private void OnShowDialog (Notification notification)
	{
		isShowingDialog = true;
	}

	void Update ()
	{
		// Read every frame; OnMouseHit shows the Attack cursor while this is held.
		OnForceHold (actionSet.ForceAttack.IsPressed);

		if (Time.time > hideCursorTime) {
			if (!IsHidden) {
				HideCursor ();
			}
		} else {
			if (IsHidden) {
				ShowCursor ();
			}
		}

		// SetCursor skips the entry it already has, so this swap takes effect once per pause.
		if (Singleton<GameController>.Instance.isPaused && currentCursor.name != "Default") {
			CursorEntry cursor = cursors.FirstOrDefault (c => c.name == "Default");
			SetCursor (cursor, curssorHotspot);
		}

		// With an interval of 3 and activity at time 10, the cursor stays visible until time 13.
		Vector3 delta = Input.mousePosition - lastKnownMousePosition;
		lastKnownMousePosition = Input.mousePosition;

		if (delta.sqrMagnitude > 0 ||
		    Input.GetMouseButton (0) ||
		    Input.GetMouseButton (1) ||
		    Input.GetMouseButton (2)) {
			hideCursorTime = Time.time + hideCursorInterval;
		}
	}

	void HideCursor ()
	{
		Screen.showCursor = false;
		// Passing null restores the system cursor, which showCursor has just hidden.
		Cursor.SetCursor (null, curssorHotspot, CursorMode.Auto);
		isCursorHidden = true;

		Hashtable hash = new Hashtable ();
		hash ["isDisabled"] = isCursorHidden;

		NotificationCenter.PostNotification (NotificationOnCursorInvisible, this, hash);
	}

	void ShowCursor ()
	{
		Screen.showCursor = true;
		// Shows the normal texture of the current entry.
		Cursor.SetCursor (currentCursor.normal, curssorHotspot, CursorMode.Auto);
		isCursorHidden = false;

		Hashtable hash = new Hashtable ();
		hash ["isDisabled"] = isCursorHidden;

		NotificationCenter.PostNotification (NotificationOnCursorInvisible, this, hash);
	}

	void OnMouseHit (Notification notification)
	{
		Hashtable data = notification.Data;
		MouseController.MouseCommands command = (MouseController.MouseCommands)data ["CommandType"];

		// An open dialog reduces any command to None, which maps to the Default cursor.
		if (isShowingDialog)
			command = MouseController.MouseCommands.None;

		// Outside the editor, Attack shows the Move cursor until quick attack is unlocked; in the
		// editor the Attack cursor is always allowed.
		if (!Application.isEditor && command == MouseController.MouseCommands.Attack && !PlayerValues.QuickAttackUnlocked) {
			command = MouseController.MouseCommands.Move;
		}

		CursorEntry cursor = null;
		switch (command) {
		case MouseController.MouseCommands.Move:
			cursor = cursors.FirstOrDefault (c => c.name == "Move");
			break;
		case MouseController.MouseCommands.Attack:
			cursor = cursors.FirstOrDefault (c => c.name == "Attack");
			break;
		case MouseController.MouseCommands.MovePickup:
		case MouseController.MouseCommands.Pickup:
			cursor = cursors.FirstOrDefault (c => c.name == "Pickup");
			break;
		case MouseController.MouseCommands.Talk:
			cursor = cursors.FirstOrDefault (c => c.name == "Talk");
			break;
		// Shop reuses the Talk cursor.
		case MouseController.MouseCommands.Shop:
			cursor = cursors.FirstOrDefault (c => c.name == "Talk");
			break;
		case MouseController.MouseCommands.None:
			cursor = cursors.FirstOrDefault (c => c.name == "Default");
			break;
		default:
			cursor = cursors.FirstOrDefault (c => c.name == "Default");
			break;
		}

		// A held force-attack button takes precedence over every command, including the dialog
		// case.
		if (isForceButtonDown) {
			cursor = cursors.FirstOrDefault (c => c.name == "Attack");
		}
		SetCursor (cursor, curssorHotspot);
	}

	void SetCursor (CursorEntry newCursor, Vector2 offset = new Vector2 ())
	{
		// Reference comparison: setting the entry already in use does nothing.
		if (currentCursor == newCursor) {
			return;
		}
		if (newCursor != null) {
			Cursor.SetCursor (newCursor.normal, offset, CursorMode.Auto);
			currentCursor = newCursor;
		}
	}

	/// <summary>
	/// Picks one of the entry's four textures by state; this overload does not record the entry in
	/// currentCursor.
	/// </summary>
	void SetCursor (CursorEntry newCursor, CursorState state, Vector2 offset = new Vector2 ())
	{
		if (currentCursor == newCursor) {
			return;
		}
		if (newCursor == null) {
			return;
		}
		Texture2D texture = null;
		switch (state) {
		case CursorState.normal:
			texture = newCursor.normal;
			break;
		case CursorState.hover:
			texture = newCursor.hover;
			break;
		case CursorState.click:
			texture = newCursor.click;
			break;
		case CursorState.disabled:
			texture = newCursor.disabled;
			break;
		default:
			texture = newCursor.normal;
			break;
		}

		Cursor.SetCursor (texture, offset, CursorMode.Auto);
	}

	/// <summary>
	/// Re-applies the current hidden or shown state, texture and notification included.
	/// </summary>
	void OnApplicationFocus ()
	{
		if (IsHidden) {
			HideCursor ();
		} else {
			ShowCursor ();
		}
	}
}
