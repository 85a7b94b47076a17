/*
 * Static bridge between gameplay events and the ZENTAVIO PSI services for stats and achievements.
 * The Add methods read a named integer stat for a player, add an amount and write it back. The
 * other calls either test a count against a threshold or map a mission name to a chapter, and then
 * award an achievement ID. Each PSI access is guarded by a null check on PSI.Instance, and all but
 * ResetStats also require PlayerProfile. A player number is turned into a platform identifier
 * before any read or write, and the stat keys and IDs are the strings CotDGameData registers.
 */
using UnityEngine;
using System;
using ZENTAVIO;

public class AchievementsController : MonoBehaviour
{
    /// <summary>
    /// Each counter is passed to GetIntegerStat as the fallback, used only when PSI holds no value
    /// under the matching key.
    /// </summary>
    private static int numBarrelsDestroyed = 0;
    private static int numChestsLooted = 0;
    private static int numEnemiesKilled = 0;
    private static int numDeaths = 0;
    private static int numLieutenantsKilled = 0;

    // Knockout - NEW
    private static int numEnemieskilledFist = 0;

    /// <summary>
    /// State for IncrementKilledInOneMinute: the streak length and the Time.time of the last
    /// counted kill. Because these fields are static and not keyed by player, one streak is shared
    /// across every player number.
    /// </summary>
    private static int currentKillAmount = 0;
    private static float latestKillTimestamp = 0;

    /// <summary>
    /// Achievement IDs passed to AwardAchievement. CotDGameData registers an entry under each of
    /// them, so renaming a string means changing it in both places.
    /// </summary>
    public const string achievementDestroybarrels = "achievement_destroy_barrels";
    public const string achievementDestroybarrels250 = "achievement_destroy_barrels_250";
    public const string achievementLootChests1 = "achievement_loot_1_chest";
    public const string achievementLootChests10 = "achievement_loot_10_chests";
    public const string achievementLootChestsAll = "achievement_loot_all_chests";
    public const string achievementKillFist = "achievement_kill_fist";
    public const string achievementGroupKillSword = "achievement_groupkill_sword";
    public const string achievementKillEnemies50 = "achievement_kill_enemies_50";
    public const string achievementKillEnemies250 = "achievement_kill_enemies_250";
    public const string achievementGold1000 = "achievement_gold_1000";
    public const string achievementMaxUpgradeHP = "achievement_upgrade_maxhp";
    public const string achievementMaxUpgradeAll = "achievement_upgrade_all";
    public const string achievementDied3Times = "achievement_die_3_times";
    public const string achievementVisitArum = "achievement_visit_arum";
    public const string achievementKillingBlow4 = "achievement_killingblow_4";
    public const string achievementKill4Lieutenants = "achievement_kill_4_lieutenants";
    public const string achievementKillGeneral = "achievement_kill_general";
    public const string achievementKill10EnemiesInTime = "achievement_kill_10_enemies_1_minute";
    public const string achievementGetSword = "achievement_get_sword";
    public const string achievementPOIsAll = "achievement_found_all_pois";

    // Knockout - NEW
    public const string achievementKill15WithFists = "achievement_kill_fist_15";
    public const string achievementGrabFish = "achievement_grab_fish";

    // Chapter Complete - NEW
    public const string achievementCompleteChapter1 = "achievement_complete_chapter_1";
    public const string achievementCompleteChapter2 = "achievement_complete_chapter_2";
    public const string achievementCompleteChapter3 = "achievement_complete_chapter_3";
    public const string achievementCompleteChapter4 = "achievement_complete_chapter_4";
    public const string achievementCompleteChapter5 = "achievement_complete_chapter_5";
    public const string achievementCompleteChapter6 = "achievement_complete_chapter_6";
    public const string achievementCompleteChapter7 = "achievement_complete_chapter_7";
    public const string achievementCompleteChapter8 = "achievement_complete_chapter_8";
    public const string achievementCompleteChapter9 = "achievement_complete_chapter_9";

    public const int RequiredGoldAmountForAchievement = 1000;
    /// <summary>
    /// KilledInOneBlow awards achievementKillingBlow4 when a single blow fells at least this many.
    /// </summary>
    public const int RequiredKillsInOneBlow = 4;
    /// <summary>
    /// IncrementKilledInOneMinute awards achievementKill10EnemiesInTime when its streak reaches
    /// this length.
    /// </summary>
    public const int RequiredKillsInOneMinute = 10;
    /// <summary>
    /// AllChestsLooted awards it once this many chests are looted.
    /// </summary>
    public const int RequiredLootChestsForAll = 42;
    private const int RequiredPOIsForAll = 14;

    #region Stats

