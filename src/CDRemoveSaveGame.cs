/*
 * Clears the saved game through GameState, then continues the action chain.
 */
using UnityEngine;

public class CDRemoveSaveGame : TSBaseScript 
{
	public override void FireAction()
	{
		Singleton<GameState>.Instance.ClearSaveGame();

		FireNext();
	}
}
