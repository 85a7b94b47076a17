// Stand-in for Steamworks.NET's SteamUser and SteamUserStats: one user, with stats, achievements and leaderboards kept in memory for the run.
using System.Collections.Generic;

namespace Steamworks
{
	public enum ELeaderboardDataRequest
	{
		k_ELeaderboardDataRequestGlobal = 0,
		k_ELeaderboardDataRequestGlobalAroundUser = 1,
		k_ELeaderboardDataRequestFriends = 2,
		k_ELeaderboardDataRequestUsers = 3
	}

	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1,
		k_ELeaderboardUploadScoreMethodForceUpdate = 2
	}

	public enum ELeaderboardSortMethod
	{
		k_ELeaderboardSortMethodAscending = 1,
		k_ELeaderboardSortMethodDescending = 2
	}

	public enum ELeaderboardDisplayType
	{
		k_ELeaderboardDisplayTypeNumeric = 1
	}

	public enum EResult
	{
		k_EResultOK = 1
	}

	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
		public int m_cDetails;
		public UGCHandle_t m_hUGC;
	}

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct UserStatsReceived_t
	{
		public EResult m_eResult;
		public CSteamID m_steamIDUser;
	}

	public struct GameLobbyJoinRequested_t
	{
		public CSteamID m_steamIDLobby;
	}

	public static class SteamUser
	{
		static readonly CSteamID user = new CSteamID(76561198000000001ul);

		public static CSteamID GetSteamID()
		{
			return user;
		}
	}

	public static class SteamUserStats
	{
		class Board
		{
			public string name;
			public ELeaderboardSortMethod sort;
			public readonly List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
		}

		static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
		static readonly Dictionary<string, double> stats = new Dictionary<string, double>();
		static readonly List<Board> boards = new List<Board>();
		static readonly List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();

		/// <summary>
		/// Stats are in memory already: answers with UserStatsReceived_t on the next RunCallbacks.
		/// </summary>
		public static bool RequestCurrentStats()
		{
			if (SteamAPI.ready)
			{
				UserStatsReceived_t received = new UserStatsReceived_t();
				received.m_eResult = EResult.k_EResultOK;
				received.m_steamIDUser = SteamUser.GetSteamID();
				SteamAPI.Broadcast(received);
			}
			return SteamAPI.ready;
		}

		/// <summary>
		/// No UserStatsStored_t is queued here, while Steamworks answers each store with that
		/// callback.
		/// </summary>
		public static bool StoreStats()
		{
			return SteamAPI.ready;
		}

		/// <summary>
		/// Every name is an achievement of this app; false only while Steam is not running.
		/// </summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			achievements.TryGetValue(pchName, out pbAchieved);
			return SteamAPI.ready;
		}

		/// <summary>
		/// An unknown name is accepted and recorded; Steamworks returns false for an achievement
		/// the app does not define.
		/// </summary>
		public static bool SetAchievement(string pchName)
		{
			if (SteamAPI.ready)
			{
				achievements[pchName] = true;
			}
			return SteamAPI.ready;
		}

		/// <summary>
		/// An unknown stat gives 0 and true while Steam runs, unlike Steamworks, which returns
		/// false for a stat the app does not define.
		/// </summary>
		public static bool GetStat(string pchName, out int pData)
		{
			double value;
			stats.TryGetValue(pchName, out value);
			pData = (int)value;
			return SteamAPI.ready;
		}

		public static bool GetStat(string pchName, out float pData)
		{
			double value;
			stats.TryGetValue(pchName, out value);
			pData = (float)value;
			return SteamAPI.ready;
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (SteamAPI.ready)
			{
				stats[pchName] = nData;
			}
			return SteamAPI.ready;
		}

		public static bool SetStat(string pchName, float fData)
		{
			if (SteamAPI.ready)
			{
				stats[pchName] = fData;
			}
			return SteamAPI.ready;
		}

		/// <summary>
		/// Finds the board by name, creating it with the given sort if new; answers with LeaderboardFindResult_t.
		/// </summary>
		public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			if (!SteamAPI.ready || string.IsNullOrEmpty(pchLeaderboardName))
			{
				return new SteamAPICall_t(0);
			}
			int index = boards.FindIndex(b => b.name == pchLeaderboardName);
			if (index < 0)
			{
				Board board = new Board();
				board.name = pchLeaderboardName;
				board.sort = eLeaderboardSortMethod;
				boards.Add(board);
				index = boards.Count - 1;
			}
			LeaderboardFindResult_t result = new LeaderboardFindResult_t();
			result.m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1);
			result.m_bLeaderboardFound = 1;
			return SteamAPI.Post(result);
		}

		/// <summary>
		/// Keeps the better of the old and new score by the board's sort, or the new one when forced; ranks follow the scores.
		/// </summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			Board board = Find(hSteamLeaderboard);
			if (board == null)
			{
				return new SteamAPICall_t(0);
			}
			bool ascending = board.sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
			CSteamID user = SteamUser.GetSteamID();
			int old = board.entries.FindIndex(e => e.m_steamIDUser == user);
			if (old >= 0)
			{
				int oldScore = board.entries[old].m_nScore;
				bool better = ascending ? nScore < oldScore : nScore > oldScore;
				if (!better && eLeaderboardUploadScoreMethod != ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate)
				{
					return SteamAPI.Post(null);
				}
				board.entries.RemoveAt(old);
			}
			// Only the score is kept, so pScoreDetails is dropped and m_cDetails stays 0.
			// Post(null) queues no LeaderboardScoreUploaded_t, so a CallResult set on the returned
			// handle never runs; Steamworks delivers one for each upload.
			LeaderboardEntry_t entry = new LeaderboardEntry_t();
			entry.m_steamIDUser = user;
			entry.m_nScore = nScore;
			board.entries.Add(entry);
			board.entries.Sort((a, b) => ascending ? a.m_nScore.CompareTo(b.m_nScore) : b.m_nScore.CompareTo(a.m_nScore));
			for (int i = 0; i < board.entries.Count; i++)
			{
				LeaderboardEntry_t ranked = board.entries[i];
				ranked.m_nGlobalRank = i + 1;
				board.entries[i] = ranked;
			}
			return SteamAPI.Post(null);
		}

		/// <summary>
		/// Global takes ranks nRangeStart..nRangeEnd, around-user the ranks offset from the user's; friends and users are just the user.
		/// </summary>
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			Board board = Find(hSteamLeaderboard);
			if (board == null)
			{
				return new SteamAPICall_t(0);
			}
			CSteamID user = SteamUser.GetSteamID();
			int userRank = board.entries.FindIndex(e => e.m_steamIDUser == user) + 1;
			List<LeaderboardEntry_t> picked;
			switch (eLeaderboardDataRequest)
			{
			case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
				picked = board.entries.FindAll(e => e.m_nGlobalRank >= nRangeStart && e.m_nGlobalRank <= nRangeEnd);
				break;
			case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
				picked = board.entries.FindAll(e => userRank > 0 && e.m_nGlobalRank >= userRank + nRangeStart && e.m_nGlobalRank <= userRank + nRangeEnd);
				break;
			default:
				picked = board.entries.FindAll(e => e.m_steamIDUser == user);
				break;
			}
			downloads.Add(picked.ToArray());
			LeaderboardScoresDownloaded_t result = new LeaderboardScoresDownloaded_t();
			result.m_hSteamLeaderboard = hSteamLeaderboard;
			result.m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)downloads.Count);
			result.m_cEntryCount = picked.Count;
			return SteamAPI.Post(result);
		}

		/// <summary>
		/// pDetails is left untouched, unlike Steamworks, which fills it with the entry's stored
		/// details.
		/// </summary>
		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = new LeaderboardEntry_t();
			ulong handle = hSteamLeaderboardEntries.m_SteamLeaderboardEntries;
			if (handle == 0 || handle > (ulong)downloads.Count)
			{
				return false;
			}
			LeaderboardEntry_t[] entries = downloads[(int)handle - 1];
			if (index < 0 || index >= entries.Length)
			{
				return false;
			}
			pLeaderboardEntry = entries[index];
			return true;
		}

		static Board Find(SteamLeaderboard_t handle)
		{
			ulong index = handle.m_SteamLeaderboard;
			return SteamAPI.ready && index > 0 && index <= (ulong)boards.Count ? boards[(int)index - 1] : null;
		}
	}
}
