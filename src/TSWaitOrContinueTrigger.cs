/*
 * Continues the chain when the named trigger notification arrives or when waitTime seconds have
 * passed, whichever comes first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TSWaitOrContinueTrigger : TSBaseScript
{

    public string triggerName;
    public bool useCurrentScene = false;
    public string sceneName;
    public TSTriggerNotification.TriggerType triggerType;
    public float waitTime;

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
        StartCoroutine(DelayedAutomaticTriggerRoutine());
        // Both paths end in Trigger, which stops the timer coroutine and removes the observer, so
        // FireNext runs only once.
        NotificationCenter.AddObserver(this, NotificationName, Trigger);
    }

    IEnumerator DelayedAutomaticTriggerRoutine()
    {
        float startTime = Time.time;
        // Time.time is scaled, so the wait stretches or halts with the time scale.
        while (Time.time < startTime + waitTime)
        {
            yield return 0;
        }
        Trigger(null);
    }

    void Trigger(Notification notification)
    {
        StopAllCoroutines();
        NotificationCenter.RemoveObserver(this, NotificationName, Trigger);
        FireNext();
    }
}
