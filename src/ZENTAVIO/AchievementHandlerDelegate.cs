namespace ZENTAVIO
{
	/// <summary>
	/// told when a player's achievement is unlocked or makes progress
	/// </summary>
	public interface AchievementHandlerDelegate
	{
		void OnAchievementAchieved( ulong playerId, string achievementId );
		void OnAchievementProgressUpdated( ulong playerId, string achievementId, float progress );
	}
}
