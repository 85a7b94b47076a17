/*
 * Backs the leaderboard provider with Steam user stats. One SteamLeaderboard per identifier is
 * cached in the leaderboards dictionary, created by whichever call first names it. Creating one
 * starts FindOrCreateLeaderboard; until the handle arrives it is 0, score uploads wait in a queue
 * and downloads wait in the downloaders list, and the find callback then starts them. LoadData
 * reconciles the local player's stored score with the server's through OnMergeScore, and
 * TryGetScores turns Steam entries into Leaderboard.Entry lists for callers. When Steam is not
 * initialized, calls fall back to the base provider.
 */
using ZENTAVIO;
using Steamworks;
using System.Collections.Generic;

public class SteamLeaderboardsProvider : BaseLeaderboardsProvider
{
    #region fields
    /// <summary>
    /// Keyed by leaderboard identifier. Each entry is created once and reused for every later
    /// upload and download on that board.
    /// </summary>
    private Dictionary<string, SteamLeaderboard> leaderboards = new Dictionary<string, SteamLeaderboard>();
    #endregion

    #region functions
    /// <summary>
    /// Wraps one Steam board: its handle (0 until found), the last downloaded entries, and the
    /// uploads and downloads waiting for the handle.
    /// </summary>
    class SteamLeaderboard
    {
        public string LeaderboardIdentifier { get; private set; }
        public SteamLeaderboard_t Leaderboard { get; private set; }
        public List<LeaderboardEntry_t> LeaderboardEntries { get; private set; }
		
		CallResult<LeaderboardFindResult_t> LeaderboardFindResult;

        /// <summary>
        /// One upload recorded while the handle is still 0. The default is KeepBest, so Steam keeps
        /// the higher of the old and new score.
        /// </summary>
        class ScoreUploads
        {
            public int score = 0;
            public ELeaderboardUploadScoreMethod uploadMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
        };

        /// <summary>
        /// Carries one download request from its start to Steam's answer. It sits in the owning
        /// board's downloaders list from creation and removes itself once Steam answers.
        /// </summary>
        class LeaderboardDataDownloader
        {
            #region fields
            private SteamLeaderboard leaderboard;
            private BaseLeaderboardsProvider.ScoresResult OnLeaderboardsDownloaded;
            private CallResult<LeaderboardScoresDownloaded_t> LeaderboardScoresDownloaded;
			/// <summary>
			/// Stored so the request can be replayed once the handle arrives, and so the result
			/// reports the matching filter type.
			/// </summary>
			private ELeaderboardDataRequest lastDownloadRequestType;
            #endregion
			
            #region functions
            public LeaderboardDataDownloader(SteamLeaderboard leaderboard, BaseLeaderboardsProvider.ScoresResult callback)
            {
                this.leaderboard = leaderboard;
                this.OnLeaderboardsDownloaded = callback;
                LeaderboardScoresDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
            }

            public void DownloadLeaderboardEntries(BaseLeaderboardsProvider.ScoresResult OnLeaderboardsDownloaded, ELeaderboardDataRequest dataRequest)
            {
                this.OnLeaderboardsDownloaded = OnLeaderboardsDownloaded;
				lastDownloadRequestType = dataRequest;
				
				// Ranks are relative to the user except for Global. Around the user, -10..10 asks
				// for up to 21 entries centred on the user; Global gets 0..10, absolute ranks at
				// the top of the board.
				int startingIndex = -10;
				int endingIndex = 10;
				switch(dataRequest)
				{
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal: 
					startingIndex = 0;
					break;
				default:
					break;
				}

				// Until FindOrCreateLeaderboard answers, the request waits in the downloaders list;
				// OnLeaderboardFindResult starts it.
				if (leaderboard.Leaderboard.m_SteamLeaderboard == 0)
				{
					return;
				}

                // The CallResult delivers Steam's answer to OnLeaderboardScoresDownloaded.
                SteamAPICall_t APICall = SteamUserStats.DownloadLeaderboardEntries(leaderboard.Leaderboard, dataRequest, startingIndex, endingIndex);
                LeaderboardScoresDownloaded.Set(APICall);
            }

            /// <summary>
            /// Starts a request that waited for the leaderboard handle.
            /// </summary>
            public void DownloadLeaderboardEntries()
            {
                DownloadLeaderboardEntries(OnLeaderboardsDownloaded, lastDownloadRequestType);
            }

