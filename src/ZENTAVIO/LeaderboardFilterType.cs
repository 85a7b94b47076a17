namespace ZENTAVIO
{
	/// <summary>
	/// which entries of a leaderboard are asked for
	/// </summary>
	public enum LeaderboardFilterType
	{
		Global,
		GlobalAroundUser,
		Friends,
		UserOnly
	}
}
