namespace ZENTAVIO
{
	/// <summary>
	/// the outcome of a leaderboard request
	/// </summary>
	public enum LeaderboardScoreResult
	{
		Success,
		LeaderboardNotFound,
		UnsupportedFilterType,
		PlayerNotFound,
		RequestFailed
	}
}
