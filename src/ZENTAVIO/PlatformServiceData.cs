/*
 * The whole record set that FilePlatformServiceDataProvider reads and writes: arrays of user
 * names, completed achievements, user stats and leaderboard scores. Each record is keyed by a
 * player identifier. On save, the profile provider and the stats provider each replace their whole
 * array.
 */
using System;


namespace ZENTAVIO
{
	public class PlatformServiceData
	{
		[Serializable]
		public class CompletedAchievement
		{
			public ulong playerIdentifier;
			public string achievementIdentifier;


			public CompletedAchievement()
			{}

			public CompletedAchievement( ulong playerIdentifier, string achievementIdentifier )
			{
				this.playerIdentifier = playerIdentifier;
				this.achievementIdentifier = achievementIdentifier;
			}
		}

		[Serializable]
		public class UserName
		{
			public ulong playerIdentifier;
			public string userName;


			public UserName()
			{}

			public UserName( ulong playerIdentifier, string userName )
			{
				this.playerIdentifier = playerIdentifier;
				this.userName = userName;
			}
		}

		[Serializable]
		public class LeaderboardEntry
		{
			public ulong playerIdentifier;
			public string leaderboardIdentifier;
			public int score;


			public LeaderboardEntry()
			{}

			public LeaderboardEntry( ulong playerIdentifier, string leaderboardIdentifier, int score )
			{
				this.playerIdentifier = playerIdentifier;
				this.leaderboardIdentifier = leaderboardIdentifier;
				this.score = score;
			}
		}


		/// <summary>
		/// All four arrays start null. The loaders shown treat null as nothing stored and return
		/// success.
		/// </summary>
		public UserName[] userNames;
		public CompletedAchievement[] completedAchievements;
		public UserStat[] userStats;
		public LeaderboardEntry[] leaderboardEntries;
	}
}