            private void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
            {
                // A failed download keeps the cached entries and reports the failure.
                if (bIOFailure)
                {
                    if (this.OnLeaderboardsDownloaded != null)
                    {
                        this.OnLeaderboardsDownloaded(leaderboard.LeaderboardIdentifier, GetPSIFilterType(lastDownloadRequestType), LeaderboardScoreResult.RequestFailed, new List<Leaderboard.Entry>());
                    }
                    leaderboard.downloaders.Remove(this);
                    return;
                }

                // A successful download replaces the whole cache, so CurrentUserEntry reflects the
                // latest download of any request type.
                leaderboard.LeaderboardEntries.Clear();
				
                for (int i = 0; i < pCallback.m_cEntryCount; i++)
				{
					LeaderboardEntry_t leaderboardEntry = new LeaderboardEntry_t();
					// Entries are read by index 0..m_cEntryCount-1 with no detail values, since
					// the details buffer is null with length 0.
					SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out leaderboardEntry, null, 0);
				    leaderboard.LeaderboardEntries.Add(leaderboardEntry);
				}

                if (this.OnLeaderboardsDownloaded != null)
                {
					LeaderboardFilterType filterType = GetPSIFilterType(lastDownloadRequestType);
					List<Leaderboard.Entry> scores = new List<Leaderboard.Entry>();
					foreach(LeaderboardEntry_t scoreData in leaderboard.LeaderboardEntries)
					{
					    // The Steam ID becomes the entry's player identifier, which OnMergeScore
					    // compares against the local player.
					    scores.Add(new Leaderboard.Entry(leaderboard.LeaderboardIdentifier, scoreData.m_steamIDUser.m_SteamID, scoreData.m_nScore, scoreData.m_nGlobalRank));
					}
					
					this.OnLeaderboardsDownloaded(leaderboard.LeaderboardIdentifier, filterType, LeaderboardScoreResult.Success, scores);
					// Cleared after one use, so a later parameterless replay has no callback to
					// call again.
					this.OnLeaderboardsDownloaded = null;
                }
				
                // This removal ends the downloader's life in the board; a failed download is
                // removed the same way above.
                leaderboard.downloaders.Remove(this);
            }
            #endregion
        }

        /// <summary>
        /// Holds downloads started since construction that have not yet been answered;
        /// OnLeaderboardFindResult replays each of them.
        /// </summary>
        private List<LeaderboardDataDownloader> downloaders = new List<LeaderboardDataDownloader>();
        private List<ScoreUploads> scoreUploadQueue = new List<ScoreUploads>();

        public SteamLeaderboard(string leaderboardIdentifier, ELeaderboardSortMethod sortMethod = ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending,
            ELeaderboardDisplayType displayType = ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric)
        {
            LeaderboardIdentifier = leaderboardIdentifier;
            // A handle of 0 marks the board as not yet found; UploadScore and the downloader both
            // check for it.
            Leaderboard = new SteamLeaderboard_t(0);
            LeaderboardEntries = new List<LeaderboardEntry_t>();
			
            LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
            // The find is issued at construction, so the first call that names a board also starts
            // its Steam lookup.
            SteamAPICall_t APICall = SteamUserStats.FindOrCreateLeaderboard(leaderboardIdentifier, sortMethod, displayType);
            LeaderboardFindResult.Set(APICall);
        }
		
        /// <summary>
        /// Acts only when Steam reports the board found. When m_bLeaderboardFound is 0, nothing
        /// happens: the handle stays 0 and queued work keeps waiting.
        /// </summary>
        private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
        {
            if (pCallback.m_bLeaderboardFound != 0)
            {
                Leaderboard = pCallback.m_hSteamLeaderboard;

                if (Leaderboard.m_SteamLeaderboard != 0)
                {
                    // The queue is replayed but not emptied; waiting downloads start now.
                    scoreUploadQueue.ForEach(x => UploadScore(x.score, x.uploadMethod));
                    downloaders.ForEach(x => x.DownloadLeaderboardEntries());
                }
                // A further around-user download with no callback fills the cache that
                // CurrentUserEntry reads.
                DownloadLeaderboardEntries(null, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser);
            }
        }

