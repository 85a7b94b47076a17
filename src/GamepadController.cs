/*
 * Reads one frame of gamepad input from the shared action set and forwards it to the delegates
 * that InputController exposes. Pause and map presses are handled even while paused, and each
 * passes the opposite of the current pause state; everything else runs only when not paused. Two
 * private helpers turn configured key names into axis values, and treat a name that parses as a
 * KeyCode as a full digital deflection.
 */
using System;
using UnityEngine;

public class GamepadController : InputController
{
    public override void UpdateInput (CotDActionSet actionSet)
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

        if (!GameController.Instance.isPaused)
        {
			strafingInputValue = actionSet.Move.Value.x;
			movementInputValue = actionSet.Move.Value.y;

			bool attackPress = false;
			bool strongAttackPress = false;
			// In builds, simple attack also needs quick attack to be unlocked; editor and debug
			// builds ignore that lock. If both attacks are pressed in the same frame, the else-if
			// below lets only the simple attack fire. Move is invoked on every unpaused frame,
			// even with zero input.
			if (!Application.isEditor && !Debug.isDebugBuild) {//Only check limits if we're a build, single slash input is still locked until we want it
				attackPress = actionSet.SimpleAttack.WasPressed && PlayerValues.QuickAttackUnlocked;
				strongAttackPress = actionSet.SpecialAttack.WasPressed;
			}
			else {//else we don't care about locks - just pay attentino to the input at all times
				attackPress = actionSet.SimpleAttack.WasPressed;
				strongAttackPress = actionSet.SpecialAttack.WasPressed;
			}
			
			if (Move != null) 
				Move(movementInputValue,strafingInputValue);

			bool usePress = actionSet.Interact.WasPressed;
			if (usePress && Use != null)
				Use(null);

			if (attackPress && Attack != null)
				Attack(null, false);
			else if (strongAttackPress && StrongAttack != null)
				StrongAttack(null);
        }
    }

    /// <summary>
    /// Returns 0 when the command has no binding. For an axis binding, the last two characters of
    /// the key are dropped before the axis lookup, and the magnitude is signed by forcePositive: a
    /// raw -0.6 gives 0.6 or -0.6. A key-code binding returns ±1 without reading the key's state.
    /// </summary>
    private float GetAxisValue(InputController.Command command, bool forcePositive)
    {
        if (!GamepadConfigController.ContainsCommand(command))
        {
            return 0;
        }

        string key = GamepadConfigController.GetKey(command);

        if (!IsKeyCode(key))
        {
            string axisType = key.Substring(0, key.Length - 2);

            float axisVal = Mathf.Abs(Input.GetAxis(axisType));
                        
            if (forcePositive)
            {
                return axisVal;
            }
            else
            {
                return axisVal * -1;
            }
        }
        else
        {
            return (forcePositive) ? 1 : -1;
        }
    }

    /// <summary>
    /// The raw axis value is returned as is or negated. A key-code name returns 1 when invertVal is
    /// set and -1 otherwise, again without reading the key.
    /// </summary>
    private float GetAxisValue(string key, bool invertVal)
    {
		if( !IsKeyCode( key ) ) {
			string axisType = key;
			float axisVal = Input.GetAxis( axisType );
			
			if( !invertVal ) {
                return axisVal;
            }
			else {
                return (axisVal * -1);
            }
		} else {
            return ((invertVal) ? 1 : -1);
		}
    }

    /// <summary>
    /// "Vertical" and "Horizontal" are short-circuited as axes. Any other name that Enum.Parse
    /// rejects throws, and it is logged here on every call; a numeric string parses successfully.
    /// </summary>
    private bool IsKeyCode(string key)
    {
		if (key == "Vertical" || key == "Horizontal") 
			return false;

        try
        {
            Enum.Parse(typeof(KeyCode), key);
        }
        catch (Exception)
        {
            Debug.Log("Catched an exception, expensive stuff!");
            return false;
        }

        return true;
    }
}
