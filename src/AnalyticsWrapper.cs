/*
 * Builds colon-separated design event names from game events and sends each through
 * GA.API.Design.NewEvent; every method is static, so callers need no instance.
 */
using UnityEngine;

public class AnalyticsWrapper : MonoBehaviour {
	
	public static void OnPlayerDeath(string missionText){
		GA.API.Design.NewEvent("Player:Death:" + missionText);
	}
	public static void OnUnlockAttack(string attackID){
		GA.API.Design.NewEvent("Player:UnlockAttack:" + attackID);
	}
	public static void OnUnlockUpgrade(string upgradeID){
		GA.API.Design.NewEvent("Player:UnlockUpgrade:" + upgradeID);
	}
	
	public static void OnMissionStart(string missionID){
		// Mission events put the ID between the category and the phase, e.g. ID 3 gives
		// Missions:3:Start.
		GA.API.Design.NewEvent("Missions:" + missionID + ":Start");
	}
	public static void OnMissionFailed(string missionID){
		GA.API.Design.NewEvent("Missions:" + missionID + ":Failed");
	}
	public static void OnMissionCompleted(string missionID){
		// Completion is reported under the End suffix, not Completed.
		GA.API.Design.NewEvent("Missions:" + missionID + ":End");
	}
	public static void OnMissionSaved(string missionID, string savepoint){
		GA.API.Design.NewEvent("Missions:" + missionID + ":Saved:" + savepoint);
	}
	
	public static void OnCutsceneStarted(string cutsceneID){
		GA.API.Design.NewEvent("Cutscenes:" + cutsceneID + ":Start");
	}
	public static void OnCutsceneCompleted(string cutsceneID){
		GA.API.Design.NewEvent("Cutscenes:" + cutsceneID + ":End");
	}
	public static void OnCutsceneSkipped(string cutsceneID){
		GA.API.Design.NewEvent("Cutscenes:" + cutsceneID + ":Skipped");
	}
	
	/// <summary>
	/// False gives Game:Start:New and true gives Game:Start:Restart.
	/// </summary>
	public static void OnGameStarted(bool deletedOldGame){
		if(!deletedOldGame)
			GA.API.Design.NewEvent("Game:Start:New");
		else
			GA.API.Design.NewEvent("Game:Start:Restart");
	}
	public static void OnGameContinued(){
		GA.API.Design.NewEvent("Game:Start:Continue");
	}
	public static void OnGameQuit(){
		GA.API.Design.NewEvent("Game:End");
	}
	/// <summary>
	/// ApplicationQuitTracker calls this on quit, passing true when the exit button was used
	/// (Game:Exit:Menu); anything else counts as Game:Exit:Abort.
	/// </summary>
	public static void OnGameExited(bool exitedFromMenu){
		if(exitedFromMenu)
			GA.API.Design.NewEvent("Game:Exit:Menu");
		else
			GA.API.Design.NewEvent("Game:Exit:Abort");
	}
	public static void OnDemoFinishReturnToMenu(){
		GA.API.Design.NewEvent("Game:DemoEnd:Menu");
	}
	public static void OnDemoFinished(){
		GA.API.Design.NewEvent("Game:DemoEnd:Mission");
	}
	
	public static void OnLoadSavepointError(string missionID, string subMissionName){
		// Both IDs go into the name, e.g. mission 2 and sub-mission Intro give
		// Game:Error:Mission:2:SubMission:Intro.
		GA.API.Design.NewEvent("Game:Error:Mission:" + missionID + ":SubMission:" + subMissionName);
	}
	
}
