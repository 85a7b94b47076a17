/*
 * Maps level names to music track names in an editable list and looks a track up by exact level
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

public class SOLevelMusicSettings : ScriptableObject
{
    [System.Serializable]
    public class LevelMusicData
    {
        public string levelName;
        public string musicName;
    }
    
    public List<LevelMusicData> LevelMusicList = new List<LevelMusicData>();
    
    public string GetMusicName(string levelName)
    {
        // Duplicate level names resolve to the earliest entry in the list.
        LevelMusicData data = LevelMusicList.Find(d => d.levelName == levelName);
        if (data != null)
        {
            return data.musicName;
        }
        else
        {
            // An unknown level logs a warning and falls through to return an empty string.
            Debug.LogWarning("Can not find level name is the music settings.");
        }
        return string.Empty;
    }
}
