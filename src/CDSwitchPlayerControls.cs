using UnityEngine;

/// <summary>
/// Turns the player's controls on or off; while they are off the player can play an idle
/// animation such as being tired.
/// </summary>
public class CDSwitchPlayerControls : TSBaseScript
{
	public enum DisabledPlayerControlAnimation
	{
		None,
		Tired
	}

	public bool enableControls = true;
	public DisabledPlayerControlAnimation disabledAnimation = DisabledPlayerControlAnimation.None;

	public override void FireAction()
	{
		Singleton<GameState>.Instance.EnableControls = enableControls;

		// Assumes the player already exists when this step fires.
		Player player = Singleton<CharactersController>.Instance.player;
		if (enableControls)
		{
			player.StopDisabledAnimation();
		}
		else
		{
			player.StartDisabledAnimation(disabledAnimation);
		}
		FireNext();
	}
}
