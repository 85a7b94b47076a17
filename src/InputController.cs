/*
 * Base class for device-specific input readers. Subclasses implement UpdateInput, which reads a
 * CotDActionSet on each call and raises the public delegate fields that listeners assign. Any
 * delegate may be null, so callers check it before invoking. The protected fields carry the
 * forward and strafe values passed to Move.
 */
using UnityEngine;

public abstract class InputController : MonoBehaviour
{
	public enum Command
	{
		MoveUp,
		MoveDown,
		MoveLeft,
		MoveRight,
		Attack,
		StrongAttack,
		Use,
		Pause,
		Navigation
	}

	public delegate void MouseMoveDelegate(GameObject target = null);
	public MouseMoveDelegate MouseMove;

	public delegate void MoveDelegate(float forwardInput, float strafeInput);
	public MoveDelegate Move;

	public delegate void AttackDelegate(GameObject target = null, bool forceAttack = false);
	public AttackDelegate Attack;

	public delegate void StrongAttackDelegate(GameObject target = null);
	public StrongAttackDelegate StrongAttack;

	public delegate void UseDelegate(GameObject target = null);
	public UseDelegate Use;

	public delegate void PauseDelegate (bool show);
	public PauseDelegate Pause;
	
	public delegate void NavigationDelegate (bool show);
	public NavigationDelegate Navigation;

	protected float movementInputValue;
	protected float strafingInputValue;

	public abstract void UpdateInput(CotDActionSet actionSet);
}