        public void DownloadLeaderboardEntries(BaseLeaderboardsProvider.ScoresResult OnLeaderboardsDownloaded, ELeaderboardDataRequest dataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
        {
            LeaderboardDataDownloader downloader = new LeaderboardDataDownloader(this, OnLeaderboardsDownloaded);
            downloaders.Add(downloader);
            downloader.DownloadLeaderboardEntries(OnLeaderboardsDownloaded, dataRequest);
        }
		
        /// <summary>
        /// Before the handle exists, the score is queued for OnLeaderboardFindResult to upload;
        /// after that, it goes straight to Steam without details.
        /// </summary>
        public void UploadScore(int score, ELeaderboardUploadScoreMethod uploadMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest)
        {
            if (Leaderboard.m_SteamLeaderboard == 0)
            {
                ScoreUploads queuedScore = new ScoreUploads();
                queuedScore.score = score;
                queuedScore.uploadMethod = uploadMethod;
                scoreUploadQueue.Add(queuedScore);
            }
            else
            {
                SteamUserStats.UploadLeaderboardScore(Leaderboard, uploadMethod, score, null, 0);
            }
        }

        /// <summary>
        /// Searches the cached entries for the current Steam user. If the user is absent, it
        /// returns score 0 and rank -1, for example before any download has completed or when the
        /// user has no entry.
        /// </summary>
        public LeaderboardEntry_t CurrentUserEntry
        {
            get
            {
                LeaderboardEntry_t entry = new LeaderboardEntry_t();
                entry.m_steamIDUser = SteamUser.GetSteamID();
                entry.m_nScore = 0;
                entry.m_nGlobalRank = -1;
                entry.m_cDetails = 0;
                entry.m_hUGC = new UGCHandle_t(0);
                foreach (var result in this.LeaderboardEntries)
                {
                    if (result.m_steamIDUser == entry.m_steamIDUser)
                    {
                        entry = result;
                        break;
                    }
                }

                return entry;
            }
        }
    };

    /// <summary>
    /// The base load runs first, so local entries exist before merging begins.
    /// </summary>
    public override bool LoadData(bool forceReload=false)
    {
        bool isLoaded = base.LoadData(forceReload);

        if(!SteamManager.Initialized) 
        {
            return isLoaded;
        }

        foreach(Leaderboard leaderboard in Leaderboards)
        {
            // Pulls each board's entries around the user so OnMergeScore can reconcile the user's
            // server entry with the local score.
            TryGetScores(PSI.Instance.PlayerProfile.GetPlayerIdentifier(0), leaderboard.leaderboardIdentifier, LeaderboardFilterType.GlobalAroundUser, OnMergeScore);
        }
		
        return isLoaded;
    }

    void OnMergeScore(string leaderboardIdentifier, LeaderboardFilterType filterType, LeaderboardScoreResult result, List<ZENTAVIO.Leaderboard.Entry> scores)
    {
		Leaderboard leaderboard = Leaderboards.Find(x => x.leaderboardIdentifier == leaderboardIdentifier);
		ulong localPlayerIdentifier = PSI.Instance.PlayerProfile.GetPlayerIdentifier(0);
		
		// Results around the user hold the user's server entry whatever its rank.
		ZENTAVIO.Leaderboard.Entry serverEntry = scores.Find(x => x.playerIdentifier == localPlayerIdentifier);
		ZENTAVIO.Leaderboard.Entry localEntry = leaderboard.entries.Find(x => x.playerIdentifier == localPlayerIdentifier);
		
        // Higher score wins: a server-only entry is copied locally, a local-only or higher local
        // score is uploaded, and equal scores or a failed download change nothing.
        if(result != LeaderboardScoreResult.Success || (serverEntry == null && localEntry == null)) 
        {
		    return;
		}
		
        if(serverEntry != null && localEntry == null)
        {
            // The server entry object itself is added to the local list.
            leaderboard.entries.Add(serverEntry);
        }
        else if(serverEntry == null && localEntry != null)
        {
		    SubmitScore(localEntry.playerIdentifier, localEntry.leaderboardIdentifier, localEntry.score);
        }
        else //merge the scores
        {
            // For example, local 200 against server 300 raises the local entry to 300, while local
            // 500 against server 300 resubmits 500.
            if(localEntry.score < serverEntry.score)
            {
                localEntry.score = serverEntry.score;
            }
            else if(localEntry.score > serverEntry.score)
            {
                SubmitScore(localEntry.playerIdentifier, localEntry.leaderboardIdentifier, localEntry.score);
            }
        }     
    }
	
    /// <summary>
    /// Returns the base provider's result when Steam is not initialized or the filter type matches
    /// no case. The Steam download paths return true once a request is started or parked.
    /// </summary>
    public override bool TryGetScores(ulong playerIdentifier, string leaderboardIdentifier, LeaderboardFilterType filterType, BaseLeaderboardsProvider.ScoresResult callback)
    {
        bool didSucceed = false;
        if(SteamManager.Initialized)
        {
            switch(filterType)
            {
            case LeaderboardFilterType.Global:
                didSucceed = TryGetScores(leaderboardIdentifier, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, callback);
                break;
            case LeaderboardFilterType.GlobalAroundUser:
                didSucceed = TryGetScores(leaderboardIdentifier, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, callback);
                break;
            case LeaderboardFilterType.Friends:
                didSucceed = TryGetScores(leaderboardIdentifier, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, callback);
                break;
            case LeaderboardFilterType.UserOnly:
				// UserOnly is answered at once from the cached entries, without a download, so it
				// gives 0 and -1 until an earlier download has filled the cache.
				int score = GetScore(leaderboardIdentifier);
				int rank = GetGlobalRank(leaderboardIdentifier);
				List<Leaderboard.Entry> entries = new List<Leaderboard.Entry>();
				entries.Add(new Leaderboard.Entry(leaderboardIdentifier, ZENTAVIO.PSI.Instance.PlayerProfile.GetPlayerIdentifier(0), score, rank));
				if(callback != null)
				{
					callback(leaderboardIdentifier, LeaderboardFilterType.UserOnly, LeaderboardScoreResult.Success, entries);
				}
                return true;
            }
        }
        if(!didSucceed)
        {
            return base.TryGetScores(playerIdentifier, leaderboardIdentifier, filterType, callback);
        }
        return didSucceed;
    }

