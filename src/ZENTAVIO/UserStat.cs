using System;


namespace ZENTAVIO
{
	/// <summary>
	/// represents a stat that can be set and/or assigned to an achievement progress
	/// </summary>
	[Serializable]
	public class UserStat
	{
		/// <summary>
		/// Int and float values are both kept as this one string. IsInteger says which reading
		/// applies.
		/// </summary>
		private string value = string.Empty;


		/// <summary>
		/// For deserialization. Name stays null and IsInteger stays false until they are set.
		/// </summary>
		public UserStat()
		{}

		public UserStat( string name, ulong playerIdentifier, bool incrementOnly )
		{
			Name = name;
			PlayerIdentifier = playerIdentifier;
			IsIncrementOnly = incrementOnly;
		}


		public string Name { get; private set; }
		public ulong PlayerIdentifier { get; private set; }


		/// <summary>
		/// is this stat stored as an integer?
		/// </summary>
		/// <value><c>true</c> if this instance is integer; otherwise, <c>false</c>.</value>
		public bool IsInteger { get; private set; }

		/// <summary>
		/// is this stat stored as a float?
		/// </summary>
		/// <value><c>true</c> if this instance is float; otherwise, <c>false</c>.</value>
		public bool IsFloat { get { return !IsInteger; } }

		/// <summary>
		/// if true, the stat should only update if the value incremented
		/// </summary>
		/// <value><c>true</c> if this instance is increment only; otherwise, <c>false</c>.</value>
		public bool IsIncrementOnly{ get; private set; }


		#region factory methods

		/// <summary>
		/// creates a UserStat instance from an int
		/// </summary>
		public static UserStat CreateInteger( string name, ulong playerIdentifier, int value, bool incrementOnly )
		{
			return new UserStat( name, playerIdentifier, incrementOnly ){ IsInteger = true, IntegerValue = value };
		}

		/// <summary>
		/// creates a UserStat instance from an int
		/// </summary>
		public static UserStat CreateInteger( string name, int value, bool incrementOnly )
		{
			// Overloads without a player use player identifier 0.
			return new UserStat( name, 0, incrementOnly ){ IsInteger = true, IntegerValue = value };
		}


		/// <summary>
		/// creates a UserStat instance from a float
		/// </summary>
		public static UserStat CreateFloat( string name, ulong playerIdentifier, float value, bool incrementOnly )
		{
			return new UserStat( name, playerIdentifier, incrementOnly ){ IsInteger = false, FloatValue = value };
		}

		/// <summary>
		/// creates a UserStat instance from a float
		/// </summary>
		public static UserStat CreateFloat( string name, float value, bool incrementOnly )
		{
			return new UserStat( name, 0, incrementOnly ){ IsInteger = false, FloatValue = value };
		}
		#endregion


		#region IntegerValue/FloatValue setter/getter hijinks

		/// <summary>
		/// returns the stored value parsed as an int or sets the stored value from an int
		/// </summary>
		public int IntegerValue{ get{ int val = 0; int.TryParse( value, out val ); return val; } set{ this.value = value.ToString(); } }


		/// <summary>
		/// returns the stored value parsed as a float or sets the stored value from a float
		/// </summary>
		public float FloatValue{ get{ float val = 0f; float.TryParse( value, out val ); return val; } set{ this.value = value.ToString(); } }
		#endregion
	}
}
