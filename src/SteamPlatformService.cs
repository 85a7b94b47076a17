using Steamworks;
using ZENTAVIO;

/// <summary>
/// The platform service of a Steam build: achievements and leaderboards go to Steam as well as to
/// the local file, the player is the Steam user, and saving commits the stats to Steam.
/// </summary>
public class SteamPlatformService : BasePlatformService
{
	/// <summary>
	/// The player of this copy of the game is the signed-in Steam user.
	/// </summary>
	private class SteamPlayerProfileProvider : BasePlayerProfileProvider
	{
		public override ulong GetPlayerIdentifier(uint playerNumber)
		{
			return SteamUser.GetSteamID().m_SteamID;
		}
	}

	private FilePlatformServiceDataProvider fileProvider = new FilePlatformServiceDataProvider();

	public override void Initialize()
	{
		base.Initialize();

		playerProfileProvider = new SteamPlayerProfileProvider();
		achievementsProvider = new SteamAchievementsProvider();
		leaderboardsProvider = new SteamLeaderboardsProvider();

		SteamUserStats.RequestCurrentStats();
	}

	public override IPlatformServiceDataProvider GetPlatformServiceDataProvider()
	{
		return fileProvider;
	}

	/// <summary>
	/// Besides the local file, the player's stats are set on Steam and committed with the achievements.
	/// </summary>
	public override void SaveAllProviders(bool flush = true)
	{
		base.SaveAllProviders(flush);

		ulong playerIdentifier = playerProfileProvider.GetPlayerIdentifier(0);
		foreach (UserStat stat in PSI.Instance.GameDataProvider.GetDefaultStats())
		{
			int integerValue;
			float floatValue;

			if (stat.IsInteger && userStatsProvider.TryGetInteger(playerIdentifier, stat.Name, out integerValue))
				SteamUserStats.SetStat(stat.Name, integerValue);
			else if (stat.IsFloat && userStatsProvider.TryGetFloat(playerIdentifier, stat.Name, out floatValue))
				SteamUserStats.SetStat(stat.Name, floatValue);
		}

		SteamUserStats.StoreStats();
	}
}
