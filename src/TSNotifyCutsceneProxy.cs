/*
 * Posts the end-of-cutscene notification marked as not skipped, which a waiting TSCutsceneProxy
 * counts as completed, then continues with FireNext.
 */
using System.Collections;
using UnityEngine;

public class TSNotifyCutsceneProxy : TSBaseScript
{
    public override void FireAction()
    {
        var data = new Hashtable();
        data["skipped"] = false;

        NotificationCenter.PostNotification(CutsceneProcessor.EndCutsceneNotification, this, data);
        FireNext();
    }
}
