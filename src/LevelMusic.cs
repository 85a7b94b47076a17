/*
 * Plays the scene's music from levelMusicSettings, or a saved track when one is set and its name
 * does not start with MissionCompletedBattle; a track that is already playing is left running.
 */
using UnityEngine;

public class LevelMusic : MonoBehaviour
{
    public SOLevelMusicSettings levelMusicSettings;
	
    private void Start()
    {
        string scene = LevelLoader.LoadedLevelName;
        string musicName = levelMusicSettings.GetMusicName(scene);
		if (!string.IsNullOrEmpty(PlayerValues.MusicTrackName) && !PlayerValues.MusicTrackName.StartsWith ("MissionCompletedBattle"))
		{
			musicName = PlayerValues.MusicTrackName;
		}
		
        if (!AudioController.IsPlaying(musicName))
        {
			CDStartMusic.CurrentMusicTrack = musicName;
			
			AudioController.PlayMusic(musicName);
        }
    }
}
