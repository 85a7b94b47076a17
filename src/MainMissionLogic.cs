/// <summary>
/// The main mission's rules for how a game ends.
/// </summary>
public class MainMissionLogic
{
	/// <summary>
	/// The ways a game ends; NotificationEndGame and NotificationShowGameOverPanel carry the name
	/// as "gameEndType".
	/// </summary>
	public enum GameEndType
	{
		PlayerKilled,
		PlayerCaptured,
		PlayerLost
	}
}
