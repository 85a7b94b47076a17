/*
 * Supplies the ZENTAVIO framework, through IGameDataProvider, with this game's achievement
 * definitions, default user stats and leaderboards. Achievements reuse the ID constants of
 * AchievementsController. Integer achievements name a stat key, and those keys are the same
 * strings that GetDefaultStats creates and the AchievementsController Add methods increment.
 * Boolean achievements carry no stat key, and AchievementsController completes several of them by
 * ID through AwardAchievement. Each method builds a new list per call.
 */
using System;
using System.Collections.Generic;
using ZENTAVIO;

public class CotDGameData : IGameDataProvider
{
    public List<Achievement> GetAchievements()
    {
        List<Achievement> list = new List<Achievement>();

        // The integer arguments are ID, title, description, stat key, then two numbers, with the
        // second matching the count in the description. num_barrels_destroyed feeds both this
        // entry and the next, whose second numbers are 50 and 250.
        list.Add(Achievement.Integer(AchievementsController.achievementDestroybarrels, "Y U NO LOVE Barrels?!", "Destroy 50 barrels or crates", "num_barrels_destroyed", 0, 50, false));
        list.Add(Achievement.Integer(AchievementsController.achievementDestroybarrels250, "Cratenator", "Destroy 250 barrels or crates", "num_barrels_destroyed", 0, 250, false));
        list.Add(Achievement.Boolean(AchievementsController.achievementLootChests1, "Local banking", "Get your savings", false));
        list.Add(Achievement.Integer(AchievementsController.achievementLootChests10, "Filling the War chest", "Loot 10 chests", "num_chests_looted", 0, 10, false));
        // AchievementsController.AllChestsLooted awards this once the caller's chest total reaches
        // RequiredLootChestsForAll.
        list.Add(Achievement.Boolean(AchievementsController.achievementLootChestsAll, "No coin, no War", "Loot all chests", false));
        list.Add(Achievement.Boolean(AchievementsController.achievementKillFist, "Trouble maker", "Bring down your first enemies by fists", false));
        list.Add(Achievement.Boolean(AchievementsController.achievementGroupKillSword, "Mind your head", "Kill the first group of soldiers with your sword", false));
        // num_enemies_killed backs both kill-count entries, with second numbers 50 and 250.
        list.Add(Achievement.Integer(AchievementsController.achievementKillEnemies50, "Striking fear into the enemy", "Slay 50 enemies", "num_enemies_killed", 0, 50, false));
        list.Add(Achievement.Integer(AchievementsController.achievementKillEnemies250, "The slayer of Frisia", "Slay 250 enemies", "num_enemies_killed", 0, 250, false));
        list.Add(Achievement.Boolean(AchievementsController.achievementGold1000, "Golddigger", "Have 1000 gold in your inventory", false));
        list.Add(Achievement.Boolean(AchievementsController.achievementMaxUpgradeHP, "Healthy investments", "Upgrade your HP to the maximum", false));
        list.Add(Achievement.Boolean(AchievementsController.achievementMaxUpgradeAll, "War Lord", "Upgrade all your skills to the maximum level", false));
        // Tied to num_deaths, which AchievementsController.AddNumberOfDeaths increments.
        list.Add(Achievement.Integer(AchievementsController.achievementDied3Times, "Leaver dea as slaaf!", "Killed 3 times. It is better getting killed, than being a slave.", "num_deaths", 0, 3, false));
        list.Add(Achievement.Boolean(AchievementsController.achievementVisitArum, "Bûter, brea en griene tsiis", "Visit Arum for the first time", false));
        // Awarded by KilledInOneBlow, whose threshold RequiredKillsInOneBlow is the 4 in the
        // description.
        list.Add(Achievement.Boolean(AchievementsController.achievementKillingBlow4, "With brute force", "Slay 4 enemies with one blow", false));
        // Counts num_lieutenants_killed, which AddNumberOfLieutenantsKilled feeds.
        list.Add(Achievement.Integer(AchievementsController.achievementKill4Lieutenants, "Officer Hunter", "Kill 5 lieutenants", "num_lieutenants_killed", 0, 5, false));
        list.Add(Achievement.Boolean(AchievementsController.achievementKillGeneral, "One at the time", "Kill a general", false));
        // Awarded by IncrementKilledInOneMinute when its streak reaches RequiredKillsInOneMinute.
        list.Add(Achievement.Boolean(AchievementsController.achievementKill10EnemiesInTime, "On the clock", "Slay 10 enemies within 1 minute", false));
        list.Add(Achievement.Boolean(AchievementsController.achievementGetSword, "Steel meets steel", "Get your sword", false));
        // Awarded by FoundAllPOIs.
        list.Add(Achievement.Boolean(AchievementsController.achievementPOIsAll, "Home is where the heart is", "Found all POI's", false));

        // Knockout - NEW
        list.Add(Achievement.Integer(AchievementsController.achievementKill15WithFists, "Oant moan", "Knock down 25 enemies with your fists", "num_enemies_killed_fist", 0, 25, false));
        // Like the other Boolean entries, this names no stat key.
        list.Add(Achievement.Boolean(AchievementsController.achievementGrabFish, "Fisherman", "Retrieve the fish from the soldiers", false));

        // Chapter Complete - NEW
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter1,
            "The story begins", "Complete Chapter 1", true));
        // The chapter entries, from the one above through chapter 9, are awarded by
        // AchievementsController.ChapterCompleted for mission names "Mission1" to "Mission9".
        // Unlike the earlier entries, they pass true as the final argument.
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter2,
            "Look who's in trouble", "Complete Chapter 2", true));
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter3,
            "Retaliation", "Complete Chapter 3", true));
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter4,
            "Kimswerd is saved!", "Complete Chapter 4", true));
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter5,
            "This is my sword ...", "Complete Chapter 5", true));
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter6,
            "Well organized", "Complete Chapter 6", true));
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter7,
            "By the skin of my teeth", "Complete Chapter 7", true));
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter8,
            "Turning the tides", "Complete Chapter 8", true));
        list.Add(Achievement.Boolean(AchievementsController.achievementCompleteChapter9,
            "Cross of the Dutchman", "Complete Chapter 9", true));

        return list;
    }

    /// <summary>
    /// Creates the six integer stats at 0. Each key must equal the string used by the
    /// AchievementsController Add methods and by the integer achievements above.
    /// </summary>
    public List<UserStat> GetDefaultStats()
    {
        List<UserStat> list = new List<UserStat>();

        list.Add(UserStat.CreateInteger("num_barrels_destroyed", 0, true));
        list.Add(UserStat.CreateInteger("num_chests_looted", 0, true));
        list.Add(UserStat.CreateInteger("num_enemies_killed", 0, true));
        list.Add(UserStat.CreateInteger("num_deaths", 0, true));
        list.Add(UserStat.CreateInteger("num_lieutenants_killed", 0, true));

        // Knockout - NEW
        list.Add(UserStat.CreateInteger("num_enemies_killed_fist", 0, true));

        return list;
    }

    /// <summary>
    /// Defines no leaderboards and returns a new empty list on each call.
    /// </summary>
    public List<Leaderboard> GetLeaderboards()
    {
        List<Leaderboard> list = new List<Leaderboard>();

        return list;
    }

    private List<Leaderboard> CreateLeaderboards(string mapIdentifier, string mapName)
    {
        List<Leaderboard> list = new List<Leaderboard>();

        return list;
    }
}
