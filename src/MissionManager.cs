/*
 * Keeps one persistent manager that loads the mission prefabs named in LoadMissions, keys them by
 * name and tracks at most one current main mission. StartMission, StartOtherMission and
 * StartSavedMission set the current mission, while EndCurrentMainMission and DestroyMissionObject
 * clear it. Missions report back through SendMessageUpwards, which reaches the manager because
 * each mission is parented under it. Progress changes go out as notifications that carry the
 * mission name in a Hashtable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : MonoBehaviour
{
    public const string NotificationMainMissionUpdated = "NotificationMainMissionUpdated";
    public const string NotificationMainMissionCompleted = "NotificationMainMissionCompleted";
    public const string NotificationMainMissionSet = "NotificationMainMissionSet";

    public List<string> LoadMissions = new List<string>();

    /// <summary>
    /// Null when no main mission is current. While it is set, StartMission refuses to start
    /// another.
    /// </summary>
    private MissionController currentMainMission;
    private Dictionary<string, MissionController> mainMissionsDic;

    /// <summary>
    /// Holds the same names as the dictionary keys, in load order.
    /// </summary>
    private List<string> missionNameList = new List<string>();

    public static string CurrentMainMissionName
    {
        get
        {
            if (Instance.currentMainMission == null)
                return null;

            return Instance.currentMainMission.missionName;
        }
    }


    #region Singleton

    private static MissionManager instance = null;

    public static MissionManager Instance
    {
        get
        {
            // The instance is found lazily, so code that runs before this Awake, or after
            // DestroyMissionObject cleared the field, still reaches a manager in the scene.
            if (instance == null)
                instance = FindObjectOfType(typeof(MissionManager)) as MissionManager;

            if (instance == null)
                Debug.LogError("There needs to be a mission prefap in thise scene.");

            return instance;
        }
    }

    public static bool IsInitialized()
    {
        return instance != null;
    }

    void Awake()
    {
        // The first instance survives scene loads and builds the mission table, also when a lookup
        // of Instance already stored it; later copies, such as one in a reloaded scene, destroy
        // themselves.
        if (instance == null || instance == this)
        {
            DontDestroyOnLoad(gameObject);
            BuildMissionDictionary();
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnApplicationQuit()
    {
        instance = null;
    }

    #endregion

    public void StartMission(string missionName)
    {
        // Only one main mission can run at a time. StartOtherMission clears this field first so it
        // can switch.
        if (currentMainMission != null)
            return;

        if (!mainMissionsDic.ContainsKey(missionName))
        {
            Debug.LogError("A mission could not be starded called: " + missionName);
            return;
        }

        currentMainMission = mainMissionsDic[missionName];
        if (currentMainMission.Completed)
            return;

        AnalyticsWrapper.OnMissionStart(missionName);

        currentMainMission.StartMission();

        Hashtable notificationData = new Hashtable();
        notificationData["missionName"] = missionName;


        NotificationCenter.PostNotification(NotificationMainMissionUpdated, this, notificationData);
    }

    public void StartSavedMission(string missionName, string subMissionName)
    {
        if (!mainMissionsDic.ContainsKey(missionName))
            return;

        // Unlike StartMission, this replaces any current mission and neither checks Completed nor
        // calls the controller's StartMission.
        currentMainMission = mainMissionsDic[missionName];

        // Missions are children named after their prefab, so this path reaches the child named
        // subMissionName inside the current mission's object.
        Transform savePointObject = transform.FindChild(currentMainMission.name + "/" + subMissionName);
        CDSavepoint savePoint = savePointObject != null ? savePointObject.GetComponent<CDSavepoint>() : null;

        Hashtable notificationData = new Hashtable();
        notificationData["missionName"] = missionName;
        NotificationCenter.PostNotification(NotificationMainMissionSet, this, notificationData);

        if (savePoint != null)
        {
            savePoint.LoadPoint();
        }
        else
        {
            //will load the first level be default
            AnalyticsWrapper.OnLoadSavepointError(currentMainMission.name, subMissionName);

            // Without a savepoint the player is sent back to the main menu, and the spinner and
            // sound fade are posted first.
            NotificationCenter.PostNotification("NotificationShowLoadingSpinner", this);
            // Fade soundfx as the LoadLevelAsync doesn't know when to stop soundfx
            NotificationCenter.PostNotification("NotificationOnFadeOutSFX", this);

            Singleton<LevelLoader>.Instance.LoadLevelASync("Main_Menu");
        }
    }

    public void MissionEnded(MissionController missionEndded)
    {
        // Called through SendMessageUpwards from MissionController.EndMission. A mission is
        // reported complete only if it matches the current one by name, and currentMainMission
        // stays set afterwards.
        if (currentMainMission.missionName == missionEndded.missionName)
        {
            AnalyticsWrapper.OnMissionCompleted(missionEndded.missionName);
            AchievementsController.ChapterCompleted(missionEndded.missionName, 0u);

            Hashtable notificationData = new Hashtable();
            notificationData["missionName"] = missionEndded.missionName;

            NotificationCenter.PostNotification(NotificationMainMissionCompleted, this, notificationData);
        }
        else
        {
            Debug.LogError("Mission not found.");
        }
    }

    public void StartOtherMission(string missionName)
    {
        int missionIndexNumber = -1;
        // Each name appears only once, because a duplicate name makes Dictionary.Add throw before
        // it reaches the list. The search therefore finds at most one index.
        for (int i = 0; i < missionNameList.Count; i++)
        {
            if (missionNameList[i] == missionName)
                missionIndexNumber = i;
        }

        if (missionIndexNumber == -1)
        {
            Debug.LogError("The start mission index wasn't found.");
            return;
        }

        // Cleared so the guard in StartMission lets the new mission start. The previous mission's
        // flags are left unchanged.
        currentMainMission = null;

        StartMission(missionNameList[missionIndexNumber]);
    }

    public void EndCurrentMainMission()
    {
        if (currentMainMission == null)
            return;

        // The mission is marked Completed before it is dropped, so IsMissionCompleted keeps
        // reporting it.
        currentMainMission.SetEndMission();
        currentMainMission = null;
    }

    public void DestroyMissionObject()
    {
        EndCurrentMainMission();

        // Clearing the static field lets the next Instance lookup, and the next Awake, accept a
        // new manager.
        instance = null;
        Destroy(gameObject);
    }

    public bool IsCurrentMissionInProgress
    {
        // Reports only whether a mission is current, not that mission's InProgress flag.
        get { return currentMainMission != null; }
    }

    public bool IsMissionInProgress(string missionName)
    {
        if (!mainMissionsDic.ContainsKey(missionName))
            return false;

        return mainMissionsDic[missionName].InProgress;
    }

    public bool IsMissionCompleted(string missionName)
    {
        if (!mainMissionsDic.ContainsKey(missionName))
            return false;

        return mainMissionsDic[missionName].Completed;
    }

    void BuildMissionDictionary()
    {
        mainMissionsDic = new Dictionary<string, MissionController>();

        foreach(string missionPrefapName in LoadMissions)
        {
            // Names that Resources can't load as a MissionController are skipped.
            var missionPrefap = Resources.Load<MissionController>(missionPrefapName);
            if(missionPrefap == null)
                continue;
            
            var mission = Instantiate(missionPrefap) as MissionController;

            if(mission == null)
                continue;

            // Parenting keeps the missions under this persistent object and in the path of their
            // SendMessageUpwards calls.
            mission.transform.parent = transform;
            // Instantiate adds "(Clone)" to the name. Restoring the prefab name keeps the
            // dictionary keys, the list entries and the child paths that StartSavedMission uses
            // equal.
            mission.name = missionPrefap.name;

            mainMissionsDic.Add(mission.name, mission);
            
            missionNameList.Add(mission.name);
        }
    }
}
