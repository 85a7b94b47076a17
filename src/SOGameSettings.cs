using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Game-wide settings kept in the Resources asset "GameSettings": the start of a new game, fades,
/// fog of war, terrain, dialog actor names and loot.
/// </summary>
[System.Serializable]
public class SOGameSettings : ScriptableObject
{
	[System.Serializable]
	public class TerrainTilePriority
	{
		public CotDTerrainSurface.TerrainTile.Type tileType;
		public float priority = 1.0f;
	}

	[System.Serializable]
	public class ActorObjectName
	{
		public string actorName;
		public string objectName;
	}

	/// <summary>
	/// The coins an object with this loot id drops: a chance and an amount between minCoins and
	/// maxCoins, both included.
	/// </summary>
	[System.Serializable]
	public class CoinLootInfo
	{
		public string id;
		[Range(0.0f, 1.0f)]
		public float dropChance = 1.0f;
		public int minCoins = 1;
		public int maxCoins = 1;

		public bool ShouldDrop()
		{
			return Random.Range(0.0f, 1.0f) < dropChance;
		}

		/// <summary>
		/// A new coin pile from the coin drop prefab, at the origin; the caller places it.
		/// </summary>
		public GameObject CreateGoldDrop()
		{
			GameObject goldDrop = Object.Instantiate(Resources.Load(Instance.coinDropPrefab)) as GameObject;
			CoinPickup coinPickup = goldDrop.GetComponent<CoinPickup>();
			coinPickup.coinsAmount = Random.Range(minCoins, maxCoins + 1);
			coinPickup.pickupParticle = Resources.Load(Instance.coinPickupParticlePrefab) as GameObject;
			return goldDrop;
		}
	}

	/// <summary>
	/// The mission and the level a new game starts with.
	/// </summary>
	public string StartMissionName = "Mission1";
	public string StartMissionScene;

	public string VersionString;

	public Color fogOfWarColor = Color.black;

	/// <summary>
	/// Seconds waited after a level is loaded before the screen fades back in.
	/// </summary>
	public float LoadingFadeWaitingTime = 0.5f;
	public float fadeInTimeSFX = 1.0f;
	public float fadeOutTimeSFX = 1.0f;

	public PhysicMaterial terrainPhysicMaterial;
	public List<TerrainTilePriority> terrainTilePriorities = new List<TerrainTilePriority>();

	public List<ActorObjectName> actorObjectNames = new List<ActorObjectName>();

	public string coinDropPrefab;
	public string coinPickupParticlePrefab;
	public List<CoinLootInfo> lootInfos = new List<CoinLootInfo>();

	private static SOGameSettings instance;

	public static SOGameSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load<SOGameSettings>("GameSettings");
			}
			return instance;
		}
	}

	/// <summary>
	/// A type without an entry gets 0, so it never wins.
	/// </summary>
	public float GetTerrainTilePriority(CotDTerrainSurface.TerrainTile.Type tileType)
	{
		TerrainTilePriority found = terrainTilePriorities.Find(t => t.tileType == tileType);
		return found != null ? found.priority : 0.0f;
	}

	/// <summary>
	/// The scene object name of a dialog actor; a name without an entry is given back unchanged.
	/// </summary>
	public string GetObjectNameFromActorName(string actorName)
	{
		ActorObjectName found = actorObjectNames.Find(a => a.actorName == actorName);
		return found != null ? found.objectName : actorName;
	}

	/// <summary>
	/// Null for an unknown id.
	/// </summary>
	public static CoinLootInfo GetLootInfo(string id)
	{
		return Instance.lootInfos.Find(l => l.id == id);
	}
}
