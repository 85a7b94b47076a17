/*
 * Waits for the trigger notification named by scene, trigger name and trigger type, then continues
 * the chain once.
 */
using UnityEngine;

public class TSContinueTrigger : TSBaseScript
{

    public string triggerName;
    public bool useCurrentScene = false;
    public string sceneName;
    public TSTriggerNotification.TriggerType triggerType;

    /// <summary>
    /// With useCurrentScene, each read stores the loaded level name into sceneName before
    /// formatting. The format matches the name TSTriggerNotification posts under.
    /// </summary>
    string NotificationName
    {
        get
        {

            if (useCurrentScene == true)
            {
                sceneName = LevelLoader.LoadedLevelName;
            }

            string notificationName = string.Format("TSTrigger_{0}_{1}_{2}", sceneName, triggerName, triggerType.ToString());

            return notificationName;
        }
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, NotificationName, Trigger);
    }

    public override void FireAction()
    {
        NotificationCenter.AddObserver(this, NotificationName, Trigger);
    }

    void Trigger(Notification notification)
    {
        // Removing the observer first keeps later trigger notifications from firing the next node
        // again.
        NotificationCenter.RemoveObserver(this, NotificationName, Trigger);
        FireNext();
    }
}
