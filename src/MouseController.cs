/*
 * Each frame while the game is not paused, UpdateInput turns the cursor into one world action. It
 * returns early if a ray from the UI camera hits the NGUI layer; otherwise it raycasts from the
 * main camera and classifies every hit with DetermineTargetType. SelectBestCommand then picks one
 * hit, which is broadcast as NotificationOnMouseHit and passed to MouseHit. MouseHit tracks press,
 * hold and release in isMouseDown, isMouseReleased and startMouseDownTime, and turns the action
 * set's buttons into calls to the MouseMove, Attack, StrongAttack and Use callbacks. Dialog
 * notifications set isShowingDialog, which stops ShowMouseIndicator from placing the click
 * particle.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class MouseController : InputController
{
	/// <summary>
	/// Posted once per frame for the selected hit, with a Hashtable holding "CommandType" and,
	/// unless the command is None, "Collider".
	/// </summary>
	public const string NotificationOnMouseHit = "NotificationOnMouseHit";
	/// <summary>
	/// Kinds of action a hovered collider can offer; SelectBestCommand ranks them when several
	/// colliders lie under the cursor.
	/// </summary>
	public enum MouseCommands
	{
		None = 0,
		Move = 1,
		MovePickup = 2,
		Attack = 3,
		Pickup = 4,
		Talk = 5,
		Shop = 6,
	}

	#region mouse
	/// <summary>
	/// World point of the last selected hit; it keeps its old value on frames where the cursor is
	/// over UI or hits nothing.
	/// </summary>
	public Vector3 currentMousePosition;
	/// <summary>
	/// Scroll values keyed by axis name, rewritten from the SwitchWeapon action at the end of each
	/// MouseHit.
	/// </summary>
	Dictionary<string, float> lastAxisValues = new Dictionary<string, float>();

	GameObject mouseIndicator;
	ParticleSystem circleMouse;

	Terrain currentTerrain;

	protected void Awake( )
	{
		// Create input axes for scroll
		lastAxisValues[ "Mouse Scroll Up" ] = 0f;
		lastAxisValues[ "Mouse Scroll Down" ] = 0f;

		// The indicator is created once and only moved and re-emitted on later clicks.
		mouseIndicator = Instantiate( Resources.Load( "Particles/Circle_Mouse" ) ) as GameObject;
		circleMouse = mouseIndicator.GetComponent<ParticleSystem>();

		// If no object named Terrain exists, currentTerrain stays null and ShowMouseIndicator
		// falls back to offsetting along this transform's up axis.
		GameObject levelTerrain = GameObject.Find( "Terrain" );
		if( levelTerrain != null )
		{
			currentTerrain = levelTerrain.GetComponentInChildren<Terrain>();
		}
	}

	void Start()
	{
		// These subscriptions are removed in OnDestroy with the same name and handler pairs.
		NotificationCenter.AddObserver( this, "NotificationShowDialog", OnShowDialog );
		NotificationCenter.AddObserver( this, "NotificationDialogDone", OnHideDialog );
	}
	
	void OnDestroy( )
	{
		NotificationCenter.RemoveObserver( this, "NotificationShowDialog", OnShowDialog );
		NotificationCenter.RemoveObserver( this, "NotificationDialogDone", OnHideDialog );
	}

	void OnHideDialog( Notification notification )
	{
		isShowingDialog = false;
	}
	
	void OnShowDialog( Notification notification )
	{
		isShowingDialog = true;
	}

	/// <summary>
	/// True once a press recorded by MouseHit has lasted over 0.25 s of unscaled time, e.g. a press
	/// at 10.0 reads true at 10.3; a startMouseDownTime of 0 means no press is in progress.
	/// </summary>
	public bool HoldMouseDown
	{
		get { if( Time.unscaledTime - startMouseDownTime > 0.25f && startMouseDownTime != 0 )
			{
				return true;
			}
			return false;
		}
	}

	public override void UpdateInput(CotDActionSet actionSet)
	{
		if( !Singleton<GameController>.Instance.isPaused )
		{
			// Get the mouse ray in lightmapped NGUI 
			Camera CurrentUICamera = UICamera.currentCamera;
			if( CurrentUICamera == null )
			{
				return;
			}

			//Check if mouse is over a UI element
			Vector3 mousePos = Input.mousePosition;
			mousePos.z = 0;
			Ray rayUi = CurrentUICamera.ScreenPointToRay(mousePos);
			// Any hit on the NGUI layer means the cursor is over UI, so no world command is chosen
			// this frame.
			RaycastHit[] hitsUI = Physics.RaycastAll( rayUi, float.PositiveInfinity, 1 << LayerMask.NameToLayer( "NGUI" ) );
			if( hitsUI.Length > 0 )
			{
				return;
			}

			// Get the mouse ray in lightmapped Mouse Only
			Camera CurrentMainCamera = Camera.main;
			if( CurrentMainCamera == null )
			{
				return;
			}

			Ray ray = CurrentMainCamera.ScreenPointToRay(mousePos);

			// Mask of every layer except IgnoreMouse and IgnoreMouseRagdoll.
			int interactionLayer = ~(1 << LayerMask.NameToLayer("IgnoreMouse") | 1 << LayerMask.NameToLayer("IgnoreMouseRagdoll"));
			RaycastHit[] hits = Physics.RaycastAll( ray, 999f, interactionLayer );
			//Remove pier from the RaycastHits
			hits = hits.Where( r => r.transform.name != "Pier" ).ToArray();
			if( hits.Length > 0 )
			{
				// possibleCommands is index-parallel to hits.
				MouseCommands[] possibleCommands = new MouseCommands[ hits.Length ];

				for( int i = 0 ; i < hits.Length ; i++ )
				{
					possibleCommands[ i ] = DetermineTargetType( hits[ i ].collider );
				}
				int selectedRaycast = SelectBestCommand( possibleCommands, hits );
				RaycastHit hit = hits[ selectedRaycast ];

				currentMousePosition = hit.point;

				MouseCommands commandType = possibleCommands[ selectedRaycast ];
				Hashtable data = new Hashtable();
				data[ "CommandType" ] = commandType;
				if( commandType != MouseCommands.None )
				{
					data[ "Collider" ] = hits[ selectedRaycast ].collider;
				}
				NotificationCenter.PostNotification( NotificationOnMouseHit, this, data );

				// With no hits left, MouseHit is skipped, so press state and axis values are not
				// updated this frame.
				MouseHit( actionSet, hit.collider.gameObject, hit.point, commandType );
			}
		}
	}

	public bool isMouseDown;
	public bool isMouseReleased;
	public float startMouseDownTime;
	bool isShowingDialog;

	void MouseHit( CotDActionSet actionSet, GameObject hitGO, Vector3 hitPos, MouseCommands command )
	{
		#region StrongAttack
		// Fires on the frame SpecialAttack is pressed, regardless of what is hovered.
		if( actionSet.SpecialAttack.WasPressed && StrongAttack != null )
		{
			if( !Application.isEditor )
			{
				StrongAttack( null );
			}
			else if( Application.isEditor || Debug.isDebugBuild )
			{
				StrongAttack( null );
			}
		}
		#endregion

		#region ForceAttack
		// Holding ForceAttack skips press tracking and treats the target as Attack; the forced
		// attack itself fires only while SimpleAttack is also held and quick attack is unlocked or
		// running in the editor.
		if(actionSet.ForceAttack.IsPressed)
		{
			if( actionSet.SimpleAttack.IsPressed && Attack != null )
			{
				if( PlayerValues.QuickAttackUnlocked || Application.isEditor )
				{
					Attack( hitGO , true );
				}
			}
			command = MouseCommands.Attack;
		}
		#endregion
		else
		{
			#region isMouseDown and isMouseRelased
			if( actionSet.Move.IsPressed || actionSet.SimpleAttack.IsPressed || actionSet.Interact.IsPressed )
			{
				// The start time is recorded only on the first held frame, so HoldMouseDown
				// measures from the initial press.
				if( !isMouseDown )
				{
					startMouseDownTime = Time.unscaledTime;
				}
				isMouseDown = true;
				isMouseReleased = false;
			}
			else
			{
				// HoldMouseDown must be read before startMouseDownTime is zeroed; a short click
				// leaves isMouseReleased false, a hold over 0.25 s sets it true for this frame.
				if( HoldMouseDown )
				{
					isMouseReleased = true;
				}
				else
				{
					isMouseReleased = false;
				}
				isMouseDown = false;
				startMouseDownTime = 0;
			}
			#endregion

			if( actionSet.Move.IsPressed || actionSet.SimpleAttack.IsPressed || actionSet.Interact.IsPressed )
			{
				#region Mouse Indicator
				// The indicator appears only on the first frame of a press over walkable ground,
				// not on every held frame.
				if( command == MouseCommands.Move &&
				    mouseIndicator != null &&
				    Singleton<GameState>.Instance.EnableControls )
				{
					if( actionSet.Move.WasPressed || actionSet.SimpleAttack.WasPressed || actionSet.Interact.WasPressed )
					{
						ShowMouseIndicator( hitGO, hitPos );
					}
				}
				#endregion

				// Move and MovePickup request movement on every frame the button stays held.
				if( command == MouseCommands.Move ||
				    command == MouseCommands.MovePickup )
				{
					if( MouseMove != null )
						MouseMove( null );
				}
				else if( command == MouseCommands.Attack &&
				         actionSet.SimpleAttack.IsPressed &&
				         ( PlayerValues.QuickAttackUnlocked || Application.isEditor ) )
				{
					Attack( hitGO , false );
				}
				else if( HoldMouseDown && //When hold mouse down
				         ( command == MouseCommands.Pickup || 
				  		   command == MouseCommands.Talk || 
				  		   command == MouseCommands.Shop ) ) //When mouse is over an interactive object
				{
					if( MouseMove != null )
						MouseMove( null );
				}
				else if( command == MouseCommands.Pickup && actionSet.Interact.WasPressed )
				{
					Use( hitGO );
				}
				else if ( command == MouseCommands.Talk && actionSet.Interact.WasPressed )
				{
					Use( hitGO );
				}
				else if( command == MouseCommands.Shop && actionSet.Interact.WasPressed )
				{
					Use( hitGO );
				}
			}
		}
		
		UpdatedAxisValues( actionSet );
	}

	/// <summary>
	/// Places the click particle slightly above the hit point, aligned to the terrain surface when
	/// the hit is not itself terrain.
	/// </summary>
	void ShowMouseIndicator( GameObject hitGO, Vector3 hitPos )
	{
		if( isShowingDialog )
		{
			return;
		}

		if( hitGO.tag == "Terrain" )
		{
			mouseIndicator.transform.position = hitPos + transform.up * 0.2f;
		}
		else if( currentTerrain != null )
		{

			// GetInterpolatedNormal takes 0..1 coordinates: a terrain at x=100 with width 200 and
			// a hit at x=150 gives local x 50 and normX 0.25.
			Vector3 terrainLocalPosition = hitPos - currentTerrain.transform.position;
			float normX = terrainLocalPosition.x / currentTerrain.terrainData.size.x;
			float normZ = terrainLocalPosition.z / currentTerrain.terrainData.size.z;
			
			Vector3 terrainNormal = currentTerrain.terrainData.GetInterpolatedNormal( normX, normZ );
			terrainNormal.Normalize();

			// SampleHeight is relative to the terrain's origin, so its y is added; replacing
			// hitPos.y drops the indicator onto the ground below a non-terrain hit.
			float terrainHeight = currentTerrain.SampleHeight( hitPos ) + currentTerrain.transform.position.y;

			hitPos.y = terrainHeight;

			Vector3 indicatorPos = hitPos + ( terrainNormal * 0.2f );

			mouseIndicator.transform.position = indicatorPos;
			mouseIndicator.transform.rotation = Quaternion.LookRotation( terrainNormal );
		}
		else
		{
			mouseIndicator.transform.position = hitPos + transform.up * 0.2f;
		}

		if( circleMouse != null )
		{
			// Clearing a still-playing ring before emitting keeps only the newest one visible.
			if( circleMouse.isPlaying )
			{
				circleMouse.Clear();
			}
			circleMouse.Emit( 1 );
		}
	}

	/// <summary>
	/// Returns the chosen hit index: the first Attack wins at once; a later Pickup or MovePickup
	/// replaces any choice; Shop and Talk replace anything but Pickup; Move replaces only None,
	/// Move or MovePickup. With [Move, Talk, Move] the result is 1. If all are None, index 0 is
	/// returned.
	/// </summary>
	int SelectBestCommand( MouseCommands[] possibleCommands, RaycastHit[] hits )
	{
		int selectedHit = 0;
		MouseCommands currentCommand = MouseCommands.None;
		RaycastHit currentHit = new RaycastHit();
		for( int i = 0 ; i < possibleCommands.Length ; i++ )
		{
			MouseCommands tempCommand = possibleCommands[ i ];
			RaycastHit tempHit = hits[ i ];
			switch( tempCommand )
			{
			case MouseCommands.Attack:
				return i;
			case MouseCommands.Pickup:
			case MouseCommands.MovePickup:
				currentHit = tempHit;
				currentCommand = tempCommand;
				selectedHit = i;
				break;
			case MouseCommands.Shop:
				if( currentCommand != MouseCommands.Pickup )
				{
					currentHit = tempHit;
					currentCommand = tempCommand;
					selectedHit = i;
				}
				break;
			case MouseCommands.Talk:
				if( tempCommand != MouseCommands.Shop && currentCommand != MouseCommands.Pickup )
				{
					currentHit = tempHit;
					currentCommand = tempCommand;
					selectedHit = i;
				}
				break;
			case MouseCommands.Move:
				if( currentCommand != MouseCommands.Shop && currentCommand != MouseCommands.Pickup && currentCommand != MouseCommands.Talk )
				{
					// currentHit.transform is null until a hit is stored; once a Terrain-tagged
					// Move is held, a later non-terrain Move cannot replace it.
					if( currentHit.transform != null && currentHit.collider.tag == "Terrain" && tempHit.collider.tag != "Terrain" )
					{
						continue;
					}
					currentHit = tempHit;
					currentCommand = tempCommand;
					selectedHit = i;
				}
				break;
			default:
				break;
			}
		}
		return selectedHit;
	}

	/// <summary>
	/// Checks run in order and the first match wins, so an object with several components gets the
	/// command of the earliest check.
	/// </summary>
	MouseCommands DetermineTargetType( Collider otherCollider )
	{
		GameObject otherGameObject = otherCollider.gameObject;
		// The layer is read from the hit collider itself, before any MouseCollider redirect below.
		string goLayer = LayerMask.LayerToName(otherGameObject.layer);

		// A collider named MouseCollider stands in for its parent, so every component lookup below
		// uses the parent.
		if( otherGameObject.name == "MouseCollider" )
		{
			otherGameObject = otherGameObject.transform.parent.gameObject;
		}

		// Colliders whose parent is the player's object are never targets.
		if (otherGameObject.transform.parent != null &&
		    Singleton<CharactersController>.Instance.player != null &&
		    otherGameObject.transform.parent.gameObject == Singleton<CharactersController>.Instance.player.gameObject){
			return MouseCommands.None;
		}

		//to prevent the mousecontroller from detecting the hit1 colliders
		if( !otherCollider.isTrigger )
		{
			//Is Terrain
			if( otherGameObject.CompareTag( "Terrain" ) )
			{
				return MouseCommands.Move;
			}

			TerrainCollider terrainCollider = otherGameObject.GetComponent<TerrainCollider>();
			if( terrainCollider != null )
			{
				return MouseCommands.Move;
			}

			//Is attackable & not dead
			DestructableScript destructableObject = otherGameObject.GetComponent<DestructableScript>();
			if( destructableObject != null && !destructableObject.isBroken )
			{
				return MouseCommands.Attack;
			}

			//Is container
			TreasureChest treasureChest = otherGameObject.GetComponent<TreasureChest>();
			if( treasureChest != null && !treasureChest.isOpened )
			{
				return MouseCommands.Pickup;
			}
		}

		// An unbefriended Wyerd is attacked; a befriended one is talked to only when it has talk
		// flags set, otherwise later checks decide.
		Wyerd wyerd = otherGameObject.GetComponent<Wyerd>( );
		if( wyerd != null )
		{
			//When befriended talk to
			if( ! PlayerValues.BefriendedWyerd )
			{
				return MouseCommands.Attack;
			}
			else
			{
				if( wyerd.mainTalkTo || wyerd.casualTalkTo )
				{
					return MouseCommands.Talk;
				}
			}
		}

		//Is NPC
		if( goLayer == "MouseOnly" )
		{
			NPC npc = otherGameObject.GetComponent<NPC>();
			if( npc != null )
			{
				//Talk to
				if( npc.mainTalkTo || npc.casualTalkTo )
				{
					return MouseCommands.Talk;
				}
				//When enemy attack
				else if( npc.isEnemy && !npc.disableAttackBehaviour )
				{
					return MouseCommands.Attack;
				}
				else
				{
					Shopkeeper shopkeeper = otherGameObject.GetComponent<Shopkeeper>();
					if( shopkeeper != null && shopkeeper.canTrade )
					{
						return MouseCommands.Shop;
					}
				}
			}
		}

		//Is Item
		ItemTrigger itemTrigger = otherGameObject.GetComponent<ItemTrigger>();
		if( itemTrigger != null && itemTrigger.enabled )
		{
			return MouseCommands.Pickup;
		}

		//Is Coin
		CoinPickup coinPickup = otherGameObject.GetComponent<CoinPickup>();
		if( coinPickup != null )
		{
			return MouseCommands.MovePickup;
		}

		//Is Dialog
		DialogTrigger dialogTrigger = otherGameObject.GetComponent<DialogTrigger>();
		if( dialogTrigger != null )
		{
			return MouseCommands.Talk;
		}
		return MouseCommands.None;
	}

	/// <summary>
	/// True on a frame when any of mouse buttons 0 to 6 went down or came up; a button held
	/// steadily across frames does not count.
	/// </summary>
	public bool IsAnyButtonPressed( )
	{
		bool isMoveButtonDown = IsMouseDown( KeyCode.Mouse0 ) || IsMouseUp( KeyCode.Mouse0 );
		bool isMouse1Down = IsMouseDown( KeyCode.Mouse1 ) || IsMouseUp( KeyCode.Mouse1 );
		bool isMouse2Down = IsMouseDown( KeyCode.Mouse2 ) || IsMouseUp( KeyCode.Mouse2 );
		bool isMouse3Down = IsMouseDown( KeyCode.Mouse3 ) || IsMouseUp( KeyCode.Mouse3 );
		bool isMouse4Down = IsMouseDown( KeyCode.Mouse4 ) || IsMouseUp( KeyCode.Mouse4 );
		bool isMouse5Down = IsMouseDown( KeyCode.Mouse5 ) || IsMouseUp( KeyCode.Mouse5 );
		bool isMouse6Down = IsMouseDown( KeyCode.Mouse6 ) || IsMouseUp( KeyCode.Mouse6 );

		return isMoveButtonDown || isMouse1Down || isMouse2Down || isMouse3Down || isMouse4Down || isMouse5Down || isMouse6Down;
	}

	/// <summary>
	/// Stores 1 while SwitchWeapon is held and 0 otherwise.
	/// </summary>
	void UpdatedAxisValues( CotDActionSet actionSet )
	{
		lastAxisValues[ "Mouse Scroll Up" ] = actionSet.SwitchWeapon.IsPressed ? 1 : 0;
		lastAxisValues[ "Mouse Scroll Down" ] = actionSet.SwitchWeapon.IsPressed ? 1 : 0;
	}

	public bool IsMouseDown( KeyCode keyCode )
	{
		return Input.GetKeyDown( keyCode );
	}

	bool IsMouseUp( KeyCode keyCode )
	{
		return Input.GetKeyUp( keyCode );
	}
	#endregion
}
