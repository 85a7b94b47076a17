using System;
using UnityEngine;
using System.Runtime.CompilerServices;


namespace ZENTAVIO
{
	/// <summary>
	/// PlatformServices Integration main class
	/// </summary>
	public class PSI : MonoBehaviour
	{
		/// <summary>
		/// PlatformServices Integration main class
		/// </summary>
		private static PSI instance;
		public static PSI Instance
		{
			get
			{
				// Returns null while quitting so that no new singleton is created during shutdown.
				// Callers must handle null.
				if( isApplicationQuitting )
					return null;

				if( instance == null )
				{
					// First access creates a host GameObject. Awake runs inside AddComponent,
					// registers the instance and keeps it across scene loads.
					GameObject gameObject = new GameObject( "ZENTAVIO (Singleton)" );
					instance = gameObject.AddComponent< PSI >();
				}

				return instance;
			}
		}
			

		/// <summary>
		/// in charge of all the user-based platform services like GameCenter or GooglePlay.
		/// </summary>
		private BasePlatformService platformService;
		public BasePlatformService PlatformService { get { return platformService; } }


		/// <summary>
		/// this class provides all the valid UserStats, achievements and leaderboards.
		/// </summary>
		private IGameDataProvider gameDataProvider;
		public IGameDataProvider GameDataProvider { get { return gameDataProvider; } }
			

		#region shorthand properties

		/// <summary>
		/// All of these are null until CreateService has set a platform service.
		/// </summary>
		public BaseAchievementsProvider Achievements { get { return platformService == null ? null : platformService.achievementsProvider; } }
		public BaseLeaderboardsProvider Leaderboards { get { return platformService == null ? null : platformService.leaderboardsProvider; } }
		public BasePlayerProfileProvider PlayerProfile { get { return platformService == null ? null : platformService.playerProfileProvider; } }
		public BaseUserStatsProvider UserStats { get { return platformService == null ? null : platformService.userStatsProvider; } }
		public BaseLobbyProvider Lobby { get { return platformService == null ? null : platformService.lobbyProvider; } }
		#endregion
			

		/// <summary>
		/// used to check if Unity is quitting so that we dont recreate the singleton while the game is shutting down
		/// </summary>
		static bool isApplicationQuitting = false;


		public void Awake()
		{
			if ( instance == null )
			{
				instance = this;
				DontDestroyOnLoad( this );
			}
			else if( instance != this )
			{
				// A duplicate destroys its whole GameObject, so nothing else should be placed on
				// an object that carries PSI.
				DestroyImmediate( this.gameObject );
			}
		}


		public void OnDestroy()
		{
			if ( instance == this )
				instance = null;
		}


		public void OnApplicationQuit()
		{
			// if we are quitting ensure we dont process anymore
			isApplicationQuitting = true;

			// save when quitting
			if (this.PlatformService != null)
				this.PlatformService.SaveAllProviders( true );
		}


		/// <summary>
		/// Drives the service every frame. Nothing runs until a service has been created.
		/// </summary>
		private void Update()
		{
			if( platformService != null )
				platformService.Update();
		}


		/// <summary>
		/// creates the platform service and the game data provider, then initializes the service and loads all of its providers
		/// </summary>
		public BasePlatformService CreateService<PlatformServiceType, GameDataProviderType>()
		where PlatformServiceType : BasePlatformService, new()
		where GameDataProviderType : IGameDataProvider, new()
		{
			UnityEngine.Debug.Log( "ZENTAVIO: Creating platform service: " + typeof( PlatformServiceType ) + ", and achievement provider: " + typeof( GameDataProviderType ) );
	
			// note, Activator.CreateInstance is slow, so its only downside is slow app launch
			this.gameDataProvider = new GameDataProviderType();
			this.platformService = new PlatformServiceType();
			platformService.Initialize();
			platformService.LoadAllProviders( false );

			return this.platformService;
		}
	}
}
