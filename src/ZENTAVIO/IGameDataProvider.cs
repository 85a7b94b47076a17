using System.Collections.Generic;

namespace ZENTAVIO
{
	/// <summary>
	/// the game's definitions of its achievements, stats and leaderboards
	/// </summary>
	public interface IGameDataProvider
	{
		List<Achievement> GetAchievements();
		List<UserStat> GetDefaultStats();
		List<Leaderboard> GetLeaderboards();
	}
}
