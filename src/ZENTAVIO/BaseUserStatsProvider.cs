using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace ZENTAVIO
{
	public class BaseUserStatsProvider : BasePlatformServiceProvider
	{
		/// <summary>
		/// Game-defined stats. They supply the increment-only flag for new stats and answer reads
		/// for stats a tracked player has not set yet.
		/// </summary>
		protected List< UserStat > defaultValues = new List< UserStat >();
		private Dictionary< ulong, List< UserStat > > userStats = new Dictionary< ulong, List< UserStat > >();
		/// <summary>
		/// Replaced as a whole rather than changed in place, so a collection a caller already holds
		/// never changes under it.
		/// </summary>
		private ReadOnlyCollection< ulong > trackedPlayers = new ReadOnlyCollection< ulong >( new List< ulong >() );


		public BaseUserStatsProvider()
		{
		}


		protected Dictionary< ulong, List< UserStat > > UserStats
		{
			get { return userStats; }
		}

		public ReadOnlyCollection< ulong > TrackedPlayers
		{
			get { return trackedPlayers; }
		}


		#region BasePlatformServiceProvider

		/// <summary>
		/// Default stats are reloaded before the stored values, so the setters below pick up their
		/// increment-only flags.
		/// </summary>
		public override bool LoadData( bool forceReload = false )
		{
			// the game must defined 1 or more UserStats that can be queried so we know the valid list of stats. If not, we are just going to skip everything else!!
			if( PSI.Instance == null || PSI.Instance.PlatformService == null )
				return false;

			defaultValues = PSI.Instance.GameDataProvider.GetDefaultStats();

			var provider = PSI.Instance.PlatformService.GetPlatformServiceDataProvider();
			if( provider == null )
				return false;

			var data = provider.GetData( forceReload );
			if( data == null )
				return false;

			#region UserStats

			// no data to seed
			if( data.userStats == null )
				return true;

			// insert all data into cache.
			foreach( var stat in data.userStats )
			{
				// Loading goes through the setters. An increment-only stat already in the cache
				// therefore changes only if the stored value is higher.
				if( stat.IsInteger )
					SetInteger( stat.PlayerIdentifier, stat.Name, stat.IntegerValue );
				else
					SetFloat( stat.PlayerIdentifier, stat.Name, stat.FloatValue );
			}
			#endregion UserStats

			return true;
		}

		/// <summary>
		/// Writes every cached stat of every player, replacing data.userStats. Players cleared with
		/// ResetStatCache are left out of the next save.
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

			// collect the ones that have been tracked
			var formattedStats = new List< UserStat >();
			foreach( var stats in userStats.Values )
				formattedStats.AddRange( stats );

			// assign data to array
			data.userStats = formattedStats.ToArray();

			if( flush )
				return provider.SaveData( data );

			return true;
		}

		#endregion



		#region stat methods

		/// <summary>
		/// Returns false for an untracked player, an unknown name or a float stat. In those cases
		/// integerValue is 0.
		/// </summary>
		public virtual bool TryGetInteger( ulong playerIdentifier, string integerName, out int integerValue )
		{
			// player must at least be tracked
			if( !userStats.ContainsKey( playerIdentifier ) )
			{
				integerValue = 0;
				return false;
			}

			// Falls back to the default stat, so a tracked player reads the game's default for
			// stats it has not set yet.
			var stat = this.GetStatByName( playerIdentifier, integerName );
			if( stat == null || stat.IsFloat )
			{
				integerValue = 0;
				return false;
			}

			integerValue = stat.IntegerValue;
			return true;
		}


		/// <summary>
		/// Creates the player entry on the first write. Returns false only when an increment-only
		/// stat would not strictly rise; an equal value is refused too.
		/// </summary>
		public virtual bool SetInteger( ulong playerIdentifier, string integerName, int integerValue )
		{
			// make sure we have a stat dictionary for the player
			if( !userStats.ContainsKey( playerIdentifier ) )
				userStats.Add( playerIdentifier, new List< UserStat >() );

			// make sure we are tracking this player
			if( !trackedPlayers.Contains( playerIdentifier ) )
			{
				var players = new List< ulong >( trackedPlayers );
				players.Add( playerIdentifier );
				trackedPlayers = new ReadOnlyCollection< ulong >( players );
			}

			var stats = userStats[ playerIdentifier ];
			var stat = stats.Find( x => x.Name == integerName );
			if( stat != null )
			{
				// if we are increment only and the current value is higher, we return false
				if( !stat.IsIncrementOnly || stat.IntegerValue < integerValue )
					stat.IntegerValue = integerValue;
				else
					return false;
			}
			else
			{
				// New stats copy IsIncrementOnly from the matching default. Names with no default
				// are created as freely settable.
				var defaultStat = defaultValues.Find( x => x.Name == integerName );
				if( defaultStat != null )
					stats.Add( UserStat.CreateInteger( integerName, playerIdentifier, integerValue, defaultStat.IsIncrementOnly ) );
				else
					stats.Add( UserStat.CreateInteger( integerName, playerIdentifier, integerValue, false ) );
			}

			return true;
		}


		public virtual bool TryGetFloat( ulong playerIdentifier, string floatName, out float floatValue )
		{
			// player must at least be tracked
			if( !userStats.ContainsKey( playerIdentifier ) )
			{
				floatValue = 0;
				return false;
			}

			var stat = this.GetStatByName( playerIdentifier, floatName );
			if( stat == null || stat.IsInteger )
			{
				floatValue = 0;
				return false;
			}

			floatValue = stat.FloatValue;
			return true;
		}


		/// <summary>
		/// Float counterpart of SetInteger, with the same tracking and increment-only rules.
		/// </summary>
		public virtual bool SetFloat( ulong playerIdentifier, string floatName, float floatValue )
		{
			// make sure we have a stat dictionary for the player
			if( !userStats.ContainsKey( playerIdentifier ) )
				userStats.Add( playerIdentifier, new List< UserStat >() );

			// make sure we are tracking this player
			if( !trackedPlayers.Contains( playerIdentifier ) )
			{
				var players = new List< ulong >( trackedPlayers );
				players.Add( playerIdentifier );
				trackedPlayers = new ReadOnlyCollection< ulong >( players );
			}

			var stats = userStats[ playerIdentifier ];
			var stat = stats.Find( x => x.Name == floatName );
			if( stat != null )
			{
				// if we are increment only and the current value is higher, we return false
				if( !stat.IsIncrementOnly || stat.FloatValue < floatValue )
					stat.FloatValue = floatValue;
				else
					return false;
			}
			else
			{
				var defaultStat = defaultValues.Find( x => x.Name == floatName );
				if( defaultStat != null )
					stats.Add( UserStat.CreateFloat( floatName, playerIdentifier, floatValue, defaultStat.IsIncrementOnly ) );
				else
					stats.Add( UserStat.CreateFloat( floatName, playerIdentifier, floatValue, false ) );
			}

			return true;
		}

		/// <summary>
		/// The player must already have an entry, otherwise the dictionary indexer throws
		/// KeyNotFoundException. Cached stats take priority over defaults.
		/// </summary>
		private UserStat GetStatByName( ulong playerIdentifier, string statName )
		{
			var stats = this.userStats[ playerIdentifier ];
			for( var i = 0; i < stats.Count; i++ )
			{
				if( stats[ i ].Name == statName )
					return stats[ i ];
			}

			// check default values if not found in the cache
			for( var i = 0; i < defaultValues.Count; i++ )
			{
				if( defaultValues[ i ].Name == statName )
					return defaultValues[ i ];
			}

			return null;
		}
		#endregion



		/// <summary>
		/// Drops all cached stats and tracked players. Stored data keeps them until the next
		/// SaveData.
		/// </summary>
		public virtual void ResetStatCache()
		{
			this.userStats.Clear();

			// no players are tracked anymore
			trackedPlayers = new ReadOnlyCollection< ulong >( new List< ulong >() );
		}


		public virtual void ResetStatCache( ulong playerIdentifier )
		{
			if( userStats.ContainsKey( playerIdentifier ) )
				userStats.Remove( playerIdentifier );

			// stop tracking this player
			if( trackedPlayers.Contains( playerIdentifier ) )
			{
				var players = new List< ulong >( trackedPlayers );
				players.Remove( playerIdentifier );
				trackedPlayers = new ReadOnlyCollection< ulong >( players );
			}
		}
	}
}
