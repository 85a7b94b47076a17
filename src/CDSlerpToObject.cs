/*
 * Starts the SlerpToObject behaviour on a mission object of the loaded level. It continues the
 * chain either at once or when a finished-slerp notification arrives.
 */
using UnityEngine;

public class CDSlerpToObject : TSBaseScript
{
    public string missionObjectName;
    public bool waitForEnd;

    public override void FireAction()
    {
        // The manager key is the loaded level name and the object name joined by an underscore;
        // for example, level "Town" and name "Boat" give "Town_Boat".
        string missionObjectIdentifier = string.Format("{0}_{1}", LevelLoader.LoadedLevelName, missionObjectName);
        MissionObject slerpObject = MissionObjectsManager.GetObject(missionObjectIdentifier);
        if(slerpObject != null)
        {
            SlerpToObject slerpBehaviour = slerpObject.GetComponent<SlerpToObject>();
            if (slerpBehaviour != null)
            {
                // The observer is registered before StartSlerp runs. If the object or its
                // SlerpToObject is not found, FireNext is never called and the chain stops here.
                if(!waitForEnd)
                    FireNext();
                else
                    NotificationCenter.AddObserver(this, "NotificationSlerpObjectFinished", OnLerpFinished);
                slerpBehaviour.StartSlerp();
            }
        }
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationSlerpObjectFinished", OnLerpFinished);
    }

    void OnLerpFinished(Notification notification)
    {
        // Removing the observer first keeps later finish notifications from firing the next node
        // again.
        NotificationCenter.RemoveObserver(this, "NotificationSlerpObjectFinished", OnLerpFinished);
        FireNext();
    }
}
