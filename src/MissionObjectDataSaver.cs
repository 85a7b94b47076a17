using UnityEngine;
using System.Collections;

/// <summary>
/// Placed on scene objects so their transform can be recorded in the MissionObjectsData asset by
/// name, and so their objective can be reported complete.
/// </summary>
public class MissionObjectDataSaver : MonoBehaviour 
{
    // Attach new notifications to this const string.
    public const string NotificationObjectiveComplete = "NotificationObjectiveComplete";

    /// <summary>
    /// Gets a value indicating whether this is changed or not.
    /// </summary>
    /// <value><c>true</c> if is changed; otherwise, <c>false</c>.</value>
    public bool IsChanged
    {
        get
        { 
            if (myTrans == null)
            {
                myTrans = transform;
            }
            // Compares against the transform values captured by the last Save; Remove does not
            // update them.
            return curPos != myTrans.position || curRot != myTrans.rotation; 
        }
    }

    /// <summary>
    /// Gets the realtime position.
    /// </summary>
    /// <value>The realtime position.</value>
    public Vector3 RealtimePosition
    {
        get
        {
            if (myTrans == null)
            {
                myTrans = transform;
            }
            return myTrans.position;
        }
    }

    /// <summary>
    /// Left at their defaults until Save runs, so before that IsChanged is true unless the object
    /// sits at the origin with the default rotation.
    /// </summary>
    private Vector3 curPos;
    private Quaternion curRot;
    private Transform myTrans;

    [HideInInspector]
    public bool keepTracking = false;

    [HideInInspector]
    public bool saveAutomatically = false;

    [HideInInspector]
    public bool useCustomName = false;

    [HideInInspector]
    public string customName = string.Empty;

    private void Awake()
    {
        myTrans = transform;
    }

	/// <summary>
	/// Saves the transform of the gameobject that the script is attached to inside the scriptable object.
	/// </summary>
	public SOMissionObjectsData Save()
	{
        if (myTrans == null)
        {
            myTrans = transform;
        }
		curPos = myTrans.position;
		curRot = myTrans.rotation;

        // The saved key is the object name, or customName when useCustomName is set;
        // MissionObjectsDataContainer matches targets by that same key.
        string name = myTrans.name;

        if (useCustomName)
        {
            name = customName;
        }

		SOMissionObjectsData missionData = Resources.Load("MissionObjectsData") as SOMissionObjectsData;
		if (missionData != null)
		{
            missionData.InsertMissionObject(myTrans, name, keepTracking);
		}
        else
        {
            Debug.LogError("Unable to get Scriptable object: MissionObjectsData!");
        }
		// Returns null when the asset cannot be loaded.
		return missionData;
	}

    /// <summary>
    /// Removes the mission object data stored under this name from the scriptable object.
    /// </summary>
	public SOMissionObjectsData Remove()
	{
        if (myTrans == null)
        {
            myTrans = transform;
        }
		
        string name = myTrans.name;

        if (useCustomName)
        {
            name = customName;
        }
        
		SOMissionObjectsData missionData = Resources.Load("MissionObjectsData") as SOMissionObjectsData;
		if (missionData != null)
		{
			// Only the loaded level's entry is removed; curPos and curRot are left untouched.
			missionData.RemoveMissionObject(name);
        }
        else
        {
            Debug.LogError("Unable to get Scriptable object: MissionObjectsData!");
        }
        return missionData;
    }

    /// <summary>
    /// Completes the objective by name.
    /// </summary>
    public void CompleteObjective()
    {
        // myTrans is read without a null check; it relies on Awake having already run.
        string name = myTrans.name;

        if (useCustomName)
        {
            name = customName;
        }

        Hashtable notificationData = new Hashtable();
        notificationData["objectName"] = name;

        // Handled by MissionObjectsDataContainer.OnCompleteObjective, which reads the "objectName"
        // key.
        NotificationCenter.PostNotification(NotificationObjectiveComplete, this, notificationData);
    }
}
