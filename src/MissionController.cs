/*
 * Holds one mission's state: starting fires startScript and sets InProgress, and ending sets
 * Completed. Messages sent upwards reach MissionManager, which parents each mission under itself.
 */
using UnityEngine;

public class MissionController : MonoBehaviour {
	public string missionName;
	
	public TSBaseScript startScript;

	public bool InProgress { get; private set; }
    public bool Completed { get; private set; }
	
	public void StartMission()
	{
		startScript.FireAction();
        InProgress = true;
	}

    public void StartMissionScriptCalled(string missionName)
    {
        gameObject.SendMessageUpwards("StartOtherMission", missionName);
    }
	
	public void EndMission()
	{
	    SetEndMission();
		
		// SendMessageUpwards runs MissionEnded on this object and on each parent, MissionManager
		// included.
		gameObject.SendMessageUpwards("MissionEnded", this);
	}
	
	public void SetEndMission()
	{
        InProgress = false;
	    Completed = true;
	}
   
}
