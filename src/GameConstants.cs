/*
 * Supplies a constant game version string through a static property.
 */
using UnityEngine;

public class GameConstants : MonoBehaviour {
	
	public static string GameVersion{
		get{
			return "1.0.0";
		}
	}
}
