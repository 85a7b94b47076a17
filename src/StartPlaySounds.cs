using UnityEngine;

/// <summary>
/// Place in a level to signal that sound and music may start once the scene is running.
/// </summary>
public class StartPlaySounds : MonoBehaviour 
{
	private void Start () 
	{
        // Notify that we can play sounds, including music
        NotificationCenter.PostNotification("NotificationOnStartPlayingSounds", this);
	}
}
