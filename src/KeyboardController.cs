/*
 * Reads one frame of keyboard and mouse input from the shared action set and raises
 * InputController's delegates. Pause and map presses are handled even while paused; movement,
 * attacks and interact run only when not paused. Attack locking follows the same build check as
 * the gamepad reader, and the simple attack takes priority over the strong one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyboardController : InputController
{
    public override void UpdateInput(CotDActionSet actionSet)
    {
		bool pausePress = actionSet.PauseGame.WasPressed;
		bool mapPress = actionSet.OpenWorldmap.WasPressed;

        if (pausePress || mapPress)
        {
			if (pausePress && Pause != null) {
				Pause(!GameController.Instance.isPaused);
			}

			if (mapPress && Navigation != null) {
				Navigation(!GameController.Instance.isPaused);
			}
        }

		if (!GameController.Instance.isPaused) {
			bool attackPress = false;
			bool strongAttackPress = false;
			if (!Application.isEditor && !Debug.isDebugBuild) {//Only check limits if we're a build, single slash input is still locked until we want it
				attackPress = PlayerValues.QuickAttackUnlocked && actionSet.SimpleAttack.WasPressed;
				strongAttackPress = actionSet.SpecialAttack.WasPressed;
			}
			else {//else we don't care about locks - just pay attentino to the input at all times
				attackPress = actionSet.SimpleAttack.WasPressed;
				strongAttackPress = actionSet.SpecialAttack.WasPressed;
			}
			
			if (Move != null) 
				Move (movementInputValue,strafingInputValue);

			if (attackPress && Attack != null)
				Attack(null, false);
			else if (strongAttackPress && StrongAttack != null)
				StrongAttack(null);
				
			// Interact is ignored on any frame in which one of mouse buttons 0 to 6 went down.
			if( !Input.GetMouseButtonDown( 0 ) &&
			   !Input.GetMouseButtonDown( 1 ) && 
			   !Input.GetMouseButtonDown( 2 ) && 
			   !Input.GetMouseButtonDown( 3 ) && 
			   !Input.GetMouseButtonDown( 4 ) && 
			   !Input.GetMouseButtonDown( 5 ) && 
			   !Input.GetMouseButtonDown( 6 ) ) {
				
				bool usePress  = actionSet.Interact.WasPressed;
				if (usePress && Use != null)
					Use(null);
			}
			
			UpdatedAxisValues();
		}
	}
	
	private Dictionary<string, float> lastAxisValues = new Dictionary<string, float>();
	
	/// <summary>
	/// Seeds the two scroll entries at 0 when the component wakes.
	/// </summary>
	protected void Awake() {
		lastAxisValues[ "Mouse Scroll Up" ] = 0;
		lastAxisValues[ "Mouse Scroll Down" ] = 0;
	}
	
	private void UpdatedAxisValues() {
	}
	
	/// <summary>
	/// Returns false, without logging, for any name that KeyCode parsing rejects.
	/// </summary>
	private bool IsKeyCode( string key ) {
		try {
			Enum.Parse( typeof( KeyCode ), key );
		} catch( Exception ) {
			return false;
		}
		
		return true;
	}
}
