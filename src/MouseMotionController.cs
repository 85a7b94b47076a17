/*
 * Moves the player toward a world-space MouseTarget transform, either steering along a
 * NavMeshAgent path or heading straight at the target. The agent's position and rotation updates
 * are turned off, so it only supplies paths, destinations and steering directions, while walking,
 * running and turning go through PlayerMotionScript. Move, Attack, Use, StartMouseMove and the
 * out-of-screen methods place the target and compute a path; UpdateMouseMotion then decides on
 * each call whether to turn, walk, run or stop from the flat distance to the target. TurnRoutine
 * runs every frame to slerp toward targetRotation and report the turn angle to the animator.
 * pathCalculated, mouseGotReleased and desiredDistance carry state between these calls.
 */
using UnityEngine;
using System.Collections;
using System;

public class MouseMotionController : MonoBehaviour
{
	PlayerMotionScript motionScript;
	
	//Mouse target
	public Transform MouseTarget {
		get {
			if( mouseTarget == null )
			{
				GameObject mouseTargetGO = new GameObject( "MouseTarget" );
				mouseTargetGO.transform.position = transform.position;
				mouseTarget = mouseTargetGO.transform;
			}
			return mouseTarget;
		
		}
		set {
			mouseTarget = value;
		}
	}
	Transform mouseTarget;

	//Navigation
	NavMeshAgent navigation;
	/// <summary>
	/// Within this flat distance, with the button up, UpdateMouseMotion begins its arrival
	/// handling.
	/// </summary>
	float navigationDistanceThreshold = 1.5f;
	/// <summary>
	/// Stop radius: it grows by desiredDistanceIncrease per second while approaching with the
	/// button up, e.g. 0.4 + 0.3 × 0.5 s = 0.55, and CalculatePath resets it to
	/// desiredDistanceInitialValue.
	/// </summary>
	float desiredDistance = .4f;
	float desiredDistanceInitialValue = .4f;
	float desiredDistanceIncrease = 0.3f;

	Quaternion targetRotation = Quaternion.identity;
	NavMeshPath navPath;

	/// <summary>
	/// Paths longer than this are refused unless the mouse is being held down.
	/// </summary>
	public float pathLengthThreshold = 30f;

	bool pathCalculated = false;
	bool isMovingToTarget = false;
	Animator anim;

	/// <summary>
	/// Set by StopMouseMotion and cleared when the mouse is pressed; while set, UpdateMouseMotion
	/// neither steers nor starts walking.
	/// </summary>
	bool mouseGotReleased = false;

	void Awake( )
	{
		player = GetComponent<Player>();
		anim = GetComponent<Animator>();

		//Mouse target
		MouseTarget = transform.FindChild( "MouseTarget" );
		if( mouseTarget == null )
		{
			MouseTarget = GameObject.Find( "MouseTarget" ).transform;
		}

		Vector3 prevPos = MouseTarget.position;
		MouseTarget.parent = null;
		MouseTarget.position = prevPos;
	}

	void Start( )
	{
		motionScript = GetComponent<PlayerMotionScript>();

		navigation = GetComponent<NavMeshAgent>();
		// The agent only computes paths; the transform is moved by PlayerMotionScript.
		navigation.updatePosition = false;
		navigation.updateRotation = false;

		StartCoroutine( TurnRoutine() );
	}

