/*
 * Tree node that listens for Enter and Exit notifications of several named triggers in one scene
 * and continues the chain when enough distinct colliders are inside. Entering colliders are
 * recorded by GameObject name; with allTriggerStay, an Exit removes that name again. The chain
 * continues when triggerAny is set, or when the number of recorded names reaches the number of
 * trigger names, and every observer is removed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TSContinueTriggers : TSBaseScript
{
    // Trigger inside one scene
    public string[] triggerNames;
    public bool useCurrentScene = false;
    public string sceneName;
    public bool triggerAny = false;
    public bool allTriggerStay = true;

    /// <summary>
    /// Holds the GameObject names of entered colliders, each name once; it counts colliders, not
    /// triggers.
    /// </summary>
    List<string> triggeredNames = new List<string>();

    string GetNotificationName(string triggerName, TSTriggerNotification.TriggerType triggerType)
    {
        if (useCurrentScene == true)
        {
            sceneName = LevelLoader.LoadedLevelName;
        }

        string notificationName = string.Format("TSTrigger_{0}_{1}_{2}", sceneName, triggerName, triggerType);

        return notificationName;
    }

    void OnDestroy()
    {
        foreach (string triggerName in triggerNames)
        {
            NotificationCenter.RemoveObserver(this, GetNotificationName(triggerName, TSTriggerNotification.TriggerType.Enter), Trigger);
            NotificationCenter.RemoveObserver(this, GetNotificationName(triggerName, TSTriggerNotification.TriggerType.Exit), Trigger);
        }
    }

    public override void FireAction()
    {
        foreach (string triggerName in triggerNames)
        {
            NotificationCenter.AddObserver(this, GetNotificationName(triggerName, TSTriggerNotification.TriggerType.Enter), Trigger);
            NotificationCenter.AddObserver(this, GetNotificationName(triggerName, TSTriggerNotification.TriggerType.Exit), Trigger);
        }
    }

    void Trigger(Notification notification)
    {
        // Data[0] and Data[1] are the collider and the trigger type that TSTriggerNotification
        // puts into its hashtable.
        Collider other = (Collider)notification.Data[0];
        TSTriggerNotification.TriggerType triggerType = (TSTriggerNotification.TriggerType)notification.Data[1];

        if (other != null)
        {
            // add trigger name
            if (triggerType == TSTriggerNotification.TriggerType.Enter)
            {
                if (!triggeredNames.Contains(other.gameObject.name))
                    triggeredNames.Add(other.gameObject.name);
            }
            else if (allTriggerStay == true && (triggerType == TSTriggerNotification.TriggerType.Exit))
            {
                triggeredNames.Remove(other.gameObject.name);
            }
        }
        
        // Example: three trigger names need three distinct entered collider names. With
        // triggerAny, any Enter or Exit notification is enough, including an Exit that just
        // removed a name.
        if ((triggerAny == true && triggerNames.Length > 0) || (triggeredNames.Count >= triggerNames.Length))
        {
            foreach (string triggerName in triggerNames)
            {
                NotificationCenter.RemoveObserver(this, GetNotificationName(triggerName, TSTriggerNotification.TriggerType.Enter), Trigger);
                NotificationCenter.RemoveObserver(this, GetNotificationName(triggerName, TSTriggerNotification.TriggerType.Exit), Trigger);
            }
            FireNext();
        }
    }
}
