/*
 * Scene entry points that begin a mission, or resume a saved one, through MissionManager.
 */
using UnityEngine;

public class StartMissionInScene : MonoBehaviour {
    [HideInInspector]
	public string missionName;
	
	public void StartMission () {
        // If the mission is already completed, or any mission is already current, this call does
        // nothing.
        if (MissionManager.Instance.IsMissionCompleted(missionName) ||
            MissionManager.Instance.IsCurrentMissionInProgress)
            return;

        MissionManager.Instance.StartMission (missionName);
	}

    public void LoadMission()
    {
        string missionName = string.Empty;
        string submissionName = string.Empty;
        string savedLevelName = string.Empty;

        bool loadData = Singleton<GameState>.Instance.LoadGameData(ref missionName, ref submissionName, ref savedLevelName);
        // Resumes only when save data was loaded and was saved in the level that is loaded now.
        // The local missionName hides the field.
        if (loadData && !string.IsNullOrEmpty(savedLevelName) && LevelLoader.LoadedLevelName == savedLevelName)
        {
            MissionManager.Instance.StartSavedMission(missionName, submissionName);
        }
        else
        {
            Debug.LogWarning("Can not load mission");
        }
    }
}
