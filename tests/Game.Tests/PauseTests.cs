/*
 * Checks that pausing through the game controller sets time to zero and that unpausing, by toggle
 * or by the explicit call, restores the earlier scale.
 */
using UnityEngine;
using Xunit;

public class PauseTests : GameTest
{
	[Fact]
	public void PauseKeepsAndRestoresTheTimeScale()
	{
		Time.timeScale = 0.5f;
		GameController.Instance.TogglePause();
		Assert.True(GameController.Instance.isPaused);
		Assert.Equal(0f, Time.timeScale);

		GameController.Instance.TogglePause();
		Assert.Equal(0.5f, Time.timeScale);

		GameController.Instance.PauseGame();
		GameController.Instance.Unpause();
		Assert.False(GameController.Instance.isPaused);
		Assert.Equal(0.5f, Time.timeScale);
	}
}
