/*
 * Tree node that waits until every named counter has finished before it continues the chain. On
 * FireAction it first records counters whose active KillableMissionObjectsController already
 * reports triggered, then listens for ObjectsCounter notifications that carry a counter name in
 * Data[0]. Each counter is counted once in finishedCounters. When that list reaches the number of
 * configured names (additional names, plus counterName when it is non-empty), the observer is
 * removed and FireNext runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TSContinueCounter : TSBaseScript
{
    public string counterName;
    public List<string> additionalCounterNames = new List<string>();

    /// <summary>
    /// Holds each counter name at most once, so repeated notifications for the same counter do not
    /// raise the count.
    /// </summary>
    private List<string> finishedCounters = new List<string>();

    public override void FireAction()
    {
        CheckForCompletedCounters();
        NotificationCenter.AddObserver(this, "ObjectsCounter", Continue);
        // When those were all of them, no more notifications come, so the chain goes on now.
        if (finishedCounters.Count >= additionalCounterNames.Count + (string.IsNullOrEmpty(counterName) ? 0 : 1))
        {
            NotificationCenter.RemoveObserver(this, "ObjectsCounter", Continue);
            FireNext();
        }
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "ObjectsCounter", Continue);
    }

    void CheckForCompletedCounters()
    {
        // Check is killable mission objects has reached its limit
        List<KillableMissionObjectsController> activeControllers = KillableMissionObjectsController.GetActivatedControllers();
        if ((activeControllers == null) || (activeControllers.Count == 0))
            return;

        // counterName is appended to a copy, so additionalCounterNames itself is left unchanged.
        List<string> names = new List<string>(additionalCounterNames);
        names.Add(counterName);
        for (int i = 0; i < names.Count; i++)
        {
            string currentCounterName = names[i];
            // Several controllers may share one counter name; any triggered one marks that name
            // finished.
            IEnumerable<KillableMissionObjectsController> currentControllers = activeControllers.Where((k) => { return ((k != null) && (k.counterName == currentCounterName)); });
            if ((currentControllers == null) || (currentControllers.Count() == 0))
                continue;

            List<KillableMissionObjectsController> controllerList = currentControllers.ToList();
            if ((activeControllers != null) && (controllerList.Count > 0))
            {
                foreach (KillableMissionObjectsController controller in controllerList)
                {
                    if ((controller.IsTriggered()) && (!finishedCounters.Contains(controller.counterName)))
                    {
                        finishedCounters.Add(controller.counterName);
                    }
                }
            }
        }

    }

    void Continue(Notification notification)
    {
        // Notifications that carry no counter name in Data[0] are ignored.
        if ((notification.Data == null) || (notification.Data.Count < 1))
            return;

        if (notification.Data[0] == null)
            return;

        // A name that matches neither counterName nor additionalCounterNames is not recorded, but
        // the completion check below still runs.
        string counterName = notification.Data[0] as string;
        if ((counterName == this.counterName) && (!finishedCounters.Contains(counterName)))
        {
            finishedCounters.Add(counterName);
        }
        else if ((additionalCounterNames.Contains(counterName)) && (!finishedCounters.Contains(counterName)))
        {
            finishedCounters.Add(counterName);
        }


        int counterSize = additionalCounterNames.Count;
        if (!string.IsNullOrEmpty(this.counterName))
            counterSize++;

        // Example: counterName "A" with additional ["B","C"] gives a size of 3, so the chain
        // continues once A, B and C have each been reported.
        if (finishedCounters.Count >= (counterSize))
        {
            NotificationCenter.RemoveObserver(this, "ObjectsCounter", Continue);
            FireNext();
        }
    }
}
