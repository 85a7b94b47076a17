/*
 * Runs the world map screen. Opening it pauses the game, halves the global volume and fades the
 * map widget in; closing it reverses those steps. NotificationCenter messages open and close the
 * map, and block it during dialogs, pause panels or explicit block requests. While the map is
 * open, keyboard or gamepad axes pan the map container within the map texture's bounds. A
 * fog-of-war texture kept in PlayerValues is cleared around the player's map position at load and
 * then on a timer. Movement, fades and the fog timer use unscaled time because the map runs with
 * Time.timeScale at zero.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;

public class WorldMapViewController : ViewController
{
	public const string NotificationShowWorldMap = "NotificationShowWorldMap";
	public const string NotificationBlockWorldMap = "NotificationBlockWorldMap";
	public const string NotificationUnlockWorldMap = "NotificationUnlockWorldMap";

	public InteractableElement closeButton;

	public UIWidget worldMapWidget;
	public GameObject mapContainer;
	public MapIndicatorViewer mapIndicatorPrefab;

	//variables for controll the map by controller
	public Vector2 controllerInputScale = new Vector2(100.0f, 100.0f);

	private MapIndicatorViewer mapIndicators;
	/// <summary>
	/// Set while a pause panel, dialog or block request is active; ShowWorldMap then refuses to
	/// open and plays the ActionDisabled sound.
	/// </summary>
	private bool dontShowMap;
	private bool isWorldmapActive = false;
	private UITexture fogTextureHolder;
	public Texture2D fogofwarShowableArea;
	/// <summary>
	/// Seconds of unscaled time between fog updates.
	/// </summary>
	public float fogUpdateInterval = 1.0f;
	private float fogUpdateTimer = 0.0f;
	private bool isWorldmapLoaded = false;
	/// <summary>
	/// The fade last started by ShowMap or HideMap, kept so that a later open or close can stop it
	/// before its callback runs.
	/// </summary>
	private Coroutine fadeRoutine;

	/// <summary>
	/// Start is a coroutine so it can wait frames for the shared fog texture before drawing on it.
	/// </summary>
	private IEnumerator Start ()
	{
		worldMapWidget.gameObject.SetActive(false);
		dontShowMap = false;

		mapIndicators = Instantiate(mapIndicatorPrefab) as MapIndicatorViewer;
		if (mapIndicators == null)
		{
			Debug.LogError("Failed to instantiate mapIndicatorPrefab!");
			yield break;
		}
		else
		{
			mapIndicators.transform.parent = mapContainer.transform;
			mapIndicators.transform.localScale = Vector3.one;
			mapIndicators.transform.localPosition = Vector3.zero;
		}
		
		NotificationCenter.AddObserver(this, "NotificationShowPausePanel", OnPause);
		NotificationCenter.AddObserver(this, NotificationShowWorldMap, ShowWorldMap);
		NotificationCenter.AddObserver(this, "NotificationShowDialog", OnBlockWorldMap);
		NotificationCenter.AddObserver(this, "NotificationDialogDone", OnUnlockWorldMap);
		NotificationCenter.AddObserver(this, NotificationBlockWorldMap, OnBlockWorldMap);
		NotificationCenter.AddObserver(this, NotificationUnlockWorldMap, OnUnlockWorldMap);

		//Setup fog of war texture
		UITexture containerTexture = mapContainer.GetComponent<UITexture>();
		if(containerTexture == null)
		{
			Debug.LogError("mapContainer does not have a UITexture!");
		}

		Transform mapSpaceTransform = null;
		if(containerTexture.panel == null)
		{
			mapSpaceTransform = containerTexture.transform.parent;
			if(mapSpaceTransform != null)
			{
				containerTexture.panel = mapSpaceTransform.GetComponent<UIPanel>();
			}
		}

		if(mapSpaceTransform != null)
		{
			fogTextureHolder = NGUITools.AddWidget<UITexture>(mapContainer.gameObject);
			fogTextureHolder.name = "tex_fog_of_war";
			// A fixed depth of 1009 sets the fog's draw order within the panel. Its size is copied
			// from the container texture so the overlay covers the same area.
			fogTextureHolder.depth = 1009;

			fogTextureHolder.width = containerTexture.width;
			fogTextureHolder.height = containerTexture.height;

			fogTextureHolder.pivot = UIWidget.Pivot.TopLeft;
			fogTextureHolder.transform.localPosition = Vector3.zero;
			
			// Waits until another component provides PlayerValues.fogTexture; the fog drawing and
			// isWorldmapLoaded both wait on it.
			while(PlayerValues.fogTexture == null)
			{
				yield return null;
			}

			yield return null; //Wait until mapIndicators has the player position

			if(PlayerValues.fogTexture == null)
			{
				Texture2D fogOfWarTexture = new Texture2D(512, 512, TextureFormat.ARGB32, false);
				FillTexture(fogOfWarTexture, SOGameSettings.Instance.fogOfWarColor);
				fogOfWarTexture.Apply();

				fogTextureHolder.mainTexture = fogOfWarTexture;
				PlayerValues.fogTexture = fogOfWarTexture;
			}
			else
			{
				fogTextureHolder.mainTexture = PlayerValues.fogTexture;
			}

			Vector2 mapPos = mapIndicators.GetPlayerMapPos();
			// Clears the fog around the starting position right away, so that area is already
			// revealed when the map is first opened.
			AddFogCircle(PlayerValues.fogTexture, (int)mapPos.x, (int)mapPos.y);
			PlayerValues.fogTexture.Apply();
		}

		isWorldmapLoaded = true;
	}

	private void FillTexture(Texture2D tex, Color col)
	{
		for(int y = 0; y < tex.height; ++y)
		{
			for(int x = 0; x < tex.width; ++x)
			{
				tex.SetPixel(x, y, col);
			}
		}
	}

	private void AddFogCircle(Texture2D tex, int cx, int cy)
	{
		if(fogofwarShowableArea != null && tex != null)
		{
			// Scales the map position into the fog texture's pixel space so the kernel is centred
			// on the player.
			cx = (int)((cx / MapIndicatorViewer.MapSize) * tex.width);
			cy = (int)((cy / MapIndicatorViewer.MapSize) * tex.height);

			int texKernelWidth = fogofwarShowableArea.width;
			int texKernelHalfWidth = texKernelWidth / 2;
			int texKernelHeight = fogofwarShowableArea.height;
			int texKernelHalfHeight = texKernelHeight / 2;

			for(int y = 0; y < texKernelHeight; ++y)
			{
				for(int x = 0; x < texKernelWidth; ++x)
				{
					Color kernelColor = fogofwarShowableArea.GetPixel(x, y);
					Color texColor = tex.GetPixel(cx + x - texKernelHalfWidth, cy + y - texKernelHalfHeight);

					// Alpha only ever decreases. Kernel pixels at 0.99 or higher are ignored, and
					// a pixel is written only where the kernel is more transparent, so revealed
					// areas stay revealed. For example, a texture alpha of 0.7 with a kernel alpha
					// of 0.3 becomes 0.3, while a kernel alpha of 0.8 leaves it at 0.7.
					if(kernelColor.a <= 0.99f && kernelColor.a < texColor.a)
					{
						texColor.a = kernelColor.a;
						tex.SetPixel(cx + x - texKernelHalfWidth, cy + y - texKernelHalfHeight, texColor);
					}
				}
			}
		}
	}

	T CopyComponent<T>(T original, GameObject destination) where T : Component
	{
		System.Type type = original.GetType();
		Component copy = destination.AddComponent(type);
		System.Reflection.FieldInfo[ ] fields = type.GetFields();
		foreach (System.Reflection.FieldInfo field in fields)
		{
			field.SetValue(copy, field.GetValue(original));
		}
		return copy as T;
	}

	public override void OnDestroy ()
	{
		NotificationCenter.RemoveObserver(this, "NotificationShowPausePanel", OnPause);
		NotificationCenter.RemoveObserver(this, NotificationShowWorldMap, ShowWorldMap);
		NotificationCenter.RemoveObserver(this, "NotificationShowDialog", OnBlockWorldMap);
		NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnUnlockWorldMap);
		NotificationCenter.RemoveObserver(this, NotificationBlockWorldMap, OnBlockWorldMap);
		NotificationCenter.RemoveObserver(this, NotificationUnlockWorldMap, OnUnlockWorldMap);
		base.OnDestroy ();
	}

	private void OnPause (Notification notification)
	{
		// A notification without data carries no "show" flag and is ignored.
		if (notification.Data.Count < 1)
		{
			return;
		}
		bool value = (bool)notification.Data ["show"];
		// A "show" value of true means the pause panel is opening, which blocks the map; false
		// opens access again.
		dontShowMap = value;

		if (value && isWorldmapActive)
		{
			// Stops a running fade so its completion callback cannot reactivate or hide the widget
			// after this call; Start keeps waiting for the fog texture.
			if (fadeRoutine != null) StopCoroutine(fadeRoutine);
			HideMap();
			GameController.Instance.Unpause ();
			AudioController.SetGlobalVolume(1.0f);
		}
	}

	private void ShowWorldMap (Notification notification)
	{
		if (dontShowMap)
		{
			AudioController.Play("ActionDisabled");
			return;
		}
		if (notification.Data.Count < 1)
		{
			return;
		}
		// Any running fade is stopped first so its callback cannot toggle the widget or the
		// controls after this request.
		if (fadeRoutine != null) StopCoroutine(fadeRoutine);
		// A missing or null "show" entry counts as a close request.
		bool showWorldMap = notification.Data ["show"] == null ? false : (bool)notification.Data ["show"];
		
		if(showWorldMap)
		{
			AudioController.Play("MapOpen");
			GameController.Instance.PauseGame ();
			ShowMap ();
			AudioController.SetGlobalVolume(0.5f);
		}
		// A close with no map shown, such as the map key under the pause menu's quit confirm or
		// options, leaves the game paused.
		else if (worldMapWidget.gameObject.activeSelf)
		{
			AudioController.Play("MapClose");
			GameController.Instance.Unpause ();
			HideMap ();
			AudioController.SetGlobalVolume(1.0f);
		}
	}

	private void UpdateFogOfWar()
	{
		if(!isWorldmapLoaded) { return; }

		fogUpdateTimer += Time.unscaledDeltaTime;
		if(fogUpdateTimer >= fogUpdateInterval)
		{
			fogUpdateTimer = 0.0f;

			Vector2 mapPos = mapIndicators.GetPlayerMapPos();
			if(mapPos != Vector2.zero && PlayerValues.fogTexture != null)
			{
				AddFogCircle(PlayerValues.fogTexture, (int)mapPos.x, (int)mapPos.y);

				if(PlayerValues.fogTexture != null)
				{
					PlayerValues.fogTexture.Apply();
				}
			}
		}
	}

	#region OnHover/OnClick Methods

	private void btn_close_OnHover (object value)
	{
		OnHover (value);
	}

	private void OnHover (object value)
	{
		GameObject objValue = ((SelectableImageButton)value).gameObject;
		CurrentlySelectedElement = objValue.GetComponent<InteractableElement> ();
	}

	private void btn_close_OnClick ()
	{
		AudioController.Play("ButtonPress");
		Hashtable args = new Hashtable();
		args["show"] = false;
		NotificationCenter.PostNotification (NotificationShowWorldMap, this, args);
	}

	#endregion

	#region Private methods

	private void OnBlockWorldMap (Notification notification)
	{
		dontShowMap = true;
	}

	private void OnUnlockWorldMap (Notification notification)
	{
		dontShowMap = false;
	}
	
	private void ShowMap()
	{
		// Posts the block notification that HideMap's unlock notification reverses.
		NotificationCenter.PostNotification ("NotificationBlockPausePanel", this, null);

		isWorldmapActive = true;
		worldMapWidget.gameObject.SetActive(true);
		// Controls stay off during the 0.2-second fade-in and are turned back on by its callback.
		GameState.Instance.EnableControls = false;
		fadeRoutine = StartCoroutine(ViewControllerFadeRoutine(worldMapWidget, 1.0f, delegate {
			GameState.Instance.EnableControls = true;
		}));

		mapIndicators.UpdateMap();

		FocusWorldMapOnPlayer();

		defaultFocus.SetFocus(false);
	}

	private void HideMap()
	{
		NotificationCenter.PostNotification ("NotificationUnlockPausePanel", this, null);

		isWorldmapActive = false;

		GameState.Instance.EnableControls = false;
		// The widget is deactivated only after the fade-out finishes, so stopping this fade early
		// leaves it active.
		fadeRoutine = StartCoroutine(ViewControllerFadeRoutine(worldMapWidget, 0.0f, delegate {
			worldMapWidget.gameObject.SetActive(false);
			GameState.Instance.EnableControls = true;
		}));
	}

	private void Update ()
	{
		//Controll map
		if(isWorldmapActive)
		{
			//Check how the map should be dragged
			float horizontalInput = 0.0f;
			float verticalInput = 0.0f;

			// On each direction the keyboard axis takes precedence over the generic axis, and only
			// one source is read per axis.
			if(Input.GetAxis("Vertical_Keyboard") != 0)
			{
				verticalInput = GetAxisValue("Vertical_Keyboard", false);
			}
			else if(Input.GetAxis("Vertical") != 0)
			{
				verticalInput = GetAxisValue("Vertical", false);
			}
			else
			{
				verticalInput = 0.0f;
			}

			if (Input.GetAxis("Horizontal_Keyboard") != 0)
			{
				horizontalInput = GetAxisValue("Horizontal_Keyboard", true);
			}
			else if (Input.GetAxis("Horizontal") != 0)
			{
				horizontalInput = GetAxisValue("Horizontal", true);
			}
			else
			{
				horizontalInput = 0.0f;
			}

			// GetAxisValue already negated the horizontal value, so negating it again passes the
			// raw axis sign to DragWorldMap.
			DragWorldMap(-horizontalInput, verticalInput);
		}

		UpdateFogOfWar();
	}

	float GetAxisValue(string key, bool invertVal)
	{
		if(IsKeyCode(key) == false)
		{
			float axisValue = Input.GetAxis(key);
			if(invertVal == false)
			{
				return axisValue;
			}
			return -axisValue;
		}

		// A name that parses as a KeyCode gives a fixed full-strength value instead of an axis
		// reading: +1 when invertVal is set, -1 otherwise.
		return invertVal ? 1 : -1;
	}

	bool IsKeyCode(string key) 
	{
		try
		{
			// Enum.Parse throws on names that are not KeyCode members, which is how non-key names
			// are detected.
			System.Enum.Parse(typeof(KeyCode), key);
		}
		catch(System.Exception e) 
		{
			return false;
		}
		return true;
	}

	private void DragWorldMap (float horizontalInput, float verticalInput)
	{
		if(horizontalInput == 0.0f && verticalInput == 0.0f)
		{
			return;
		}

		Vector3 newPos = mapContainer.transform.localPosition;
		// The container moves opposite to the view, so its position is negated into view space,
		// moved, clamped and negated back. For example, with a scale of 100 and a 0.02-second
		// frame, full input moves the view 2 units.
		newPos = -newPos;
		newPos += new Vector3(
			horizontalInput * controllerInputScale.x * Time.unscaledDeltaTime,
			verticalInput * controllerInputScale.y * Time.unscaledDeltaTime,
			0.0f );
		newPos = ClampToWorldMap(newPos);

		newPos = -newPos;
		mapContainer.transform.localPosition = newPos;
	}

	private void FocusWorldMapOnPlayer ()
	{
		UITexture tex = mapContainer.GetComponent<UITexture> ();
		Vector3 newPos = mapIndicators.GetPlayerMapPos ();

		Vector3 localPos = mapContainer.transform.localPosition;
		localPos = -localPos;
		localPos = newPos;
		Vector2 viewSize = tex.panel.GetViewSize ();
		// Offsets by half the view size so the player lands in the centre of the view rather than
		// at its top-left corner. The y half is added because map y grows upward.
		localPos -= new Vector3 (viewSize.x / 2f, -viewSize.y / 2f, 0);
		localPos = ClampToWorldMap (localPos);
		localPos = -localPos;

		mapContainer.transform.localPosition = localPos;

		return;
	}

	private Vector3 ClampToWorldMap (Vector3 pos)
	{
		UITexture tex = mapContainer.GetComponent<UITexture> ();

		Vector3[] corners = tex.localCorners;

		// NGUI orders localCorners as bottom-left, top-left, top-right, bottom-right, so index 1
		// is top-left and index 3 is bottom-right.
		Vector3 topLeftCorner = corners [1];
		if (pos.x < topLeftCorner.x)
		{
			pos.x = topLeftCorner.x;
		}
		if (pos.y > topLeftCorner.y)
		{
			pos.y = topLeftCorner.y;
		}

		Vector3 botRightCorner = corners [3];

		if (tex.panel == null)
		{
			Transform mapSpaceTransform = tex.transform.parent;
			if (mapSpaceTransform != null)
			{
				tex.panel = mapSpaceTransform.GetComponent<UIPanel> ();
			}
		}

		Vector2 viewSize = tex.panel.GetViewSize ();
		// Shrinks the allowed range by the view size so the view's far edge never passes the map
		// edge. For example, a map spanning x from -512 to 512 with a 400-wide view clamps x to
		// the range -512 to 112.
		botRightCorner.x -= viewSize.x;
		botRightCorner.y += viewSize.y;

		if (pos.x > botRightCorner.x)
		{
			pos.x = botRightCorner.x;
		}
		if (pos.y < botRightCorner.y)
		{
			pos.y = botRightCorner.y;
		}

		return pos;
	}

	IEnumerator ViewControllerFadeRoutine (UIWidget targetWidget, float targetAlpha, System.Action OnComplete)
	{
		// Eases in quadratically over 0.2 seconds of unscaled time, so it still runs while the
		// game is paused; at 0.1 seconds the progress is 0.25.
		float duration = 0.2f;
		float time = 0.0f;

		float initialAlpha = targetWidget.alpha;
		while(time < duration)
		{
			time += Time.unscaledDeltaTime;
			float progress = time / duration;
			progress = progress * progress;
			targetWidget.alpha = Mathf.Lerp(initialAlpha, targetAlpha, progress);
			yield return 0;
		}
		targetWidget.alpha = targetAlpha;

		if(OnComplete != null)
		{
			OnComplete();
		}	
	}

	#endregion
}
