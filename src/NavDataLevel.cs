/*
 * Holds one map area's texture, its two corner points and its scene entry.
 */
using UnityEngine;

public class NavDataLevel : MonoBehaviour 
{
    public Texture2D localAreaMapTexture;
    public Transform southWestPoint;
    public Transform northEastPoint;
    public SOWorldMap.WorldMapEntry localAreaMapData = new SOWorldMap.WorldMapEntry();
}