	public void UpdateMouseMotion()
	{
		// This is cleared before the early returns, so a press re-enables steering even while
		// paused or in dialog.
		if( motionScript.IsMouseDown )
		{
			mouseGotReleased = false;
		}

		if( MouseTarget == null )
		{
			return;
		}

		//Pausing
		if( Singleton<GameController>.Instance.isPaused )
		{
			return;
		}

		//When talking to an NPC
		if( PlayerMotionScript.isInDialog )
		{
			motionScript.StopMoving();
			StopNavigation();
			ResetMouseTarget();
			pathCalculated = false;
			return;
		}


		// Straight-line mode is used unless navigation is enabled with a complete path and the
		// player is not walking off screen; distance is measured on the XZ plane to MouseTarget or
		// to the agent's destination.
		bool shouldUseRigidbody = true;

		if( !motionScript.IsMovingOutOfScreen && navigation.enabled == true && pathCalculated == true )
		{
			shouldUseRigidbody = false;
		}

		//Distance from MouseTarget
		float distance = 0;
		if( shouldUseRigidbody )
		{
			Vector2 playerPos = new Vector2( transform.position.x, transform.position.z );
			Vector2 mousePos = new Vector2( MouseTarget.position.x, MouseTarget.position.z );
			distance = Vector2.Distance( playerPos, mousePos );
		}
		else
		{
			Vector2 targetPos  = new Vector2( navigation.destination.x, navigation.destination.z );
			Vector2 playerPos = new Vector2( transform.position.x, transform.position.z );

			distance = Vector2.Distance( targetPos, playerPos );
		}

		#region isMouseReleased on Ground or MouseTarget is invalid
		// After a release from a hold, or when movement is disallowed and nothing is held, motion
		// stops; Warp re-syncs the agent because it does not track the transform itself.
		if( ( motionScript.IsMouseReleased && !motionScript.IsMovingOutOfScreen ) ||
		   ( !motionScript.AllowMovement && !motionScript.IsHolding() ) )
		{
			StopMouseMotion();
			distance = 0;
			navigation.Warp( transform.position );
		}
		#endregion

		#region Mouse not down but not reached the target yet. Make the target more careful
		//Not reach target yet 
		if( !motionScript.IsMouseDown &&
		    distance < navigationDistanceThreshold )
		{
			//Close, just stop moving
			if( distance < desiredDistance )
			{
				StopNavigation();
				motionScript.StopMoving();
				return;
			}
			//Pay more attention
			else
			{
				desiredDistance += desiredDistanceIncrease * Time.deltaTime;
			}
		}
		#endregion

		// The threshold is the initial 0.4, not the grown desiredDistance.
		if( distance > desiredDistanceInitialValue && !mouseGotReleased )
		{
			if( shouldUseRigidbody || motionScript.IsHoldMouseDown )
			{
				if( motionScript.AllowMovement )
				{
					Vector3 direction = MouseTarget.position - transform.position;
					direction.y = 0;
					motionScript.TurnTowards( direction.normalized );
				}
			}
			else
			{
				Vector3 dir = Vector3.zero;

				//When Desired velocity == 0, The steering target might be behinds us. 
				if (navigation.desiredVelocity == Vector3.zero)
				{
					dir = (navigation.steeringTarget - transform.position).normalized;
				}
				else
				{
					dir = navigation.desiredVelocity.normalized;
				}


				//In certain situations when the Easy Drag is enabled the NavAgent doesn't turn us properly 
				if( dir == Vector3.zero )
				{
					CalculatePath( null );
					if( navigation.desiredVelocity == Vector3.zero )
					{
						dir = (navigation.steeringTarget - transform.position).normalized;
					}
					else
					{
						dir = navigation.desiredVelocity.normalized;
					}
				}
				dir.y = 0;
				if( pathCalculated == true )
				motionScript.TurnTowards( dir );
			}
			
			// Walking or running starts only when moving off screen or when a complete path was
			// found.
			if( motionScript.IsMovingOutOfScreen ||
			   pathCalculated == true )
			{
				if( motionScript.AllowMovement )
				{
					// Gait hysteresis: running drops to walking below runToWalkDistance (1.4) and
					// walking switches to running above walkToRunDistance (2), so at 1.7 the
					// current gait is kept; from idle, above 2 runs, otherwise walks.
					if( anim.GetBool( AnimatorHashes.runHash ) && distance < runToWalkDistance )
					{
						motionScript.StartWalking( );
						motionScript.MovementVector = ( MouseTarget.position - transform.position ).normalized;
					} // Prevents spazzy animation behavior when walking - don't delete this!
					else if( anim.GetBool( AnimatorHashes.walkHash ) && distance > walkToRunDistance )
					{
						motionScript.StartRunning( );
						motionScript.MovementVector = ( MouseTarget.position - transform.position ).normalized;
					}
					else if( !anim.GetBool( AnimatorHashes.runHash ) && !anim.GetBool( AnimatorHashes.walkHash ) )
					{
						if (distance > walkToRunDistance)
						{
							motionScript.StartRunning( );
							motionScript.MovementVector = ( MouseTarget.position - transform.position ).normalized;
						}
						else
						{
							motionScript.StartWalking();
							motionScript.MovementVector = ( MouseTarget.position - transform.position ).normalized;
						}
					}
				}
			}
		}
		//Very close for the target , stop all moving
		else if( anim.GetBool( AnimatorHashes.runHash ) || anim.GetBool( AnimatorHashes.walkHash ) )
		{
			motionScript.StopMoving();
		}
	}

