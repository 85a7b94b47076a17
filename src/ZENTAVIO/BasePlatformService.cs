/*
 * Owns one provider for each platform feature and coordinates their loading, saving and periodic
 * achievement checks around a single data provider supplied by the concrete platform. Initialize
 * fills the fields with base providers, and LoadAllProviders and SaveAllProviders call every
 * non-null provider in turn. The providers read and write one shared PlatformServiceData, so
 * saving writes each provider's part first and flushes once at the end.
 */
using UnityEngine;

namespace ZENTAVIO
{
    public abstract class BasePlatformService
    {
        public BaseAchievementsProvider achievementsProvider = null;
        public BaseLeaderboardsProvider leaderboardsProvider = null;
        public BasePlayerProfileProvider playerProfileProvider = null;
        public BaseUserStatsProvider userStatsProvider = null;
        public BaseLobbyProvider lobbyProvider = null;

        /// <summary>
        /// Must run before the other methods use the providers; overrides can install
        /// platform-specific providers instead.
        /// </summary>
        public virtual void Initialize()
        {
            achievementsProvider = new BaseAchievementsProvider();
            userStatsProvider = new BaseUserStatsProvider();
            playerProfileProvider = new BasePlayerProfileProvider();
            leaderboardsProvider = new BaseLeaderboardsProvider();
            lobbyProvider = new BaseLobbyProvider();
        }

        public void Update()
        {
            // Only achievements need periodic work; this re-checks them against the current stats.
            if (achievementsProvider != null)
            {
                achievementsProvider.Update();
            }
        }

        public abstract IPlatformServiceDataProvider GetPlatformServiceDataProvider();

        /// <summary>
        /// Loads all the game providers.
        /// </summary>
        public virtual void LoadAllProviders(bool forceReload = false)
        {
            // forceReload applies only to this first fetch. Each provider then loads with false,
            // in the order profile, leaderboards, stats, achievements.
            IPlatformServiceDataProvider dataProvider = GetPlatformServiceDataProvider();

            if (dataProvider != null)
            {
                dataProvider.GetData(forceReload);
            }


            if (playerProfileProvider != null)
            {
                playerProfileProvider.LoadData(false);
            }

            if (leaderboardsProvider != null)
            {
                leaderboardsProvider.LoadData(false);
            }

            if (userStatsProvider != null)
            {
                userStatsProvider.LoadData(false);
            }

            if (achievementsProvider != null)
            {
                achievementsProvider.LoadData(false);
            }
        }

        /// <summary>
        /// Saves data for all the game providers.
        /// </summary>
        public virtual void SaveAllProviders(bool flush = true)
        {
            // Each provider writes its records into the shared data without flushing, so the
            // single save below writes them all together.
            if (playerProfileProvider != null)
            {
                playerProfileProvider.SaveData(false);
            }

            if (leaderboardsProvider != null)
            {
                leaderboardsProvider.SaveData(false);
            }

            if (userStatsProvider != null)
            {
                userStatsProvider.SaveData(false);
            }

            if (achievementsProvider != null)
            {
                achievementsProvider.SaveData(false);
            }

            if (flush)
            {
                IPlatformServiceDataProvider dataProvider = GetPlatformServiceDataProvider();

                if (dataProvider != null)
                {
                    PlatformServiceData data = dataProvider.GetData(false);
                    dataProvider.SaveData(data);
                }
            }
        }


        /// <summary>
        /// Clears in-memory stats for all players, and their completions if asked, without saving.
        /// </summary>
        public virtual void ResetStats(bool includeAchievements)
        {
            userStatsProvider.ResetStatCache();
            if (includeAchievements)
            {
                achievementsProvider.ResetCompletedAchievementCache();
            }
        }

        public virtual void ResetStats(ulong playerIdentifier, bool includeAchievements)
        {
            userStatsProvider.ResetStatCache(playerIdentifier);
            if (includeAchievements)
            {
                achievementsProvider.ResetCompletedAchievementCache(playerIdentifier);
            }
        }
    }

    public abstract class BasePlatformServiceProvider
    {
        public abstract bool LoadData(bool forceReload = false);

        public abstract bool SaveData(bool flush = true);
    }
}
