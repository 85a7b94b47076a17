using System.Collections;
using UnityEngine;


public class CDStartMusic : TSBaseScript
{
	public enum PlayeTypes
	{
		Start,
		Stop
	}


	public PlayeTypes action;
	public string musicTrack;
	public bool playOnlyOnce;

	/// <summary>
	/// the music track that should keep playing, restored after a play-once track ends
	/// </summary>
	public static string CurrentMusicTrack = null;


	/// <summary>
	/// Start plays musicTrack. Any other action switches to the level's own music, or stops music
	/// when the level has none.
	/// </summary>
	public override void FireAction()
	{
		if( action == PlayeTypes.Start )
		{
			PlayerValues.MusicTrackName = musicTrack;
			var musicObject = AudioController.PlayMusic( musicTrack );
			// A play-once track is not stored in CurrentMusicTrack, so the previous track is still
			// there for the coroutine to resume.
			if( playOnlyOnce )
				StartCoroutine( ContinuePreviousMusicOnEndroutine( musicObject ) );
			else
				CurrentMusicTrack = musicTrack;
		}
		else
		{
			PlayerValues.MusicTrackName = string.Empty;
			var levelMusic = FindObjectOfType< LevelMusic >();
			if( levelMusic != null )
			{
				var levelTrack = levelMusic.levelMusicSettings.GetMusicName( LevelLoader.LoadedLevelName );
				if( !string.IsNullOrEmpty( levelTrack ) )
				{
					CurrentMusicTrack = levelTrack;
					AudioController.PlayMusic( levelTrack );
				}
				else
				{
					CurrentMusicTrack = string.Empty;
					AudioController.StopMusic();
				}
			}
			else
			{
				AudioController.StopMusic();
			}
		}

		FireNext();
	}


	/// <summary>
	/// Resumes CurrentMusicTrack when the play-once object is within 0.1 seconds of its end, unless
	/// the object's name has changed in the meantime.
	/// </summary>
	private IEnumerator ContinuePreviousMusicOnEndroutine( AudioObject curMusicObject )
	{
		var audioName = curMusicObject.name;

		// wait until the play-once track is about to end
		while( curMusicObject.timeUntilEnd > 0.1f )
			yield return 0;

		// another track took over in the meantime
		if( audioName != curMusicObject.name )
			yield break;

		AudioController.PlayMusic( CurrentMusicTrack );
	}
}
