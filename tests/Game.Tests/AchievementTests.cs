/*
 * Checks achievement, stat and leaderboard reporting through PSI.Instance: each test creates a
 * platform service with CotDGameData, Default or Steam, drives AchievementsController,
 * PlayerValues or the leaderboards provider, and asserts on what the providers or SteamUserStats
 * report. EngineLoop.RunFrames advances the game between steps, and EngineLoop.Reset followed by a
 * new CreateService stands for a restart.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;
using ZENTAVIO;

public class AchievementTests : GameTest
{
	/// <summary>
	/// The bool that TryGetAchievementCompleted returns is ignored; only its out flag is reported.
	/// </summary>
	static bool Unlocked(string achievement)
	{
		bool completed;
		PSI.Instance.Achievements.TryGetAchievementCompleted(PSI.Instance.PlayerProfile.GetPlayerIdentifier(0), achievement, out completed);
		return completed;
	}

	/// <summary>
	/// Credits one barrel per call, count times, then runs a single frame before the caller
	/// asserts.
	/// </summary>
	static void DestroyBarrels(int count)
	{
		for (int i = 0; i < count; i++)
			AchievementsController.AddNumberOfBarrelsDestroyed(1);
		EngineLoop.RunFrames(1);
	}

	[Fact]
	public void FiftyBarrelsUnlockTheAchievementWhichSurvivesARestart()
	{
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		// 49 barrels stay below the first award; the 50th unlocks it while the 250 award stays
		// locked.
		DestroyBarrels(49);
		Assert.False(Unlocked(AchievementsController.achievementDestroybarrels));

		DestroyBarrels(1);
		Assert.True(Unlocked(AchievementsController.achievementDestroybarrels));
		Assert.False(Unlocked(AchievementsController.achievementDestroybarrels250));

		// After resetting the loop and creating the service anew, the unlock must still read true.
		EngineLoop.Reset();
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		Assert.True(Unlocked(AchievementsController.achievementDestroybarrels));
	}

	[Fact]
	public void LootingTheLastOfTheRequiredChestsUnlocksTheAchievement()
	{
		// Cleared first because the test counts on exactly RequiredLootChestsForAll - 1 stored
		// chests before the last one, and it asserts with no frame run.
		PlayerValues.Reset();
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		for (int i = 1; i < AchievementsController.RequiredLootChestsForAll; i++)
			PlayerValues.StoreLootedChest("Chest_" + i);
		Assert.False(Unlocked(AchievementsController.achievementLootChestsAll));

		PlayerValues.StoreLootedChest("Chest_last");
		Assert.True(Unlocked(AchievementsController.achievementLootChestsAll));
	}

	class ProgressCounter : AchievementHandlerDelegate
	{
		public int updates;
		public void OnAchievementAchieved(ulong playerId, string achievementId) { }
		public void OnAchievementProgressUpdated(ulong playerId, string achievementId, float progress) { updates++; }
	}

	[Fact]
	public void WithTwoPlayersProgressIsReportedOnlyWhenItChanges()
	{
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		var counter = new ProgressCounter();
		PSI.Instance.Achievements.SetHandlerDelegate(PSI.Instance.PlayerProfile.GetPlayerIdentifier(0), counter);
		// Credits 10 and 20 barrels with 0 and 1 as the second argument, the two players of the
		// test's name.
		AchievementsController.AddNumberOfBarrelsDestroyed(10, 0);
		AchievementsController.AddNumberOfBarrelsDestroyed(20, 1);
		EngineLoop.RunFrames(1);
		// The first frame may report the new counts; zeroing here leaves only later reports
		// counted.
		counter.updates = 0;

		EngineLoop.RunFrames(5);

		Assert.Equal(0, counter.updates);
	}

	[Fact]
	public void WithSteamTheStatsAndAwardsReachSteam()
	{
		new GameObject("SteamWorks").AddComponent<SteamManager>();
		PSI.Instance.CreateService<SteamPlatformService, CotDGameData>();

		DestroyBarrels(50);
		// No frame runs after the award, so it must reach SteamUserStats at once.
		AchievementsController.AwardAchievement(AchievementsController.achievementGetSword);

		int barrels;
		bool sword;
		Assert.True(SteamUserStats.GetStat("num_barrels_destroyed", out barrels));
		Assert.Equal(50, barrels);
		Assert.True(SteamUserStats.GetAchievement(AchievementsController.achievementGetSword, out sword) && sword);
	}

	static void StartSteam()
	{
		new GameObject("SteamWorks").AddComponent<SteamManager>();
		PSI.Instance.CreateService<SteamPlatformService, CotDGameData>();
	}

	[Fact]
	public void WithSteamALoadTakesTheHigherServerScore()
	{
		StartSteam();
		ulong player = PSI.Instance.PlayerProfile.GetPlayerIdentifier(0);
		PSI.Instance.Leaderboards.SubmitScore(player, "steam_board", 500);
		EngineLoop.RunFrames(3);
		// The lower 300 gets no frame before the reset; after the restart and three frames, the
		// first entry must still read 500.
		PSI.Instance.Leaderboards.SubmitScore(player, "steam_board", 300);

		EngineLoop.Reset();
		StartSteam();
		EngineLoop.RunFrames(3);

		Assert.Equal(500, PSI.Instance.Leaderboards.Leaderboards[0].entries[0].score);
	}

	[Fact]
	public void WithSteamAFailedDownloadKeepsTheScoreAndSaysItFailed()
	{
		StartSteam();
		ulong player = PSI.Instance.PlayerProfile.GetPlayerIdentifier(0);
		PSI.Instance.Leaderboards.SubmitScore(player, "steam_board_io", 500);
		EngineLoop.RunFrames(3);

		// Starts at Success so the assertion can tell that the callback ran and said
		// RequestFailed.
		LeaderboardScoreResult result = LeaderboardScoreResult.Success;
		SteamAPI.serversUnreachable = true;
		PSI.Instance.Leaderboards.TryGetScores(player, "steam_board_io", LeaderboardFilterType.Global, (board, filter, answer, scores) => result = answer);
		EngineLoop.RunFrames(1);
		// The servers are reachable again before the user-score read, which must still give the
		// 500 submitted earlier.
		SteamAPI.serversUnreachable = false;

		int score = 0;
		PSI.Instance.Leaderboards.TryGetUserScore(player, "steam_board_io", (board, filter, answer, best) => score = best);
		Assert.Equal(LeaderboardScoreResult.RequestFailed, result);
		Assert.Equal(500, score);
	}

	[Fact]
	public void LeaderboardsAnswerThatAnUndefinedBoardIsNotFound()
	{
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		// Starts at Success so LeaderboardNotFound can only come from the callback, which runs
		// before TryGetScores returns.
		LeaderboardScoreResult result = LeaderboardScoreResult.Success;

		bool found = PSI.Instance.Leaderboards.TryGetScores(PSI.Instance.PlayerProfile.GetPlayerIdentifier(0), "no_such_board", LeaderboardFilterType.Global, (board, filter, answer, scores) => result = answer);

		Assert.False(found);
		Assert.Equal(LeaderboardScoreResult.LeaderboardNotFound, result);
	}

	[Fact]
	public void LocalLeaderboardOrderAndRanksFollowEveryScore()
	{
		PSI.Instance.CreateService<DefaultPlatformService, CotDGameData>();
		BaseLeaderboardsProvider boards = PSI.Instance.Leaderboards;
		boards.SubmitScore(1, "board", 20);
		boards.SubmitScore(2, "board", 10);
		boards.SubmitScore(3, "board", 30);
		// Player 2's 40 follows their 10. With one entry per player, the scores 20, 30 and 40 give
		// the order 1, 3, 2, lowest first, and the ranks count from 0.
		boards.SubmitScore(2, "board", 40);

		List<Leaderboard.Entry> top = null;
		boards.TryGetScores(1, "board", LeaderboardFilterType.Global, (board, filter, answer, scores) => top = scores);

		Assert.Equal(new ulong[] { 1, 3, 2 }, top.Select(entry => entry.playerIdentifier));
		Assert.Equal(new[] { 0, 1, 2 }, top.Select(entry => entry.globalRank));
	}
}
