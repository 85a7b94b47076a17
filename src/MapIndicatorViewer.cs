using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The markers on the world map, made from its prefab under the map's container: the player's
/// marker and one for each current mission target. Places are in the container's units, in which
/// the loaded level's area map spans 0..MapSize from its south-west corner.
/// </summary>
public class MapIndicatorViewer : MonoBehaviour
{
	public const float MapSize = 4096.0f;

	public UISprite playerIndicator;

	private List<UISprite> targetIndicators = new List<UISprite>();

	/// <summary>
	/// The player's place on the area map; zero while there is no player or the level has no map.
	/// </summary>
	public Vector2 GetPlayerMapPos()
	{
		Player player = Singleton<CharactersController>.Instance.player;
		if (player == null || MapNavigation.Instance == null || MapNavigation.Instance.LocalNavData == null)
		{
			return Vector2.zero;
		}
		return MapNavigation.Instance.TransformWorldPositionToMapCoordinate(player.transform.position) * MapSize;
	}

	/// <summary>
	/// Moves the player's marker to the player, and shows a marker with its icon on each mission
	/// target that lies in one of the area map's scenes; markers left over are hidden.
	/// </summary>
	public void UpdateMap()
	{
		playerIndicator.transform.localPosition = GetPlayerMapPos();

		int shown = 0;
		SOWorldMap.WorldMapEntry area = MapNavigation.Instance == null ? null : MapNavigation.Instance.LocalAreaMapData;
		foreach (MissionObjectsDataContainer.MissionTarget target in Singleton<MissionObjectsDataContainer>.Instance.missionTargets)
		{
			if (area == null || !area.sceneNames.Contains(target.mapObject.mapName))
			{
				continue;
			}

			// A target in the loaded level is shown where it is now, others where they were saved.
			MissionObjectDataSaver realtimeObject = target.CheckRealtimeObject();
			Vector3 worldPosition = realtimeObject != null ? realtimeObject.RealtimePosition : target.mapObject.worldPosition;

			if (shown == targetIndicators.Count)
			{
				targetIndicators.Add(NGUITools.AddWidget<UISprite>(gameObject));
			}
			UISprite marker = targetIndicators[shown++];
			marker.spriteName = target.imageName;
			marker.transform.localPosition = MapNavigation.Instance.TransformWorldPositionToMapCoordinate(target.mapObject.mapName, worldPosition) * MapSize;
			marker.gameObject.SetActive(true);
		}

		for (int i = shown; i < targetIndicators.Count; i++)
		{
			targetIndicators[i].gameObject.SetActive(false);
		}
	}
}
