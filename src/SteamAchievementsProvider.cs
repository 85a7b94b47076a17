/*
 * Extends the base achievements provider so that Steam mirrors it. After the base load, LoadData
 * sets on Steam each achievement recorded locally for the local player that Steam reports as
 * unset. Lookups fall back to Steam when the base has no record, and completing a boolean
 * achievement also sets it on Steam.
 */
using ZENTAVIO;
using Steamworks;
using System.Collections.Generic;

public class SteamAchievementsProvider : BaseAchievementsProvider
{
	#region functions
	public override bool LoadData(bool forceReload=false)
    {
        bool isLoaded = base.LoadData(forceReload);

        ulong playerIdentifier = PSI.Instance.PlayerProfile.GetPlayerIdentifier(0);

        bool isAchieved = false;
        foreach(KeyValuePair<ulong, List<string>> saveData in CompletedAchievements)
        {
            if(saveData.Key == playerIdentifier)
            {
                foreach(string identifier in saveData.Value)
                {
                    // GetAchievement returns false when Steam cannot answer, and then nothing is
                    // set.
                    if(SteamUserStats.GetAchievement(identifier, out isAchieved) && !isAchieved)
                    {
                        SteamUserStats.SetAchievement(identifier);
                    }
                }
            }
        }

        return isLoaded;
    }

	public override bool TryGetAchievementCompleted(ulong playerIdentifier, string achievementIdentifier, out bool completed)
    {
        bool hasAchievement = base.TryGetAchievementCompleted(playerIdentifier, achievementIdentifier, out completed);
  
        // Fall back to see if we can find the achievement on Steam.  This will allow us to support any achievements that
        // may have been unlocked by other copies of the game.
        hasAchievement = hasAchievement || SteamUserStats.GetAchievement(achievementIdentifier, out completed);
        return hasAchievement;
    }

    public override void CompleteAchievement(ulong playerIdentifier, string achievementIdentifier, bool notifyDelegates=true)
    {
        base.CompleteAchievement(playerIdentifier, achievementIdentifier, notifyDelegates);

        // Only boolean achievements are mirrored to Steam; other kinds, and identifiers not found
        // in Achievements, stay local.
        Achievement achievement = Achievements.Find(x => x.identifier == achievementIdentifier);
        if(achievement != null)
        {
            if(achievement.IsBooleanAchievement)
            {
                SteamUserStats.SetAchievement(achievementIdentifier);
            }
        }
    }
    #endregion
}
