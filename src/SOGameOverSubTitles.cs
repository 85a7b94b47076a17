using UnityEngine;

/// <summary>
/// The subtitles of the game over screen, loaded from Resources as HUDGameOverSubTitles.
/// </summary>
public class SOGameOverSubTitles : ScriptableObject
{
}
