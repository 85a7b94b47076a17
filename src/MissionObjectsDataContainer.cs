using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the current objective targets for the mission markers, linking saved map objects to their
/// live scene instances.
/// </summary>
public class MissionObjectsDataContainer : Singleton<MissionObjectsDataContainer> 
{
    /// Contains the list of targets of the current sub-mission/mission
    [Serializable]
    public class MissionTarget
    {
        public MissionObjectDataSaver realtimeObject;
		public SOMissionObjectsData.MapObject mapObject;
		public string imageName;
		
		public MissionTarget(SOMissionObjectsData.MapObject obj, string img)
		{
			mapObject = obj;
			imageName = img;
			// FindRealtimeTarget returns null until a target with this name is already in
			// missionTargets, so a newly built target normally starts without a live object.
			realtimeObject = Singleton<MissionObjectsDataContainer>.Instance.FindRealtimeTarget(mapObject);
		}
	    /// <summary>
	    /// Checks the realtime object and try to retrieve a reference to it.
	    /// </summary>
	    /// <returns></returns>
	    public MissionObjectDataSaver CheckRealtimeObject()
	    {
	        realtimeObject = Singleton<MissionObjectsDataContainer>.Instance.FindRealtimeTarget(mapObject);
	        return realtimeObject;
	    }
		public string TargetName
		{
			get
			{
				if (realtimeObject == null)
				{
					if (mapObject != null)
					{
						return mapObject.objectName;
					}
					return String.Empty;
				}
				// The name must match the key used when saving, so it follows the same customName
				// rule.
				if (realtimeObject.useCustomName)
				{
					return realtimeObject.customName;
				}
				return realtimeObject.name;
			}
		}
    }

    public SOMissionObjectsData data;

	// This fallback will be used when the target doesn't have an icon assigned
    public string defaultTargetIcon = "img_objective_icon";
    
	// Two rows of mission markers available to display at a time, AKA: MissionTarget
	public List<MissionTarget> missionTargets = new List<MissionTarget>();
	
    #region MonoBehaviour methods

    void Awake()
    {
        data = Resources.Load<SOMissionObjectsData>("MissionObjectsData");
    }

    void Start()
    {
        NotificationCenter.AddObserver(this, MissionObjectDataSaver.NotificationObjectiveComplete, OnCompleteObjective);
    }

    void OnLevelWasLoaded()
    {
        // After a scene load the old object references are stale, so each target searches the new
        // scene again.
        missionTargets.ForEach(m => m.CheckRealtimeObject());
    }

    #endregion MonoBehaviour methods