	Player player;
	public float runToWalkDistance = 1.4f;
	public float walkToRunDistance = 2f;

	public void SetMouseTarget( Vector3 outOfScreenPosition )
	{
		MouseTarget.position = outOfScreenPosition;
	}

	/// <summary>
	/// Places the target one unit ahead so RotateToMouseTarget keeps the current facing.
	/// </summary>
	public void ResetMouseTarget()
	{
		MouseTarget.parent = null;
		MouseTarget.position = transform.position + transform.forward;
	}

	public void SetTargetRotation( Quaternion targetRot )
	{
		targetRotation = targetRot;
	}

	/// <summary>
	/// Faces the target on the XZ plane; if the target lies at or directly above or below the
	/// player, the current forward is used.
	/// </summary>
	public void RotateToMouseTarget()
	{
		if( PlayerMotionScript.isInDialog )
		{
			return;
		}

		Vector3 direction = MouseTarget.position - transform.position;
		direction.y = 0;
		direction.Normalize();
		motionScript.MovementVector = direction;
		if( motionScript.MovementVector == Vector3.zero )
		{
			motionScript.MovementVector = transform.forward;
		}
		motionScript.TurnTowards( motionScript.MovementVector );
	}
	
	/// <summary>
	/// For keyboard and mouse only: uses the player's mouseRotateSpeed while the agent steers
	/// toward the first path corner (also when the path has no corners), otherwise 5, and 5 in
	/// dialog; the signed angle is negative when the cross product's y is below 0.
	/// </summary>
	IEnumerator TurnRoutine( )
	{
		while( gameObject.activeSelf ) //Might be redundant
		{
			if( PlayerValues.ActiveControllerType == ControllerType.KeyboardMouse )
			{
				float rotSpeed = 12f;
				if( player != null && navPath != null )
				{
					int index = 0;
					for( ; index < navPath.corners.Length ; index++ )
					{
						//Every corner
						Vector3 corner = navPath.corners[ index ];
						//Reach current corner
						if( navigation.steeringTarget == corner )
						{
							break;
						}
					}
					if( index == 0 )
					{
						rotSpeed = player.data.mouseRotateSpeed;
					}
					else
					{
						rotSpeed = 5;
					}
				}

				if( PlayerMotionScript.isInDialog )
				{
					rotSpeed = 5;
				}

				Quaternion fromRot = transform.rotation;
				// An identity targetRotation is treated as no target, so no slerp is applied.
				if( targetRotation != Quaternion.identity )
				{
					transform.rotation = Quaternion.Slerp( fromRot, targetRotation, Time.deltaTime * rotSpeed );
				}
				float angle = Vector3.Angle( fromRot * transform.forward, targetRotation * transform.forward );
				if( Vector3.Cross( fromRot * transform.forward, targetRotation * transform.forward ).y < 0)
				{
					angle = -angle;
				}
				PlayerMotionScript.SetAnimationRotationIntensity( angle, anim );
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Invokes OnFinished on the first frame the player is no longer holding.
	/// </summary>
	IEnumerator WaitForHold( Action OnFinished )
	{
		while( motionScript.IsHolding() )
		{
			yield return 0;
		}
		OnFinished();
	}

	/// <summary>
	/// A range of 0 means the player's attackRange; the check is a strict flat-distance comparison.
	/// </summary>
	public bool IsMouseTargetInRange( float range = 0 )
	{
		if( range == 0 )
		{
			range = player.data.attackRange;
		}
		Vector2 playerPos = new Vector2( transform.position.x, transform.position.z );
		Vector2 mousePos = new Vector2( MouseTarget.position.x, MouseTarget.position.z );
		return Vector2.Distance( playerPos, mousePos ) < range;
	}

	/// <summary>
	/// With attach, the target is parented at the object's origin so it follows it; otherwise it
	/// moves to the cursor's world position.
	/// </summary>
	void MoveToMouse( GameObject attach = null )
	{
		if( attach != null )
		{
			MouseTarget.parent = attach.transform;
			MouseTarget.localPosition = Vector3.zero;
		}
		else
		{
			MouseTarget.parent = null;
			MouseTarget.position = motionScript.GetMousePosition();
		}
		CalculatePath( attach );
	}

	/// <summary>
	/// Sums the segment lengths between corners, e.g. (0,0,0), (3,0,0), (3,0,4) gives 3 + 4 = 7.
	/// </summary>
	float CalculatePathLength( NavMeshPath path )
	{
		//If path has less than 2 corners there is no path 
		if(path.corners.Length < 2)
		{
			return 0;
		}

		Vector3 previousCorner = path.corners[0];
		float lengthSoFar = 0.0F;

		//Skip first element since its the same as previous corner
		for (int i = 1; i < path.corners.Length; i ++)
		{
			Vector3 currentCorner = path.corners[i];
			lengthSoFar += Vector3.Distance( previousCorner, currentCorner );
			previousCorner = currentCorner;
		}
		
		return lengthSoFar;
	}

	/// <summary>
	/// Tries the exact target first, then the nearest NavMesh point within 100 units; a path longer
	/// than pathLengthThreshold while not holding stops the player and moves the target onto them.
	/// </summary>
	void CalculatePath( GameObject attach = null )
	{
		navigation.enabled = true;
		desiredDistance = desiredDistanceInitialValue;
		navPath = new NavMeshPath();
		
		navigation.CalculatePath( MouseTarget.position, navPath );
		
		pathCalculated = ( navPath.status == NavMeshPathStatus.PathComplete );
		if( pathCalculated )
		{
			//Calculate path length off all corners
			float pathLength = CalculatePathLength(navPath );
			//Stop navigation to path if longer than the threshold and we force the character to move ( push )
			if( pathLength > pathLengthThreshold && !motionScript.IsHoldMouseDown )
			{
				StopNavigation();
				motionScript.StopMoving( );
				mouseTarget.position = transform.position;
				return;
			}

			if( attach == null )
			{
				// Snapping onto the last corner keeps later distance checks aimed at a reachable
				// point.
				MouseTarget.position = navPath.corners[ navPath.corners.Length - 1 ];
			}
			navigation.SetPath( navPath );
		}
		else //Don't calculate path for next corners
		{
			NavMeshHit closestHit;
			closestHit = new NavMeshHit();
			// An area mask of -1 samples all NavMesh areas.
			bool hasNavigation = NavMesh.SamplePosition( MouseTarget.position, out closestHit, 100, -1 );
			if( hasNavigation )
			{
				navPath = new NavMeshPath();
				navigation.CalculatePath( closestHit.position, navPath );

				//Calculate path length off all corners
				float pathLength = CalculatePathLength(navPath );

				//Stop navigation to path if longer than the threshold and we force the character to move ( push )
				if( pathLength > pathLengthThreshold && !motionScript.IsHoldMouseDown )
				{
					StopNavigation();
					motionScript.StopMoving( );
					mouseTarget.position = transform.position;
					return;
				}

				// In this fallback the length is checked before the path status.
				pathCalculated = ( navPath.status == NavMeshPathStatus.PathComplete );
				if( pathCalculated )
				{
					if( attach == null )
					{
						MouseTarget.position = navPath.corners[ navPath.corners.Length - 1 ];
					}
					navigation.SetPath( navPath );
				}
				else
				{
					navigation.Stop();
				}
			}
			else
			{
				navigation.Stop();
			}
		}
	}

	public void StopNavigation()
	{
		navigation.Stop();
	}

	/// <summary>
	/// Only one approach runs at a time; it aborts if the target's parent changes, which a new
	/// MoveToMouse or ResetMouseTarget can cause, and runs OnComplete on arrival unless the mouse
	/// was released.
	/// </summary>
	public IEnumerator MoveToTarget( Action OnComplete, GameObject target, float range = 0 )
	{
		if( isMovingToTarget )
		{
			yield break;
		}

		isMovingToTarget = true;
		MoveToMouse( target );
		Transform mouseParent = MouseTarget.parent;
		while( !IsMouseTargetInRange( range ) )
		{
			if( mouseParent != MouseTarget.parent )
			{
				isMovingToTarget = false;
				yield break;
			}
			motionScript.MouseMove( target );
			yield return 0;
		}
		isMovingToTarget = false;
		if( !motionScript.IsMouseReleased )
		{
			OnComplete.Invoke();
		}
	}

	/// <summary>
	/// Ignored while attacking; if the player is holding, turning waits until the hold ends.
	/// </summary>
	public void Move( GameObject target = null )
	{
		if( motionScript.IsAttacking( ) )
		{
			return;
		}
		MoveToMouse( target );
		if( motionScript.IsHolding() )
		{
			StartCoroutine( WaitForHold( RotateToMouseTarget ) );
		}
		else
		{
			RotateToMouseTarget();
		}
	}

	public void Attack( GameObject target, Vector3 mousePos, bool forceAttack )
	{
		SetMouseTarget( mousePos );
		if( IsMouseTargetInRange() || forceAttack )
		{
			AttackTarget();
		}
		else
		{
			StartCoroutine( MoveToTarget( AttackTarget, target ) );
		}
	}

	void AttackTarget()
	{
		// Clearing pathCalculated switches UpdateMouseMotion to straight-line mode.
		pathCalculated = false;
		RotateToMouseTarget();
		motionScript.DoCombatAttack();
	}

	/// <summary>
	/// Uses within 1.5 units; with no target and out of range, nothing happens.
	/// </summary>
	public void Use( GameObject target, Vector3 mousePos )
	{
		MouseTarget.position = mousePos;
		if( IsMouseTargetInRange( 1.5f ) )
		{
			RotateToMouseTarget();
			OnUse();
		}
		else if( target != null )
		{
			StartCoroutine( MoveToTarget( OnUse, target, 1.5f ) );
		}
	}

	/// <summary>
	/// The use notification is posted only while controls are enabled, but motion stops either way.
	/// </summary>
	void OnUse( )
	{
		//NOTE: Extra check for movement when casting spell. Check for level 5 quest when editing this!
		if( Singleton<GameState>.Instance.EnableControls )
		{
			NotificationCenter.PostNotification( "NotificationUseInput", this );
		}
		StopMouseMotion();
	}

	public void MoveOutOfScreen()
	{
		MouseTarget.position = motionScript.OutOfScreenPosition;
		motionScript.MouseMove( null );
		RotateToMouseTarget();
	}

	/// <summary>
	/// The getter recreates MouseTarget on its next access after this.
	/// </summary>
	public void OnStartLoadingScene()
	{
		if( MouseTarget != null )
		{
			GameObject.Destroy( MouseTarget.gameObject );
		}
	}

	public void MoveIntoScreen()
	{
		navigation.enabled = true;
		MouseTarget.position = motionScript.OutOfScreenPosition;
		RotateToMouseTarget();
		motionScript.MouseMove( null );
	}

	/// <summary>
	/// A click farther than 0.4 units or on a target starts movement; a closer click on empty
	/// ground only turns toward it.
	/// </summary>
	public void StartMouseMove( GameObject target )
	{
		if( PlayerMotionScript.isInDialog )
		{
			motionScript.MouseMove( null );
			return;
		}

		if( MouseTarget != null )
		{
			Vector2 playerPos = new Vector2( transform.position.x, transform.position.z );
			Vector3 mousePosition = motionScript.GetMousePosition();
			Vector2 mousePos = new Vector2( mousePosition.x, mousePosition.z );
			float distance = Vector2.Distance( playerPos, mousePos );

			if( distance > desiredDistanceInitialValue || target != null )
			{
				motionScript.MouseMove( target );
			}
			else if( !motionScript.IsMovingOutOfScreen && Singleton<GameState>.Instance.EnableControls )
			{
				SetMouseTarget( mousePosition );
				RotateToMouseTarget();
			}
		}
	}

	public void StopMouseMotion()
	{
		motionScript.StopMoving();
		StopNavigation();
		ResetMouseTarget();
		// Stays set until the next mouse press, blocking steering in UpdateMouseMotion.
		mouseGotReleased = true;
	}
}
