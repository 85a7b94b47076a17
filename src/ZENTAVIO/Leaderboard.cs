/*
 * Plain serializable containers for a leaderboard, independent of any platform service. A
 * Leaderboard has an identifier, a display name and a list of Entry records, and each entry ties a
 * player identifier to a score and a global rank.
 */
using System;
using System.Collections.Generic;


namespace ZENTAVIO
{
	/// <summary>
	/// represents a leaderboard that can be instantiated without other Game Center objects.
	/// </summary>
	[Serializable]
	public class Leaderboard
	{
		[Serializable]
		public class Entry
		{
			public string leaderboardIdentifier = string.Empty;
			public ulong playerIdentifier;
			public int score;
			/// <summary>
			/// Stays -1 unless a rank is given to the four-argument constructor or assigned later.
			/// </summary>
			public int globalRank = -1;


			public Entry()
			{}


			public Entry( string leaderboardIdentifier, ulong playerIdentifier, int score, int globalRank )
			{
				this.leaderboardIdentifier = leaderboardIdentifier;
				this.playerIdentifier = playerIdentifier;
				this.score = score;
				this.globalRank = globalRank;
			}
		}
			

		public string leaderboardIdentifier = string.Empty;
		public string name = string.Empty;
		/// <summary>
		/// Every constructor leaves this as an empty list rather than null, so entries can be added
		/// right away.
		/// </summary>
		public List< Entry > entries = new List< Entry >();


		public Leaderboard()
		{}

		public Leaderboard( string leaderboardIdentifier )
		{
			this.leaderboardIdentifier = leaderboardIdentifier;
		}

		public Leaderboard( string leaderboardIdentifier, string name )
		{
			this.leaderboardIdentifier = leaderboardIdentifier;
			this.name = name;
		}
	}
}
