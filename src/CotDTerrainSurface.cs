/*
 * Decides which tile type, dirt, grass or stone, lies under a world position.
 * GetTileTypeAtPosition resets the shared static tile array, loading each tile's priority from
 * SOGameSettings, then reads the terrain texture mix there, adds each layer's value times its
 * tile's priority, and returns the tile with the largest sum. The array is rewritten on every
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

public class CotDTerrainSurface : MonoBehaviour {

	public float typeDifferenceTreshold;
	public float typeMinimalTreshold;

	[System.Serializable]
	public struct TerrainTile : System.IComparable{
		public enum Type{None, Dirt, Grass, Stone}
		public Type tileType;

		//Set all value to 0 in scripts, set priorities through editor!
		public float priorityVal; //Helps dictate which tile is picked when values are equal
		public float currentValue; //The map tile value found on position

		public int CompareTo(object other){
			TerrainTile otherTile = (TerrainTile)other;
			if(currentValue > otherTile.currentValue) return 1;
			if(currentValue < otherTile.currentValue) return -1;
			else return 0;
		}
	}
	private static TerrainTile[] possibleTiles = new TerrainTile[]{new TerrainTile{tileType = TerrainTile.Type.Dirt}, new TerrainTile{tileType = TerrainTile.Type.Grass}, new TerrainTile{tileType = TerrainTile.Type.Stone}};
	
	private static void InsertMixValuesIntoTiles(float[] mix){
		for(int i = 0;i < mix.Length;i++){
			// Texture layers 0, 5 and 8 count as dirt, 2 and 4 as grass, 1, 3, 6 and 7 as stone;
			// any other index is ignored.
			switch(i){
			case 0:
			case 5:
			case 8:
				AddValueToTile(mix[i], TerrainTile.Type.Dirt);
				break;
			case 2:
			case 4:
				AddValueToTile(mix[i], TerrainTile.Type.Grass);
				break;
			case 1:
			case 3:
			case 6:
			case 7:
				AddValueToTile(mix[i], TerrainTile.Type.Stone);
				break;
			}
		}
	}

	private static void AddValueToTile(float val, TerrainTile.Type type){
		for(int i = 0;i < possibleTiles.Length;i++){
			if(possibleTiles[i].tileType == type){
				// Example: mix value 0.5 with priority 2 adds 1.0.
				possibleTiles[i].currentValue += val*possibleTiles[i].priorityVal;
				break;
			}
		}
	}

	public static TerrainTile.Type GetTileTypeAtPosition(Vector3 worldPos){
		ResetTerrainTiles();
		UpdateTerrainTileValues(worldPos);

		List<TerrainTile> tempTile = new List<TerrainTile> (possibleTiles);
		// Sorts a copy in descending order so index 0 holds the largest value; List.Sort is
		// unstable, so among equal values the winner is not fixed.
		tempTile.Sort (delegate(TerrainTile a, TerrainTile b) {
			return b.CompareTo(a);
		});

		return  tempTile[0].tileType;
	}

	private static void UpdateTerrainTileValues(Vector3 worldPos){
		 float[] terrainTextureMix = TerrainSurface.GetTextureMix(worldPos); 
		 InsertMixValuesIntoTiles(terrainTextureMix);
	}

	private static void ResetTerrainTiles(){
		for(int i = 0;i < possibleTiles.Length;i++){
			possibleTiles[i].currentValue = 0;
			possibleTiles[i].priorityVal = SOGameSettings.Instance.GetTerrainTilePriority(possibleTiles[i].tileType);
		}
	}

	private static List<float> GetAllCombinedValues(){
		List<float> result = new List<float>();
		foreach(TerrainTile.Type curTile in System.Enum.GetValues(typeof(TerrainTile.Type))){
			result.Add(GetCombinedValue(curTile));
		}
		return result;
	}
	
	/// <summary>
	/// None has no entry in the tile array, so its combined value is always 0.
	/// </summary>
	private static float GetCombinedValue(TerrainTile.Type tileType){
		float result = 0;
		foreach(TerrainTile tile in possibleTiles){
			if(tile.tileType == tileType){
				result += tile.currentValue;
			}
		}
		return result;
	}
}
