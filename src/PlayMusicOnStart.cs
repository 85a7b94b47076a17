/*
 * Starts the music entry audioID once in Start; a null or empty audioID plays nothing.
 */
using UnityEngine;


[AddComponentMenu( "Scripts/Audio/Play Music" )]
public class PlayMusicOnStart : MonoBehaviour
{
	public string audioID;


	private void Start()
	{
		if( !string.IsNullOrEmpty( audioID ) )
			AudioController.PlayMusic( audioID );
	}
}
