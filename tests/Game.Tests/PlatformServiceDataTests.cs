/*
 * Checks that achievement and leaderboard data saved by the file provider loads back through a
 * fresh provider, and that the file does not hold the identifier as plain text. A file of nine
 * unreadable bytes must still load as a non-null object with no achievements.
 */
using System.IO;
using Xunit;
using ZENTAVIO;

public class PlatformServiceDataTests : GameTest
{
	[Fact]
	public void SavedDataLoadsBackInANewRun()
	{
		var data = new PlatformServiceData
		{
			completedAchievements = new[] { new PlatformServiceData.CompletedAchievement(7, "achievement_get_sword") },
			leaderboardEntries = new[] { new PlatformServiceData.LeaderboardEntry(7, "board", 42) }
		};
		Assert.True(new FilePlatformServiceDataProvider().SaveData(data));
		Assert.DoesNotContain("achievement_get_sword", File.ReadAllText(Path.Combine(DataPath, "gamedata.dat")));

		// A new provider instance shows the values come from the file, not from the first
		// provider.
		PlatformServiceData loaded = new FilePlatformServiceDataProvider().GetData();

		Assert.Equal(7ul, loaded.completedAchievements[0].playerIdentifier);
		Assert.Equal("achievement_get_sword", loaded.completedAchievements[0].achievementIdentifier);
		Assert.Equal(42, loaded.leaderboardEntries[0].score);
	}

	[Fact]
	public void CorruptFileGivesFreshData()
	{
		File.WriteAllBytes(Path.Combine(UnityEngine.Application.persistentDataPath, "gamedata.dat"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });

		PlatformServiceData loaded = new FilePlatformServiceDataProvider().GetData();

		Assert.NotNull(loaded);
		Assert.Null(loaded.completedAchievements);
	}
}
