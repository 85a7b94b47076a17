/*
 * Starts a cutscene by notification and waits for the end notification, then records whether the
 * cutscene was skipped and continues with FireNext. The end listener exists only from FireAction
 * until the cutscene ends or the object is destroyed.
 */
using UnityEngine;

public class TSCutsceneProxy : TSBaseScript
{
    /// <summary>
    /// Set once the end listener has been removed, so OnDestroy doesn't remove it a second time.
    /// </summary>
    private bool listenerRemoved;

    void OnDestroy()
    {
        if (!listenerRemoved)
        {
            NotificationCenter.RemoveObserver(this, CutsceneProcessor.EndCutsceneNotification, OnEndCutscene);
        }
    }

    void Unregister()
    {
        listenerRemoved = true;
        NotificationCenter.RemoveObserver(this, CutsceneProcessor.EndCutsceneNotification, OnEndCutscene);
    }

    public override void FireAction()
    {
        NotificationCenter.AddObserver(this, CutsceneProcessor.EndCutsceneNotification, OnEndCutscene);
        NotificationCenter.PostNotification(CutsceneProcessor.StartCutsceneNotification, this);

        AnalyticsWrapper.OnCutsceneStarted(LevelLoader.LoadedLevelName);
    }

    private void OnEndCutscene(Notification notification)
    {
        // The end notification's data must carry a bool under "skipped", which
        // TSNotifyCutsceneProxy supplies.
        var skipped = (bool)notification.Data["skipped"];
        if (!skipped)
        {
            AnalyticsWrapper.OnCutsceneCompleted(LevelLoader.LoadedLevelName);
        }
        else
        {
            AnalyticsWrapper.OnCutsceneSkipped(LevelLoader.LoadedLevelName);
        }

        Unregister();
        FireNext();
    }
}
