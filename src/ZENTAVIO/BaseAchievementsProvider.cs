/*
 * Keeps the list of known achievements, which achievements each player has completed, and the last
 * progress reported per player, and stores the completions in the shared PlatformServiceData.
 * LoadData merges achievement definitions from the game data provider with completion records from
 * the platform data, and SaveData writes the completion records back. Update walks each
 * achievement and reads its progress stat from the user stats provider for every tracked player.
 * It completes the achievement once that stat reaches its maximum and reports progress changes to
 * the per-player and shared handlers. Completing an achievement saves and flushes all providers at
 * once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ZENTAVIO
{
    public class BaseAchievementsProvider : BasePlatformServiceProvider 
    {
        /// <summary>
        /// Handler per player id, set through SetHandlerDelegate and notified alongside
        /// SharedDelegate.
        /// </summary>
        private Dictionary<ulong, AchievementHandlerDelegate> handlerDelegates = new Dictionary<ulong, AchievementHandlerDelegate>();
        private List<Achievement> achievementsList = new List<Achievement>();
        /// <summary>
        /// Identifiers of completed achievements, keyed by player id.
        /// </summary>
        private Dictionary<ulong, List<string>> completedAchievements = new Dictionary<ulong, List<string>>();
        /// <summary>
        /// Last progress reported, keyed by "playerId/achievementId", so handlers are only told
        /// about changes.
        /// </summary>
        private Dictionary<string, float> playerProgress = new Dictionary<string, float>();

        /// <summary>
        /// Static, so one handler receives progress and completion events from every provider
        /// instance, in addition to any per-player handler.
        /// </summary>
        public static AchievementHandlerDelegate SharedDelegate = null;

        public List<Achievement> Achievements
        {
            get { return achievementsList; }
        }

        protected Dictionary<ulong, List<string>> CompletedAchievements
        {
            get { return completedAchievements; }
        }

        public override bool LoadData(bool forceReload = false)
        {
            // Needs the PSI singleton with both a platform service and a game data provider;
            // without them nothing is loaded and false is returned.
            if (PSI.Instance == null || PSI.Instance.PlatformService == null || PSI.Instance.GameDataProvider == null)
            {
                return false;
            }

            // Definitions are merged by identifier, so a reload does not add an achievement
            // already in the list. Any exception from the game data provider is swallowed, and
            // loading continues with the platform data.
            try
            {
                List<Achievement> achievementList = PSI.Instance.GameDataProvider.GetAchievements();
                
                if (achievementList != null)
                {
                    foreach (Achievement achievement in achievementList)
                    {
                        if (achievementsList.Find(x => x.identifier == achievement.identifier) == null)
                        {
                            achievementsList.Add(achievement);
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

            // A data set without completion records counts as a successful load.
            if (data.completedAchievements == null)
            {
                return true;
            }

            // Records are appended to the in-memory lists, so completions already cached stay in
            // place.
            foreach (PlatformServiceData.CompletedAchievement completedAch in data.completedAchievements)
            {
                if (!this.completedAchievements.ContainsKey(completedAch.playerIdentifier))
                {
                    this.completedAchievements.Add(completedAch.playerIdentifier, new List<string>());
                }

                this.completedAchievements[completedAch.playerIdentifier].Add(completedAch.achievementIdentifier);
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

            // Flattens the per-player lists into one record per player and achievement. For
            // example, two players holding 2 and 1 completions give 3 records, which replace the
            // array in the shared data.
            List<PlatformServiceData.CompletedAchievement> completedAchievementsList = new List<PlatformServiceData.CompletedAchievement>();

            foreach (KeyValuePair<ulong, List<string>> pair in completedAchievements)
            {
                foreach (string achievement in pair.Value)
                {
                    completedAchievementsList.Add(new PlatformServiceData.CompletedAchievement(pair.Key, achievement));
                }
            }

            data.completedAchievements = completedAchievementsList.ToArray();

            // With flush false the records stay in the shared data object until something saves
            // it, as SaveAllProviders does after every provider has written.
            if (flush)
            {
                return psiDataProvider.SaveData(data);
            }

            return true;
        }

        public void Update()
        {
            for (int i = 0; i < achievementsList.Count; ++i)
            {
                Achievement achievement = achievementsList[i];

                // An achievement that is neither integer-based nor float-based is not checked
                // here.
                if (achievement.IsIntegerAchievement)
                {
                    CheckIntegerAchievement(achievement);
                }
                else if (achievement.IsFloatAchievement)
                {
                    CheckFloatAchievement(achievement);
                }
            }
        }

        private void CheckIntegerAchievementPlayerId(ulong playerId)
        {
        }

        private void CheckIntegerAchievement(Achievement achievement)
        {
            if (PSI.Instance == null)
            {
                return;
            }

            BaseUserStatsProvider userStats = PSI.Instance.UserStats;

            if (userStats == null)
            {
                return;
            }

            // The stat named by progressStat is read for each tracked player. A failed read leaves
            // the achievement uncompleted, but progress is still recalculated.
            string statName = achievement.progressStat;

            for (int playerIndex = 0; playerIndex < userStats.TrackedPlayers.Count; ++playerIndex)
            {
                ulong playerIdentifier = userStats.TrackedPlayers[playerIndex];

                int value = 0;
                bool result = userStats.TryGetInteger(playerIdentifier, statName, out value);

                // Completion needs a successful read at or above maxIntegerValue; for example, a
                // stat of 10 against a maximum of 10 completes. CompleteAchievement ignores
                // repeats, so this can run on every update without notifying twice.
                if (result && value >= achievement.maxIntegerValue)
                {
                    CompleteAchievement(playerIdentifier, achievement.identifier, true);
                }

                float newProgress = achievement.CalculateProgress(playerIdentifier);

                // Progress is compared per player, so several tracked players do not overwrite one
                // another; the achievement keeps the last changed value.
                string progressKey = playerIdentifier + "/" + achievement.identifier;
                // A missing key reads as 0, so a first progress of 0 triggers no update while any
                // non-zero value does.
                float oldProgress;
                playerProgress.TryGetValue(progressKey, out oldProgress);
                if (Mathf.Abs(newProgress - oldProgress) > float.Epsilon)
                {
                    playerProgress[progressKey] = newProgress;
                    achievement.Progress = newProgress;
                    // Progress goes through the overridable UpdateAchievementProgress before the
                    // handlers hear about it.
                    UpdateAchievementProgress(playerIdentifier, achievement.identifier, newProgress);

                    if (handlerDelegates.ContainsKey(playerIdentifier))
                    {
                        AchievementHandlerDelegate del = handlerDelegates[playerIdentifier];
                        if (del != null)
                        {
                            del.OnAchievementProgressUpdated(playerIdentifier, achievement.identifier, newProgress);
                        }
                    }

                    if (SharedDelegate != null)
                    {
                        SharedDelegate.OnAchievementProgressUpdated(playerIdentifier, achievement.identifier, newProgress);
                    }
                }
            }
        }

        private void CheckFloatAchievement(Achievement achievement)
        {
            if (PSI.Instance == null)
            {
                return;
            }

            BaseUserStatsProvider userStats = PSI.Instance.UserStats;

            if (userStats == null)
            {
                return;
            }

            string statName = achievement.progressStat;

            for (int playerIndex = 0; playerIndex < userStats.TrackedPlayers.Count; ++playerIndex)
            {
                ulong playerIdentifier = userStats.TrackedPlayers[playerIndex];

                float value = 0.0f;
                bool result = userStats.TryGetFloat(playerIdentifier, statName, out value);

                // Same rule as the integer check, against maxFloatValue.
                if (result && value >= achievement.maxFloatValue)
                {
                    CompleteAchievement(playerIdentifier, achievement.identifier, true);
                }

                float newProgress = achievement.CalculateProgress(playerIdentifier);

                // Same per-player key scheme as the integer check, so each player's last progress
                // is kept separately.
                string progressKey = playerIdentifier + "/" + achievement.identifier;
                float oldProgress;
                playerProgress.TryGetValue(progressKey, out oldProgress);
                if (Mathf.Abs(newProgress - oldProgress) > float.Epsilon)
                {
                    playerProgress[progressKey] = newProgress;
                    achievement.Progress = newProgress;
                    UpdateAchievementProgress(playerIdentifier, achievement.identifier, newProgress);

                    if (handlerDelegates.ContainsKey(playerIdentifier))
                    {
                        AchievementHandlerDelegate handler = handlerDelegates[playerIdentifier];
                        if (handler != null)
                        {
                            handler.OnAchievementProgressUpdated(playerIdentifier, achievement.identifier, newProgress);
                        }
                    }

                    if (SharedDelegate != null)
                    {
                        SharedDelegate.OnAchievementProgressUpdated(playerIdentifier, achievement.identifier, newProgress);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores the same instance. Another instance with a matching identifier replaces the
        /// existing one at its position, which keeps the list order; anything else is appended.
        /// </summary>
        public void RegisterAchievement(Achievement achievement)
        {
            if (achievement == null)
            {
                return;
            }

            if (achievementsList.Contains(achievement))
            {
                return;
            }

            Achievement existingAchievement = achievementsList.Find(x => x.identifier == achievement.identifier);

            if (existingAchievement != null)
            {
                int index = achievementsList.IndexOf(existingAchievement);
                achievementsList[index] = achievement;
                return;
            }

            achievementsList.Add(achievement);
        }

        public void SetHandlerDelegate(ulong playerIdentifier, AchievementHandlerDelegate achievementHandler)
        {
            // A null handler is ignored, so this cannot clear a handler a player already has.
            if (achievementHandler == null)
            {
                return;
            }

            if (handlerDelegates.ContainsKey(playerIdentifier))
            {
                handlerDelegates[playerIdentifier] = achievementHandler;
            }
            else
            {
                handlerDelegates.Add(playerIdentifier, achievementHandler);
            }
        }

        /// <summary>
        /// Returns false, with completed set to false, for an empty identifier or a player with no
        /// completion record, meaning the answer is unknown. True means the player's list was
        /// checked and completed holds the answer.
        /// </summary>
        public virtual bool TryGetAchievementCompleted(ulong playerIdentifier, string achievementIdentifier, out bool completed)
        {
            if (String.IsNullOrEmpty(achievementIdentifier))
            {
                completed = false;
                return false;
            }

            if (!completedAchievements.ContainsKey(playerIdentifier))
            {
                completed = false;
                return false;
            }

            List<string> achievements = completedAchievements[playerIdentifier];
            string storedAchievement = achievements.Find(x => x == achievementIdentifier);

            completed = storedAchievement != null;
            return true;
        }

        public virtual void CompleteAchievement(ulong playerIdentifier, string achievementIdentifier, bool notifyDelegates = true)
        {
            if (String.IsNullOrEmpty(achievementIdentifier))
            {
                return;
            }

            if (!completedAchievements.ContainsKey(playerIdentifier))
            {
                completedAchievements.Add(playerIdentifier, new List<string>());
            }

            // Only a player's first completion of an achievement adds the identifier, notifies
            // handlers and saves; repeats do nothing.
            if (!completedAchievements[playerIdentifier].Contains(achievementIdentifier))
            {
                completedAchievements[playerIdentifier].Add(achievementIdentifier);

                if (notifyDelegates)
                {
                    // Notify the specific player handler
                    if (handlerDelegates.ContainsKey(playerIdentifier))
                    {
                        AchievementHandlerDelegate handler = handlerDelegates[playerIdentifier];
                        if (handler != null)
                        {
                            handler.OnAchievementAchieved(playerIdentifier, achievementIdentifier);
                        }
                    }

                    // Notify the global handler
                    if (SharedDelegate != null)
                    {
                        SharedDelegate.OnAchievementAchieved(playerIdentifier, achievementIdentifier);
                    }
                }

                // Immediately flush the data.
                PSI.Instance.PlatformService.SaveAllProviders(true);
            }
        }

        /// <summary>
        /// Clears completions for every player in memory only; nothing is written until the next
        /// SaveData.
        /// </summary>
        public virtual void ResetCompletedAchievementCache()
        {
            completedAchievements.Clear();
        }

        public virtual void ResetCompletedAchievementCache(ulong playerIdentifier)
        {
            if (completedAchievements.ContainsKey(playerIdentifier))
            {
                completedAchievements.Remove(playerIdentifier);
            }
        }

        /// <summary>
        /// The base version does nothing and reports success; overrides can send progress to a
        /// platform.
        /// </summary>
        public virtual bool UpdateAchievementProgress(ulong playerIdentifier, string achievementIdentifier, float progress)
        {
            return true;
        }

    }
}
