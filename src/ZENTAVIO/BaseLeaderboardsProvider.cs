/*
 * Keeps leaderboards in memory as lists of player entries, stores them in and restores them from
 * the shared PlatformServiceData, and answers score queries through callbacks. LoadData merges
 * leaderboard definitions from the game data provider and replays saved entries through
 * StoreScore, which keeps each board sorted and ranked. SubmitScore stores a score and saves with
 * flush. TryGetScores selects the user's entry, the entries around the user, or the top of the
 * board. In this base version each callback runs before the query method returns.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZENTAVIO
{
    public class BaseLeaderboardsProvider : BasePlatformServiceProvider
    {
        public delegate void ScoreResult(string leaderboardIdentifier, LeaderboardFilterType filterType, LeaderboardScoreResult result, int score);
        public delegate void ScoresResult(string leaderboardIdentifier, LeaderboardFilterType filterType, LeaderboardScoreResult result, List<Leaderboard.Entry> scores);

        private List<Leaderboard> leaderboards = new List<Leaderboard>();

        public List<Leaderboard> Leaderboards
        {
            get { return leaderboards; }
        }

        public override bool LoadData(bool forceReload = false)
        {
            if (PSI.Instance == null || PSI.Instance.PlatformService == null)
            {
                return false;
            }

            // Definitions are merged by identifier, so a reload adds no board twice. Exceptions
            // while reading them are swallowed, and loading continues with the saved entries.
            try
            {
                List<Leaderboard> leaderboardsList = PSI.Instance.GameDataProvider.GetLeaderboards();

                if (leaderboardsList != null)
                {
                    foreach (Leaderboard leaderboard in leaderboardsList)
                    {
                        if (leaderboards.Find(x => x.leaderboardIdentifier == leaderboard.leaderboardIdentifier) == null)
                        {
                            leaderboards.Add(leaderboard);
                        }
                    }
                }
            }
            catch
            {
            }

            IPlatformServiceDataProvider psiDataProvider = PSI.Instance.PlatformService.GetPlatformServiceDataProvider();

            if (psiDataProvider == null)
            {
                return false;
            }

            PlatformServiceData data = psiDataProvider.GetData(forceReload);

            if (data == null)
            {
                return false;
            }

            if (data.leaderboardEntries == null)
            {
                return true;
            }

            // Saved entries go through StoreScore, which creates boards missing from the
            // definitions and replaces a player's existing score instead of adding a second entry.
            foreach (PlatformServiceData.LeaderboardEntry entry in data.leaderboardEntries)
            {
                StoreScore(entry.playerIdentifier, entry.leaderboardIdentifier, entry.score);
            }

            return true;
        }

        public override bool SaveData(bool flush = true)
        {
            if (PSI.Instance == null || PSI.Instance.PlatformService == null)
            {
                return false;
            }

            IPlatformServiceDataProvider psiDataProvider = PSI.Instance.PlatformService.GetPlatformServiceDataProvider();

            if (psiDataProvider == null)
            {
                return false;
            }

            PlatformServiceData data = psiDataProvider.GetData(false);

            if (data == null)
            {
                return false;
            }

            // Every entry of every board becomes one record, and these replace the array in the
            // shared data. Ranks are not written; StoreScore rebuilds them on load.
            List<PlatformServiceData.LeaderboardEntry> leaderboardEntries = new List<PlatformServiceData.LeaderboardEntry>();
            foreach (Leaderboard leaderboard in leaderboards)
            {
                foreach (Leaderboard.Entry entry in leaderboard.entries)
                {
                    PlatformServiceData.LeaderboardEntry lbEntry = new PlatformServiceData.LeaderboardEntry();
                    lbEntry.leaderboardIdentifier = leaderboard.leaderboardIdentifier;
                    lbEntry.playerIdentifier = entry.playerIdentifier;
                    lbEntry.score = entry.score;
                    leaderboardEntries.Add(lbEntry);
                }
            }

            data.leaderboardEntries = leaderboardEntries.ToArray();

            // Without flush the records wait in the shared data until a later save.
            if (flush)
            {
                return psiDataProvider.SaveData(data);
            }

            return true;
        }

        public virtual bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Wraps a UserOnly TryGetScores query and passes the caller only the player's score. On
        /// any result other than success the score passed on is 0.
        /// </summary>
        public bool TryGetUserScore(ulong playerIdentifier, string leaderboardIdentifier, ScoreResult callback)
        {
                return TryGetScores(playerIdentifier, leaderboardIdentifier, LeaderboardFilterType.UserOnly, (leaderboardId, filterType, result, entries) => 
                {
                    if (result == LeaderboardScoreResult.Success && entries != null)
                    {
                        // A successful UserOnly query lists just this player's entry, so this
                        // finds it.
                        Leaderboard.Entry entry = entries.Find(x => x.playerIdentifier == playerIdentifier);

                        if (callback != null)
                        {
                            callback(leaderboardId, LeaderboardFilterType.UserOnly, LeaderboardScoreResult.Success, entry.score);
                        }
                        return;
                    }

                    if (callback != null)
                    {
                        callback(leaderboardId, LeaderboardFilterType.UserOnly, result, 0);
                    }
                });
        }

        /// <summary>
        /// A new score replaces the player's previous one whatever its value, and then the board is
        /// re-sorted and re-ranked.
        /// </summary>
        protected void StoreScore(ulong playerIdentifier, string leaderboardIdentifier, int score)
        {
            Leaderboard leaderboard = leaderboards.Find(x => x.leaderboardIdentifier == leaderboardIdentifier);

            if (leaderboard == null)
            {
                leaderboard = new Leaderboard(leaderboardIdentifier);
                leaderboards.Add(leaderboard);
            }

            Leaderboard.Entry entry = leaderboard.entries.Find(x => x.playerIdentifier == playerIdentifier);

            if (entry != null)
            {
                entry.score = score;
            }
            else
            {
                // A new entry starts with rank -1, which the ranking loop below replaces.
                entry = new Leaderboard.Entry(leaderboardIdentifier, playerIdentifier, score, -1);

                leaderboard.entries.Add(entry);
            }

            // Sorted ascending by score, so lower scores rank first; globalRank is the 0-based
            // position after this sort, refreshed for every entry.
            leaderboard.entries.Sort((entry1, entry2) => { return entry1.score.CompareTo(entry2.score); });

            // For example, scores 30, 10 and 20 end up ordered 10, 20, 30 with globalRank 0, 1 and
            // 2.
            for (int i = 0; i < leaderboard.entries.Count; ++i)
            {
                leaderboard.entries[i].globalRank = i;
            }
        }

        public virtual bool SubmitScore(ulong playerIdentifier, string leaderboardIdentifier, int score)
        {
            StoreScore(playerIdentifier, leaderboardIdentifier, score);

            // Saves and flushes, but the save result is not passed on, so this returns true.
            this.SaveData(true);

            return true;
        }

        /// <summary>
        /// Reports through the callback and returns true on success. Each failure handled below
        /// also calls the callback, with an empty list and the reason.
        /// </summary>
        public virtual bool TryGetScores(ulong playerIdentifier, string leaderboardIdentifier, LeaderboardFilterType filterType, 
                                              ScoresResult callback)
        {
            Leaderboard leaderboard = leaderboards.Find(x => x.leaderboardIdentifier == leaderboardIdentifier);

            if (leaderboard == null)
            {
                if (callback != null)
                {
                    callback(leaderboardIdentifier, filterType, LeaderboardScoreResult.LeaderboardNotFound, new List<Leaderboard.Entry>());
                }
                return false;
            }

            // The Friends filter is not supported in this base version.
            if (filterType == LeaderboardFilterType.Friends)
            {
                if (callback != null)
                {
                    callback(leaderboardIdentifier, filterType, LeaderboardScoreResult.UnsupportedFilterType, new List<Leaderboard.Entry>());
                }
                return false;
            }

            // Every non-global filter needs the player to have an entry on this board.
            if (filterType != LeaderboardFilterType.Global)
            {
                Leaderboard.Entry playerEntry = leaderboard.entries.Find( x => x.playerIdentifier == playerIdentifier);

                if (playerEntry == null)
                {
                    if (callback != null)
                    {
                        callback(leaderboardIdentifier, filterType, LeaderboardScoreResult.PlayerNotFound, new List<Leaderboard.Entry>());
                    }
                    return false;
                }

                if (filterType == LeaderboardFilterType.UserOnly)
                {
                    List<Leaderboard.Entry> foundEntries = new List<Leaderboard.Entry>();
                    foundEntries.Add(playerEntry);

                    if (callback != null)
                    {
                        callback(leaderboardIdentifier, filterType, LeaderboardScoreResult.Success, foundEntries);
                    }
                    return true;
                }

                if (filterType == LeaderboardFilterType.GlobalAroundUser)
                {
                    List<Leaderboard.Entry> foundEntries = new List<Leaderboard.Entry>();

                    int playerIndex = leaderboard.entries.IndexOf(playerEntry);
                    // End is exclusive, so the window holds up to 5 entries before the player and
                    // 4 after. Index 7 of 20 gives indices 2 to 11, and index 2 gives 0 to 6.
                    int start = Mathf.Max(playerIndex - 5, 0);
                    int end = Mathf.Min(playerIndex + 5, leaderboard.entries.Count);

                    for (int i = start; i < end; ++i)
                    {
                        foundEntries.Add(leaderboard.entries[i]);
                    }

                    if (callback != null)
                    {
                        callback(leaderboardIdentifier, filterType, LeaderboardScoreResult.Success, foundEntries);
                    }
                    return true;
                }
            }
            else
            {
                List<Leaderboard.Entry> foundEntries = new List<Leaderboard.Entry>();
                // Global returns at most the first 10 entries, which after the ascending sort hold
                // the 10 lowest scores.
                int end = Mathf.Min(10, leaderboard.entries.Count);

                for (int i = 0; i < end; ++i)
                {
                    foundEntries.Add(leaderboard.entries[i]);
                }


                if (callback != null)
                {
                    callback(leaderboardIdentifier, filterType, LeaderboardScoreResult.Success, foundEntries);
                }
                return true;
            }

            // Reached only by a non-global filter other than Friends, UserOnly or
            // GlobalAroundUser, and then no callback is made.
            return false;
        }
    }
}
