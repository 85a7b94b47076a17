using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;


namespace ZENTAVIO
{
	/// <summary>
	/// data the player has set up like username. This is not stored with the service such as GameCenter, but with PSI
	/// </summary>
	public class BasePlayerProfileProvider : BasePlatformServiceProvider
	{
		/// <summary>
		/// Cache of custom names keyed by player identifier. It is filled only from saved data or
		/// by SetPlayerName.
		/// </summary>
		private Dictionary< ulong, string > playerNames = new Dictionary< ulong, string >();


		public BasePlayerProfileProvider()
			: base()
		{
		}


		#region implemented abstract members of BasePlatformServiceProvider

		/// <summary>
		/// Merges saved names into the cache. Cached names that are missing from the data are kept.
		/// A null userNames array still counts as success.
		/// </summary>
		public override bool LoadData( bool forceReload = false )
		{		
			if( PSI.Instance == null || PSI.Instance.PlatformService == null )
				return false;

			var provider = PSI.Instance.PlatformService.GetPlatformServiceDataProvider();
			if( provider == null )
				return false;

			var data = provider.GetData( forceReload );
			if( data == null )
				return false;

			#region Player Name

			// no data to seed
			if( data.userNames == null )
				return true;

			// insert all data into cache
			// replace cached value if it exists
			foreach( var userName in data.userNames )
			{
				if( playerNames.ContainsKey( userName.playerIdentifier ) )
					playerNames[ userName.playerIdentifier ] = userName.userName;
				else
					playerNames.Add( userName.playerIdentifier, userName.userName );
			}
			#endregion Player Name
	
			return true;
		}

		/// <summary>
		/// Rebuilds data.userNames from the whole cache, replacing what the data held. With flush
		/// false only the data object changes and nothing is written.
		/// </summary>
		public override bool SaveData( bool flush = true )
		{
			if( PSI.Instance == null || PSI.Instance.PlatformService == null )
				return false;

			var provider = PSI.Instance.PlatformService.GetPlatformServiceDataProvider();
			if( provider == null )
				return false;

			var data = provider.GetData();
			if( data == null )
				return false;

			#region Player Name

			var userNames = new List< PlatformServiceData.UserName >();
			foreach( var kvp in playerNames )
			{
				var newUserName = new PlatformServiceData.UserName();
				newUserName.playerIdentifier = kvp.Key;
				newUserName.userName = kvp.Value;
				userNames.Add( newUserName );
			}

			// assign data to array
			data.userNames = userNames.ToArray();
			#endregion Player Name


			if( flush )
				return provider.SaveData( data );

			return true;
		}

		#endregion



		/// <summary>
		/// gets the playerIdentifier for the player at the specified player number
		/// </summary>
		public virtual ulong GetPlayerIdentifier( uint playerNumber )
		{
			// By default the player number is used unchanged as the identifier.
			return playerNumber;
		}


		#region Player Name

		/// <summary>
		/// fetches a player's custom username.
		/// </summary>
		/// <returns>The<see cref="System.String"/>.</returns>
		/// <param name="playerIdentifier">Player identifier.</param>
		public virtual string GetPlayerName( ulong playerIdentifier )
		{
			// Players without a custom name get a generated one that is not stored. Example:
			// identifier 2 gives "Player2".
			if( !playerNames.ContainsKey( playerIdentifier ) )
				return "Player" + playerIdentifier;

			return playerNames[ playerIdentifier ];
		}


		/// <summary>
		/// Determines whether this instance can set the player name
		/// </summary>
		public virtual bool CanSetName( ulong playerIdentifier )
		{
			return true;
		}


		/// <summary>
		/// sets a custom username for a player.
		/// </summary>
		/// <param name="playerIdentifier">Player identifier.</param>
		/// <param name="playerName">Player name.</param>
		public virtual void SetPlayerName( ulong playerIdentifier, string playerName )
		{
			// Subclasses can refuse through CanSetName. The call is then ignored silently.
			if( !CanSetName( playerIdentifier ) )
				return;

			if( !playerNames.ContainsKey( playerIdentifier ) )
				playerNames.Add( playerIdentifier, playerName );
			else
				playerNames[ playerIdentifier ] = playerName;
		}
		#endregion
	}
}