    /// <summary>
    /// Determines whether this instance is current target the specified name.
    /// </summary>
    /// <param name="name">Name.</param>
    public bool IsTargetAvailable(string name)
    {
        foreach (MissionTarget target in missionTargets)
        {
            if (target.TargetName == name)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the current targets.
    /// </summary>
    /// <param name="targets">Targets.</param>
    public void SetCurrentTargets(List<CDSetMissionTarget.SetTargetData> targets)
    {
        // Clear the current targets if the input array is null
        if (targets == null)
        {
			// Both null and empty input clear every target.
			missionTargets.Clear();
			return;
		}
        // Or if count is 0
        if (targets.Count == 0)
        {
			missionTargets.Clear();
			return;
		}

        // Find all targets that needs to be added or removed and add or remove them.
        for (int i = 0; i < targets.Count; i++)
        {

			CDSetMissionTarget.SetTargetData targetdata = targets[i];

			string itemName = targetdata.targetName; 
			bool toRemove = targetdata.toRemove;


            // Use a default icon is none were assigned
            if (String.IsNullOrEmpty(targetdata.imageName))
            {
				// This changes the caller's entry, so the default icon stays on it.
				targetdata.imageName = defaultTargetIcon;
			}

            // Look if the target currently exists in our mission list
			MissionTarget found = missionTargets.Find(t => t.TargetName == itemName);
			if (found != null)
			{
                // Remove this target
                if (toRemove)
                {
					// Only the first target with this name is removed.
					missionTargets.Remove(found);
				}
				else
				{
                    // else find its mapObject
					SOMissionObjectsData.MapObject mapObject = data.FindMapObject(itemName);
					if (mapObject != null)
					{
						// A name that is found and not marked for removal has its entry replaced,
						// so the list holds no duplicates.
						MissionTarget target = new MissionTarget(mapObject, targetdata.imageName);
						missionTargets[missionTargets.IndexOf(found)] = target;
					}
				}
			}
            // or simply add
			else if (toRemove == false)
			{
				SOMissionObjectsData.MapObject mapObject = data.FindMapObject(itemName);
				if (mapObject != null)
				{
					MissionTarget missionTarget = new MissionTarget(mapObject, targetdata.imageName);
					missionTargets.Add(missionTarget);
				}
			}


		}

    }

    /// <summary>
    /// Callback for when an objective has been completed.
    /// </summary>
    /// <param name="notification">Notification.</param>
    public void OnCompleteObjective(Notification notification)
    {
        // Check for no data
        if (notification.Data == null || notification.Data.Count == 0)
        {
            // A missing or empty payload is ignored.
            return;
        }

        // Get the object name
        string notificationObjectName = notification.Data["objectName"].ToString();

        // Find the object in our mission targets
        MissionTarget foundMissionTarget = null;
        for (int i = 0; i < missionTargets.Count; i++)
        {
            if (missionTargets[i].TargetName == notificationObjectName)
            {
                foundMissionTarget = missionTargets[i];
                break;
            }
        }

        // if we found one, remove it from our mission targets
        if (foundMissionTarget != null)
        {
            // Only the first match is removed; any duplicates stay in the list.
            missionTargets.Remove(foundMissionTarget);
        }
    }

    /// <summary>
    /// Finds the realtime target inside the current scene.
    /// </summary>
    /// <returns>The realtime target.</returns>
    /// <param name="target">Target.</param>
    private MissionObjectDataSaver FindRealtimeTarget(SOMissionObjectsData.MapObject target)
    {
        // Return null if this is not a current target
        if (!IsTargetAvailable(target.objectName))
        {
            // Only names already in missionTargets are searched for.
            return null;
        }

        // Find the object inside the mission objects
        MissionObjectDataSaver[] objs = FindObjectsOfType<MissionObjectDataSaver>();
        // An object with exactly the target's name wins over one whose name only begins with it.
        MissionObjectDataSaver exact = Array.Find(objs, o => o.name == target.objectName);
        if (exact != null)
        {
            return exact;
        }
        for (int i = 0; i < objs.Length; i++)
        {
            // If we have a match: return it
            if (target.objectName == objs[i].name || objs[i].name.StartsWith(target.objectName))
            {
                // A prefix match accepts names like "Target (1)" for "Target"; the first hit in
                // FindObjectsOfType order wins, so the result is not fixed when several objects
                // match.
                return objs[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the realtime position of the target.
    /// </summary>
    /// <returns>The realtime position.</returns>
    /// <param name="name">Name.</param>
    public Vector3 GetRealtimePosition(string name)
    {
        // Try to find the mission target
        MissionTarget target = missionTargets.Find(t => t.TargetName == name);

        // Return nothing and log a warning message if none were found
        if (target == null)
        {
            Debug.LogWarning(string.Format("{0}::{1} No object called {2} has been found inside the missionTargets list",
                                            this.GetType().Name,
                                            "GetRealtimePosition",
                                            name));
            // A missing target gives Vector3.zero and logs a warning, so callers cannot tell it
            // apart from the origin.
            return Vector3.zero;
        }

        Vector3 realtimePosition = Vector3.zero;

        // If we didn't already reference its realtimeObject -> find it and assign it
        if (target.realtimeObject == null)
        {
            // The lookup result is cached on the target for later calls.
            MissionObjectDataSaver msd = target.CheckRealtimeObject();
            if (msd != null)
            {
                // Get its realtime position
                realtimePosition = msd.RealtimePosition;
            }
        }
        else
        {
            realtimePosition = target.realtimeObject.RealtimePosition;
        }
      
        return realtimePosition;
    }
}
