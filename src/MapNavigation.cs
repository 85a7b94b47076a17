using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds nav data for the loaded scene and maps world positions to normalized area-map coordinates,
/// and back, using the south-west and north-east reference points.
/// </summary>
public class MapNavigation : MonoBehaviour
{
	public SONavigation worldNavigation;				// World navigation can be used to find scene names and nav datas
	public SOWorldMap worldMapData;						// World map data asset that holds all the map details for each scene
	
	public List<NavDataLevel> mapData = new List<NavDataLevel>();		// Collection of nav data objects per scene
	
	/// <summary>
	/// Cached together with currentLevelName; the cache is only valid while both refer to the same
	/// scene.
	/// </summary>
	private NavDataLevel currentNavDataLevel;			// Currently loaded scene's nav data (used to cache and prevent multiple /slow/ FindObjectOfType calls)
	private string currentLevelName = string.Empty;
	
	public NavDataLevel LocalNavData
	{
		get
		{
			// Buffer result to avoid searching every frame that it's called
            if (currentNavDataLevel != null)
            {
				// The cache is reused only while the loaded scene name is unchanged; after a scene
				// change the lookup runs again.
				if (LevelLoader.LoadedLevelName == currentLevelName)
                {
					return currentNavDataLevel;	
				}
			}
			
			// A null result is cached as well, so with a null cache every access repeats the
			// search.
			NavDataLevel navData = mapData.Find(x => x.localAreaMapData.sceneNames.Contains(LevelLoader.LoadedLevelName));
			currentNavDataLevel = navData;
            currentLevelName = LevelLoader.LoadedLevelName;
            
			return navData;
		}
	}
	
	public Texture2D LocalAreaMapTexture
	{
		get
		{
			if (LocalNavData == null)
			{
				return null;
			}
			return LocalNavData.localAreaMapTexture;
		}
	}
	
    // Return SOWorldMap.WorldMapEntry so we can get list of scene names
	public SOWorldMap.WorldMapEntry LocalAreaMapData
	{
		get
		{
			if (LocalNavData == null)
			{
				return null;
			}
			return LocalNavData.localAreaMapData;
		}
	}
	
    // Required for finding the coordinates
	public Transform SouthWestPoint
	{
		get
		{
			if (LocalNavData == null)
			{
				return null;
			}
			return LocalNavData.southWestPoint;
		}
	}
	
	public Transform NorthEastPoint
	{
		get
		{
			if (LocalNavData == null)
			{
				return null;
			}
			return LocalNavData.northEastPoint;
		}
	}
	
	static MapNavigation mapNavigation = null;

	public static MapNavigation Instance
	{
		get
		{
			if (mapNavigation == null)
			{
				// Found lazily in the scene; this returns null if no MapNavigation exists.
				mapNavigation = FindObjectOfType<MapNavigation>();
			}
			return mapNavigation;
		}
	}
	
	public void OnDestroy()
	{
		// The static reference is cleared only when this is the cached instance, so a second copy
		// being destroyed does not drop the live one.
		if (mapNavigation == this)
		{
			mapNavigation = null;
		}
	}
	
	public Vector2 TransformWorldPositionToMapCoordinate(Vector3 worldPosition)
	{
		return TransformWorldPositionToMapCoordinate(LevelLoader.LoadedLevelName, worldPosition);
	}
	
	public Vector2 TransformWorldPositionToMapCoordinate(string mapName, Vector3 worldPosition)
	{
		NavDataLevel tmpNavDataLevel = null;
		
		// Buffer result to avoid searching every frame that it's called
		if (currentNavDataLevel != null && currentLevelName == mapName)
        {
			tmpNavDataLevel = currentNavDataLevel;	
		}
		else
		{
			tmpNavDataLevel = mapData.Find(x => x.localAreaMapData.sceneNames.Contains(mapName));
		}
		
		if (tmpNavDataLevel == null)
		{
			// An unknown map gives the map centre instead of failing.
			return new Vector2(0.5f, 0.5f);
		}
		            
        Vector3 bounds = tmpNavDataLevel.northEastPoint.position - tmpNavDataLevel.southWestPoint.position;
        Vector3 local = worldPosition - tmpNavDataLevel.southWestPoint.position;

        // Only x and z are used, giving 0..1 inside the rectangle; with SW at (0,0,0) and NE at
        // (200,0,100), world (50,y,25) gives (0.25,0.25). Equal x or z at both points divides by
        // zero.
        Vector2 mapCoordinate = new Vector2(local.x / bounds.x, local.z / bounds.z);

        return mapCoordinate;
	}
	
	public Vector3 TransformMapCoordinateToWorldPosition(Vector2 mapCoordinate)
	{
		return TransformMapCoordinateToWorldPosition(LevelLoader.LoadedLevelName, mapCoordinate);
	}
	
	public Vector3 TransformMapCoordinateToWorldPosition(string mapName, Vector2 mapCoordinate)
	{
		NavDataLevel tmpNavDataLevel = null;
		
		// Buffer result to avoid searching every frame that it's called
		if (currentNavDataLevel != null && currentLevelName == mapName)
        {
			tmpNavDataLevel = currentNavDataLevel;	
		}
		else
		{
			tmpNavDataLevel = mapData.Find(x => x.localAreaMapData.sceneNames.Contains(mapName));
		}
		
		if (tmpNavDataLevel == null)
		{
			// An unknown map gives the world origin, which cannot be told apart from a real
			// position at the origin.
			return Vector3.zero;
		}
		
		Vector3 bounds = tmpNavDataLevel.northEastPoint.position - tmpNavDataLevel.southWestPoint.position;
		// Inverse of the conversion above; y is taken from the south-west point, so height is
		// lost.
		Vector3 worldPosition = tmpNavDataLevel.southWestPoint.position + new Vector3(mapCoordinate.x * bounds.x, 0, mapCoordinate.y * bounds.z);

		return worldPosition;
	}
}
