/*
 * Makes the same state changes as TSEnableSceneObjects, but only after delayTime seconds, then
 * continues the chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TSEnableSceneObjectsDelayed : TSBaseScript
{
    [HideInInspector]public string sceneName;
    public bool enableObject = false;
    public float delayTime;

    [HideInInspector]public List<string> notTurnedOffNames = new List<string>();
    public List<string> objectNames = new List<string>();

    public bool setStateInActiveScene = true;

    public override void FireAction()
    {
        // FireAction returns at once. If this GameObject is deactivated or destroyed before the
        // delay ends, the coroutine stops and FireNext never runs.
        StartCoroutine(DelayedFireAction());
    }

    IEnumerator DelayedFireAction()
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 holds the delay indefinitely.
        yield return new WaitForSeconds(delayTime);

        if ((objectNames != null) && (objectNames.Count > 0))
        {
            foreach (string objectName in objectNames)
            {
                if (string.IsNullOrEmpty(objectName))
                    continue;

                string objectIdentifier = string.Format("{0}_{1}", sceneName, objectName);
                if (enableObject == true)
                {
                    MissionObjectsManager.Instance.SetObjectState(objectIdentifier, true, setStateInActiveScene);
                }
                else
                {
                    MissionObjectsManager.Instance.SetObjectState(objectIdentifier, false, setStateInActiveScene);
                }
            }
        }

        FireNext();
    }
}