    /// <summary>
    /// Read-add-write: the stored value, or numBarrelsDestroyed if PSI has none, plus amount is
    /// written back under num_barrels_destroyed. With no PSI instance or profile, the read yields 0
    /// and the write is skipped, so the increment is lost. Nothing is saved here; SaveUserStats
    /// persists it. The other Add methods follow the same pattern.
    /// </summary>
    public static void AddNumberOfBarrelsDestroyed(int amount, uint playerNumber = 0)
    {
        int newValue = GetIntegerStat("num_barrels_destroyed", numBarrelsDestroyed, playerNumber) + amount;

        SetIntegerStat("num_barrels_destroyed", ref numBarrelsDestroyed, newValue, playerNumber);
    }

    public static void AddNumberOfChestsLooted(int amount, uint playerNumber = 0)
    {
        int newValue = GetIntegerStat("num_chests_looted", numChestsLooted, playerNumber) + amount;

        SetIntegerStat("num_chests_looted", ref numChestsLooted, newValue, playerNumber);
    }

    public static void AddNumberOfEnemiesKilled(int amount, uint playerNumber)
    {
        int newValue = GetIntegerStat("num_enemies_killed", numEnemiesKilled, playerNumber) + amount;

        SetIntegerStat("num_enemies_killed", ref numEnemiesKilled, newValue, playerNumber);
    }

    public static void AddNumberOfDeaths(int amount, uint playerNumber)
    {
        int newValue = GetIntegerStat("num_deaths", numDeaths, playerNumber) + amount;

        SetIntegerStat("num_deaths", ref numDeaths, newValue, playerNumber);
    }

    public static void AddNumberOfLieutenantsKilled(int amount, uint playerNumber)
    {
        int newValue = GetIntegerStat("num_lieutenants_killed", numLieutenantsKilled, playerNumber) + amount;

        SetIntegerStat("num_lieutenants_killed", ref numLieutenantsKilled, newValue, playerNumber);
    }

    /// <summary>
    /// Feeds num_enemies_killed_fist, the stat CotDGameData ties to achievementKill15WithFists.
    /// </summary>
    public static void AddNumberOfEnemiesKilledWithFists(int amount, uint playerNumber)
    {
        int newValue = GetIntegerStat("num_enemies_killed_fist", numEnemieskilledFist, playerNumber) + amount;

        SetIntegerStat("num_enemies_killed_fist", ref numEnemieskilledFist, newValue, playerNumber);
    }

    #endregion Stats

    #region Achievements

    /// <summary>
    /// Each call judges one blow. For example, 3 awards nothing and 4 or more awards, and kills
    /// from separate calls are never summed.
    /// </summary>
    public static void KilledInOneBlow(int killedAmount, uint playerNumber = 0)
    {
        if (killedAmount >= RequiredKillsInOneBlow)
        {
            AwardAchievement(achievementKillingBlow4, playerNumber);
        }
    }

    public static void IncrementKilledInOneMinute(uint playerNumber = 0)
    {
        // The window restarts only after more than 60 seconds since the previous kill, not since
        // the first, so ten kills 50 seconds apart still award. Because latestKillTimestamp starts
        // at 0, a first kill at Time.time 100 resets the count and then counts as 1.
        if (Time.time - latestKillTimestamp > 60)
        {
            currentKillAmount = 0;
        }

        latestKillTimestamp = Time.time;

        currentKillAmount++;

        // The count is not reset here, so each further kill in the same streak calls
        // AwardAchievement again.
        if (currentKillAmount >= RequiredKillsInOneMinute)
        {
            AwardAchievement(achievementKill10EnemiesInTime, playerNumber);
        }
    }

    /// <summary>
    /// Compares a total supplied by the caller; the num_chests_looted stat is not consulted.
    /// </summary>
    public static void AllChestsLooted(int amountOfChestsLooted, uint playerNumber = 0)
    {
        if (amountOfChestsLooted >= RequiredLootChestsForAll)
        {
            AwardAchievement(achievementLootChestsAll, playerNumber);
        }
    }

    /// <summary>
    /// The parameter counts points of interest; 14 or more award it.
    /// </summary>
    public static void FoundAllPOIs(int amountOfPOIsFound, uint playerNumber = 0)
    {
        if (amountOfPOIsFound >= RequiredPOIsForAll)
        {
            AwardAchievement(achievementPOIsAll, playerNumber);
        }
    }

