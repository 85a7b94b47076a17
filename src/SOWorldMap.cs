using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map: for each area map, the scenes it covers.
/// </summary>
public class SOWorldMap : ScriptableObject
{
	[Serializable]
	public class WorldMapEntry
	{
		public List<string> sceneNames = new List<string>();
	}
}