    /// <summary>
    /// The score is always recorded through the base first, and the base's result is returned. The
    /// Steam upload is added on top and may wait in the queue until the board is found.
    /// </summary>
    public override bool SubmitScore(ulong playerIdentifier, string leaderboardIdentifier, int score)
    {
        bool didSubmit = base.SubmitScore(playerIdentifier, leaderboardIdentifier, score);

        if(!SteamManager.Initialized) 
        {
			return didSubmit;
		}

		if(!leaderboards.ContainsKey(leaderboardIdentifier))
        {
			SteamLeaderboard newLeaderboard = new SteamLeaderboard(leaderboardIdentifier, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
			leaderboards.Add(leaderboardIdentifier, newLeaderboard);
		}

        SteamLeaderboard leaderboard = leaderboards[leaderboardIdentifier];
        leaderboard.UploadScore(score);

		return didSubmit;
    }

    /// <summary>
    /// Maps PSI filter types to Steam request kinds; any unmatched value falls back to Global.
    /// </summary>
    static ELeaderboardDataRequest GetSteamRequestType(LeaderboardFilterType filterType)
    {
        switch(filterType)
        {
        case LeaderboardFilterType.UserOnly:
            return ELeaderboardDataRequest.k_ELeaderboardDataRequestUsers;
        case LeaderboardFilterType.Global:
            return ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
        case LeaderboardFilterType.GlobalAroundUser:
            return ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
        case LeaderboardFilterType.Friends:
            return ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
        }
        return ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
    }
	
	/// <summary>
	/// The inverse of GetSteamRequestType, used to label download results; unmatched kinds report
	/// as Global.
	/// </summary>
	static LeaderboardFilterType GetPSIFilterType(ELeaderboardDataRequest steamType)
    {
        switch(steamType)
        {
        case ELeaderboardDataRequest.k_ELeaderboardDataRequestUsers:
            return LeaderboardFilterType.UserOnly;
        case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
            return LeaderboardFilterType.Global;
        case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
            return LeaderboardFilterType.GlobalAroundUser;
        case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
            return LeaderboardFilterType.Friends;
        }
        return LeaderboardFilterType.Global;
    }

    /// <summary>
    /// A board created here starts its find but has an empty cache, so the first call returns 0.
    /// </summary>
    int GetScore(string leaderboardIdentifier)
    {
		if(!leaderboards.ContainsKey(leaderboardIdentifier))
        {
			SteamLeaderboard newLeaderboard = new SteamLeaderboard(leaderboardIdentifier, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
			leaderboards.Add(leaderboardIdentifier, newLeaderboard);
		}

		return leaderboards[leaderboardIdentifier].CurrentUserEntry.m_nScore;
    }

    /// <summary>
    /// Creates the board the same way as GetScore; a new board reports rank -1.
    /// </summary>
    int GetGlobalRank(string leaderboardIdentifier)
    {
		if(!leaderboards.ContainsKey(leaderboardIdentifier))
        {
			SteamLeaderboard newLeaderboard = new SteamLeaderboard(leaderboardIdentifier, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
			leaderboards.Add(leaderboardIdentifier, newLeaderboard);
		}

		return leaderboards[leaderboardIdentifier].CurrentUserEntry.m_nGlobalRank;
    }

    /// <summary>
    /// Always returns true. True only means the download was started or parked; the callback
    /// reports the outcome.
    /// </summary>
    bool TryGetScores(string leaderboardIdentifier, ELeaderboardDataRequest requestType, BaseLeaderboardsProvider.ScoresResult onDownloadDelegate)
    {
		// Creating the board starts the find request; the download below waits for its handle.
		if(!leaderboards.ContainsKey(leaderboardIdentifier))
        {
			SteamLeaderboard newLeaderboard = new SteamLeaderboard(leaderboardIdentifier, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
			leaderboards.Add(leaderboardIdentifier, newLeaderboard);
		}

		leaderboards[leaderboardIdentifier].DownloadLeaderboardEntries(onDownloadDelegate, requestType);
		return true;
    }
    #endregion
}
