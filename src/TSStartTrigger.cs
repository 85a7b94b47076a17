using UnityEngine;
/**
 * This script is used to start a tree script from another event,
 * It is usually attached to a gameobject with a trigger on it
 * like a collectable or the player
 * */
public class TSStartTrigger : MonoBehaviour
{
    public TSBaseScript StartTreeScript;
    public string triggerName;
    public bool useCurrentScene = false;
    public string sceneName;
    public TSTriggerNotification.TriggerType triggerType;

    string notificationName;

    void Start()
    {
        if (useCurrentScene == true)
        {
            // Resolves the scene at Start so the name matches the one TSTriggerNotification builds
            // from the loaded level.
            sceneName = LevelLoader.LoadedLevelName;
        }

        // Must match TSTriggerNotification's "TSTrigger_scene_name_type" format exactly, or no
        // notification reaches StartTree.
        notificationName = string.Format("TSTrigger_{0}_{1}_{2}",sceneName, triggerName, triggerType.ToString());


        NotificationCenter.AddObserver(this, notificationName, StartTree);
    }

    void  OnDestroy()
    {
        // The name is rebuilt from the scene name resolved at Start, so removal targets the key
        // that was added even after the loaded level changed.
        notificationName = string.Format("TSTrigger_{0}_{1}_{2}",sceneName, triggerName, triggerType.ToString());
        NotificationCenter.RemoveObserver(this, notificationName, StartTree);
    }

    void StartTree(Notification notification)
    {
        if(StartTreeScript)
        {
            StartTreeScript.FireAction();
        }
    }
}