    public static void ChapterCompleted(string missionName, uint playerNumber)
    {
        // The comparison is case-sensitive, so "mission3" returns without awarding.
        if (!missionName.StartsWith("Mission"))
        {
            return;
        }

        // "Mission" is 7 characters, so "Mission3" leaves "3" and maps to chapter 3. int.Parse
        // throws on a suffix that is not an integer, such as "MissionX".
        string missionNumberString = missionName.Substring(7, missionName.Length - 7);
        int missionNumber = int.Parse(missionNumberString);

        // Numbers outside 1 to 9, such as those from "Mission10" or "Mission0", match no case and
        // award nothing.
        switch (missionNumber)
        {
            case 1:
                AwardAchievement(achievementCompleteChapter1, playerNumber);
                break;
            case 2:
                AwardAchievement(achievementCompleteChapter2, playerNumber);
                break;
            case 3:
                AwardAchievement(achievementCompleteChapter3, playerNumber);
                break;
            case 4:
                AwardAchievement(achievementCompleteChapter4, playerNumber);
                break;
            case 5:
                AwardAchievement(achievementCompleteChapter5, playerNumber);
                break;
            case 6:
                AwardAchievement(achievementCompleteChapter6, playerNumber);
                break;
            case 7:
                AwardAchievement(achievementCompleteChapter7, playerNumber);
                break;
            case 8:
                AwardAchievement(achievementCompleteChapter8, playerNumber);
                break;
            case 9:
                AwardAchievement(achievementCompleteChapter9, playerNumber);
                break;
        }
    }

    #endregion Achievements

    #region BaseOperations

    /// <summary>
    /// There are three outcomes: the stored value when PSI has one for this player and key,
    /// defaultValue when the key is absent, and 0 (not defaultValue) when PSI.Instance or its
    /// PlayerProfile is null.
    /// </summary>
    private static int GetIntegerStat(string key, int defaultValue, uint playerNumber = 0)
    {
        if (PSI.Instance != null && PSI.Instance.PlayerProfile != null)
        {
            ulong playerIdentifier = PSI.Instance.PlayerProfile.GetPlayerIdentifier(playerNumber);

            int currentValue = 0;
            if (PSI.Instance.UserStats.TryGetInteger(playerIdentifier, key, out currentValue))
            {
                return currentValue;
            }
            else
            {
                return defaultValue;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the result of SetInteger, or false when PSI is unavailable. The immediate SaveData
    /// runs only when that result is true and immediatelySave was requested, and the Add methods
    /// leave immediatelySave false.
    /// </summary>
    private static bool SetIntegerStat(string key, ref int integerValue, int newValue, uint playerNumber = 0, bool immediatelySave = false)
    {
        if (PSI.Instance != null && PSI.Instance.PlayerProfile != null)
        {
            ulong playerIdentifier = PSI.Instance.PlayerProfile.GetPlayerIdentifier(playerNumber);

            bool overwrote = PSI.Instance.UserStats.SetInteger(playerIdentifier, key, newValue);

            if (overwrote && immediatelySave)
            {
                PSI.Instance.UserStats.SaveData(true);
            }

            return overwrote;
        }

        return false;
    }

    /// <summary>
    /// Persists stat writes made by the Add methods, which do not save on their own.
    /// </summary>
    public static void SaveUserStats()
    {
        if (PSI.Instance != null && PSI.Instance.PlayerProfile != null)
        {
            PSI.Instance.UserStats.SaveData(true);
        }
    }

    /// <summary>
    /// Each award is followed by Achievements.SaveData(true), so achievements are persisted per
    /// call, separately from user stats.
    /// </summary>
    public static void AwardAchievement(string achievementIdentifier, uint playerNumber = 0)
    {
        if (PSI.Instance != null && PSI.Instance.PlayerProfile != null)
        {
            ulong playerIdentifier = PSI.Instance.PlayerProfile.GetPlayerIdentifier(playerNumber);

            PSI.Instance.Achievements.CompleteAchievement(playerIdentifier, achievementIdentifier, true);
            PSI.Instance.Achievements.SaveData(true);
        }
    }

    /// <summary>
    /// Returns false, touching nothing, when PSI or its profile is missing. Otherwise it resets and
    /// then saves all providers, in that order.
    /// </summary>
    public static bool ResetAchievements()
    {
        if (PSI.Instance != null && PSI.Instance.PlayerProfile != null)
        {
            PSI.Instance.PlatformService.ResetStats(true);
            PSI.Instance.PlatformService.SaveAllProviders(true);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Same sequence as ResetAchievements, but it passes false to ResetStats and needs only
    /// PSI.Instance, not a profile.
    /// </summary>
    private static void ResetStats()
    {
        if (PSI.Instance != null)
        {
            PSI.Instance.PlatformService.ResetStats(false);
            PSI.Instance.PlatformService.SaveAllProviders(true);
        }
    }

    #endregion BaseOperations
}
