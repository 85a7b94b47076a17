/*
 * Runs mission countdowns keyed by timer id and mirrors each one into an objective line.
 * Registering starts a timer at the current game time and shows its limit. Update recomputes the
 * time left each frame and plays the TimeRunningOut sound below 30 seconds. At zero it posts the
 * game-over text and end-game notifications, disables controls and can kill the player.
 * Unregistering reports the linked objective through RegisterCompletedObjective with false, then
 * drops the timer. The static methods do nothing when no instance exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class MissionTimerController : Singleton<MissionTimerController> 
{
	private const int redTimerOnSecondsLeft = 30;
	
	private List<Timer> activeTimers = new List<Timer> ();
	
	public string onKillText="YOU DIED";

	public static void Clear()
	{
		if(Singleton<MissionTimerController>.Instance != null)
		{
			Singleton<MissionTimerController>.Instance.ClearInController();
		}
	}
	
	public static void RegisterTimer(string timerId, string missionName, string objectiveName, float timeLimit, bool killOnFail)
	{
		if(Singleton<MissionTimerController>.Instance != null)
		{
			Singleton<MissionTimerController>.Instance.RegisterTimerToController(timerId, missionName, objectiveName, timeLimit, killOnFail);
		}	
	}
	
	public static void UnRegisterTimer(string timerId)
	{
		if(Singleton<MissionTimerController>.Instance != null)
		{
			Singleton<MissionTimerController>.Instance.UnRegisterTimerFromController(timerId);
		}
	}

	public void ClearInController()
	{
		activeTimers.Clear ();	
	}
	
	public void RegisterTimerToController (string timerId, string missionName, string objectiveName, float timeLimit, bool killOnFail)
	{
		//Check if this timer is already registered
		if(ContainsTimer(timerId))
			return;
		
		Timer newTimer = new Timer ();
		newTimer.timerId = timerId;
		newTimer.objectiveName = objectiveName;
		newTimer.missionName = missionName;
		newTimer.timeLimit = timeLimit;
		// Time.time is scaled game time, so a lowered time scale slows the countdown too.
		newTimer.startTime = Time.time;
		newTimer.active = true;
		newTimer.killOnFail = killOnFail;
		activeTimers.Add(newTimer);
		
		if(!string.IsNullOrEmpty(objectiveName))
		{
			MissionObjectivesController.RegisterObjective(missionName, objectiveName, timeLimit);
		}
		
		if(!string.IsNullOrEmpty(newTimer.objectiveName))
		{
			MissionObjectivesController.UpdateObjective(newTimer.objectiveName, FormatTime(timeLimit), true);
		}
	}
	
	public void UnRegisterTimerFromController (string timerId)
	{
		Timer timerToRemove = GetTimer(timerId);
		if(timerToRemove != null && !string.IsNullOrEmpty(timerToRemove.objectiveName))
		{
			MissionObjectivesController.RegisterCompletedObjective(timerToRemove.missionName,  timerToRemove.objectiveName, false);
		}
		
		// For an unknown id timerToRemove is null, and List.Remove then just returns false.
		activeTimers.Remove(timerToRemove);
	}

	void Update () 
	{
		foreach(Timer timer in activeTimers)
		{
			// Check if this timer is active
			if(!timer.active)
				continue;
				
			// Example: startTime 100, timeLimit 90 and Time.time 165 give 25 seconds left; the
			// value is clamped at 0 once the limit has passed.
			float timeLeft = Mathf.Max(0.0f, (timer.startTime + timer.timeLimit) - Time.time);
			
			// Update ui countdown
			if(!string.IsNullOrEmpty(timer.objectiveName))
			{
				MissionObjectivesController.UpdateObjective(timer.objectiveName, FormatTime (timeLeft) , false);
			}
			
			if(timeLeft < redTimerOnSecondsLeft)
			{
				// Called every frame from the moment fewer than 30 seconds remain until the timer
				// stops.
				AudioController.Play("TimeRunningOut");
			}
			
			// End game at 0.0
			if(timeLeft <= 0)
			{
				Hashtable notificationTable = new Hashtable();
				notificationTable["gameOverText"] = Singleton<TSLocalization>.Instance.GetTranslation(onKillText);
				NotificationCenter.PostNotification("NotificationSetGameOverText", this, notificationTable);
				
				notificationTable["gameEndType"] = "PlayerLost";
				NotificationCenter.PostNotification("NotificationEndGame", this, notificationTable);
				
				Singleton<GameState>.Instance.EnableControls = false;
				// Deactivating keeps this timer from ending the game again next frame; it stays in
				// the list until it is unregistered or cleared.
				timer.active = false;
				if(timer.killOnFail)
				{
					Player player = Singleton<CharactersController>.Instance.player;
					if(player != null)
					{						
						player.Kill();						
					}
				}
			}
		}
	}
	
	Timer GetTimer(string timerId)
	{
		foreach(Timer timer in activeTimers)
		{
			if(timer.timerId == timerId)
				return timer;
		}
		
		return null;
	}
	
	bool ContainsTimer(string timerId)
	{
		foreach(Timer timer in activeTimers)
		{
			if(timer.timerId == timerId)
				return true;
		}
		
		return false;
	}
	
	string FormatTime (float time)
	{
		// Example: 95.7 truncates to 95, giving 01:35; 25 gives 00:25, wrapped in [FF0000] and [-]
		// tags to show it red.
		int remSec = (int)time % 60;
		int remMin = (int)time / 60;
		
		bool redText = remMin <= 0 && remSec < redTimerOnSecondsLeft;
		
		string formatedTime = string.Empty;
		if(redText)
		{
			formatedTime += "[FF0000]";
		}
		formatedTime += remMin.ToString("00") + ":" + remSec.ToString("00");
		if(redText)
		{
			formatedTime += "[-]";
		}	
		
		return formatedTime;
	}
}

public class Timer 
{
	public string timerId;
	public string objectiveName;
	public string missionName;
	public float timeLimit;
	public float startTime;
	public bool active;
	public bool killOnFail;
}
