using System;


namespace ZENTAVIO
{
	/// <summary>
	/// represents an achievement that can be instantiated without other Game Center objects.
	/// technically, this does not derive from GKAchievement because that will compute the progress vs max automatically if you are already over the max.
	/// </summary>
	[Serializable]
	public class Achievement
	{
		private enum AchievementType
		{
			Boolean,
			Integer,
			Float
		}


		public string identifier = string.Empty;
		public string name = string.Empty;
		public string description = string.Empty;
		public bool hidden;
		public string progressStat = string.Empty;

		/// <summary>
		/// Defaults cover the whole int and float range. The Integer and Float factories set the
		/// range of the unused type to 0.
		/// </summary>
		public int minIntegerValue = int.MinValue;
		public int maxIntegerValue = int.MaxValue;
		public float minFloatValue = float.MinValue;
		public float maxFloatValue = float.MaxValue;

		#region properties

		/// <summary>
		/// this should only be set internally based on a queried value, never set this manually
		/// </summary>
		public float Progress{ get; set; }


		private AchievementType achievementType;
		public bool IsBooleanAchievement { get { return achievementType == AchievementType.Boolean; } }
		public bool IsIntegerAchievement { get { return achievementType == AchievementType.Integer; } }
		public bool IsFloatAchievement { get { return achievementType == AchievementType.Float; } }
		#endregion



		#region constructors

		/// <summary>
		/// Private so that code builds instances through the factories, which are what set
		/// achievementType.
		/// </summary>
		private Achievement()
		{}


		/// <summary>
		/// creates an achievement that should be reported as a single event
		/// </summary>
		public static Achievement Boolean( string identifier, string name, string description, bool hidden = false )
		{
			var a = new Achievement();
			a.identifier = identifier;
			a.name = name;
			a.description = description;
			a.progressStat = string.Empty;
			a.hidden = hidden;
			a.achievementType = AchievementType.Boolean;

			return a;
		}


		/// <summary>
		/// creates an achievement that should be reported when a progress stat reaches a certain threshold
		/// </summary>
		public static Achievement Integer( string identifier, string name, string description, string progressStat, int minIntegerValue, int maxIntegerValue, bool hidden = false )
		{
			var a = new Achievement();
			a.identifier = identifier;
			a.name = name;
			a.description = description;
			a.progressStat = progressStat;
			a.minIntegerValue = minIntegerValue;
			a.maxIntegerValue = maxIntegerValue;
			a.minFloatValue = a.maxFloatValue = 0;
			a.hidden = hidden;
			a.achievementType = AchievementType.Integer;

			return a;
		}


		/// <summary>
		/// creates an achievement that should be reported when a progress stat reaches a certain threshold
		/// </summary>
		public static Achievement Float( string identifier, string name, string description, string progressStat, float minFloatValue, float maxFloatValue, bool hidden = false )
		{
			var a = new Achievement();
			a.identifier = identifier;
			a.name = name;
			a.description = description;
			a.progressStat = progressStat;
			a.minFloatValue = minFloatValue;
			a.maxFloatValue = maxFloatValue;
			a.minIntegerValue = a.maxIntegerValue = 0;
			a.hidden = hidden;
			a.achievementType = AchievementType.Float;

			return a;
		}
		#endregion


		/// <summary>
		/// Calculates a new progress (0-1 value) for this achievment from the value of the associated stat
		/// </summary>
		public float CalculateProgress( ulong playerIdentifier )
		{
			// A missing service, provider or stat gives 0. Callers cannot tell "no data" apart
			// from "no progress".
			if( PSI.Instance == null )
				return 0f;

			// we dont have to fetch the user stats if this is just a bool
			var achievements = PSI.Instance.Achievements;
			if( achievements == null )
				return 0f;

			// Boolean achievements read only their completion flag and never touch user stats.
			if( this.IsBooleanAchievement )
			{
				var completed = false;
				achievements.TryGetAchievementCompleted( playerIdentifier, this.identifier, out completed );
				return completed ? 1f : 0f;
			}

			var stats = PSI.Instance.UserStats;
			if( stats == null )
				return 0f;
				
			if( this.IsIntegerAchievement )
			{
				var val = 0;
				if( stats.TryGetInteger( playerIdentifier, this.progressStat, out val ) )
				{
					// Values outside the range are clamped: below min gives 0, and above max gives
					// 1.
					if( val < this.minIntegerValue )
						return 0f;

					if( val > this.maxIntegerValue )
						return 1f;

					// subtract min to get relative from 0 for calc
					var beginning = (double)( val - this.minIntegerValue );
					var max = (double)( this.maxIntegerValue - this.minIntegerValue );
								
					var calculatedVal = beginning / max;
					return (float)calculatedVal;
				}
	
				return 0f;
			}

			// float-based achievement
			var floatVal = 0f;
			if( stats.TryGetFloat( playerIdentifier, this.progressStat, out floatVal ) )
			{
				if( floatVal < this.minFloatValue )
					return 0f;
				
				if( floatVal > this.maxFloatValue )
					return 1f;

				// subtract min to get relative from 0 for calc
				var beginning = (double)( floatVal - this.minFloatValue );
				var max = (double)( this.maxFloatValue - this.minFloatValue );
				
				// Uses the same scaling as the integer path. Example: min 0, max 2.5, value 1
				// gives 0.4.
				var calculatedVal = (float)beginning / (float)max;
				return calculatedVal;
			}

			return 0f;
		}
	}
}
