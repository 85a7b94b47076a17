/*
 * Sets the stored mission-object state of each listed name in the given scene to enableObject
 * through MissionObjectsManager, then continues the chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class TSEnableSceneObjects : TSBaseScript
{    
    [HideInInspector]public string sceneName;
    public bool enableObject = false;
    [HideInInspector]public List<string> notTurnedOffNames = new List<string>();
    public List<string> objectNames = new List<string>();

    /// <summary>
    /// When true, a matching object registered in the active scene also has SetState called;
    /// otherwise only the stored state changes.
    /// </summary>
    public bool setStateInActiveScene = true;

    public override void FireAction()
    {
        if ((objectNames != null) && (objectNames.Count > 0))
        {
            foreach (string objectName in objectNames)
            {
                if (string.IsNullOrEmpty(objectName))
                    continue;

                // Builds the manager key as scene_name, e.g. "Town" and "Gate" give "Town_Gate";
                // empty names are skipped above.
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
