/*
 * Tracks mission objectives with two tables: for each mission key, a map from objective name to a
 * completed flag, and a progress table from objective name to a target value. The static methods
 * forward to the singleton instance; with no instance they do nothing, or return null or empty.
 * Registering, completing and updating resolve the objective through
 * DialogCenter.GetObjectiveContainer and post a notification that carries it in a Hashtable.
 * ToJSON and FromJSON save and restore both tables; FromJSON replaces all state and posts nothing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MissionObjectivesController : Singleton<MissionObjectivesController>
{
    /// <summary>
    /// Names of the notifications posted below. Each payload is a Hashtable with an "objective"
    /// entry and, depending on the call, "objectiveTarget" and "playSound".
    /// </summary>
    public const string NotificationObjectiveAdded = "NotificationObjectiveAdded";
    public const string NotificationObjectiveCompleted = "NotificationObjectivesCompleted";
    public const string NotificationObjectiveUpdated = "NotificationObjectiveUpdated";

	[Serializable]
    public class MissionObjectivesData
    {
        public string MissionKey { get; set; }
        public List<ObjectiveData> Objectives { get; set; }
    }

    [Serializable]
    public class ObjectiveData
    {
        public string ObjectiveKey { get; set; }
        public bool Completed { get; set; }

        public string StringTarget { get; set; }
        public int? IntTarget { get; set; }
        public float? FloatTarget { get; set; }
        public float? FloatXTarget { get; set; }
        public float? FloatYTarget { get; set; }
        public float? FloatZTarget { get; set; }
    }

    /// <summary>
    /// Maps mission key to objective name to completed flag; an objective stays false from
    /// registration until it is marked completed.
    /// </summary>
    private Dictionary<string, Dictionary<string, bool>> missions = new Dictionary<string, Dictionary<string, bool>>();

    /// <summary>
    /// Maps objective name to target value and is shared by all missions, so missions that use the
    /// same objective name share one target. Only objectives registered or loaded with a target
    /// have an entry.
    /// </summary>
    private Hashtable objectivesProgress = new Hashtable();

    /// <summary>
    /// Each static wrapper below checks Instance first, so calls made when there is no controller
    /// are dropped.
    /// </summary>
    public static void Clear()
    {
        if (MissionObjectivesController.Instance != null)
        {
            MissionObjectivesController.Instance.ClearInController();
        }
    }

    public static void RegisterObjective(string missionKey, string objectiveName, object objectiveTarget = null)
    {
        if (MissionObjectivesController.Instance != null)
        {
            MissionObjectivesController.Instance.RegisterObjectiveToController(missionKey, objectiveName, objectiveTarget);
        }
    }

    public static void RegisterCompletedObjective(string missionKey, string objectiveName, bool removeFromList)
    {
        if (MissionObjectivesController.Instance != null)
        {
            MissionObjectivesController.Instance.RegisterCompletedObjectiveInController(missionKey, objectiveName, removeFromList);
        }
    }

    public static void UpdateObjective(string name, object objectiveTarget, bool playSound = true)
    {
        if (MissionObjectivesController.Instance != null)
        {
            MissionObjectivesController.Instance.UpdateObjectiveInController(name, objectiveTarget, playSound);
        }
    }

    public static object GetObjectiveTarget(string name)
    {
        if (MissionObjectivesController.Instance != null)
        {
            return MissionObjectivesController.Instance.GetObjectiveTargetFromController(name);   
        }
        return null;
    }

    public static MissionObjective GetFirstUnCompletedObjective(string missionKey)
    {
        if (MissionObjectivesController.Instance != null)
        {
            return MissionObjectivesController.Instance.GetFirstUnCompletedObjectiveFromController(missionKey);
        }
        return null;
    }

	// This returns a new Dictionary and is not a reference! You will not get updates as new objectives are added / completed.
    public static Dictionary<MissionObjective, bool> GetMissionObjectives(string missionKey)
    {
        if (MissionObjectivesController.Instance != null)
        {
            return MissionObjectivesController.Instance.GetMissionObjectivesFromController(missionKey);
        }
        return null;
    }

    public static string ToJSON()
    {
        if (MissionObjectivesController.Instance != null)
        {
            return MissionObjectivesController.Instance.ToJSONInController();
        }
        return string.Empty;
    }

    public static void FromJSON(string json)
    {
        if (MissionObjectivesController.Instance != null)
        {
            MissionObjectivesController.Instance.FromJSONFromController(json);
        }
    }

    #region Controller Methods

    /// <summary>
    /// Empties both tables without posting any notification.
    /// </summary>
    public void ClearInController()
    {
        missions.Clear();
        objectivesProgress.Clear();
    }

    /// <summary>
    /// Adds an objective to a mission as not yet completed, creating the mission entry if needed,
    /// and posts NotificationObjectiveAdded.
    /// </summary>
    public void RegisterObjectiveToController(string missionKey, string objectiveName, object objectiveTarget = null)
    {
        Dictionary<string, bool> objectives = new Dictionary<string, bool>();
        // The mission entry is kept even if the objective lookup below fails, which leaves an
        // empty mission.
        if (!missions.ContainsKey(missionKey))
        {
            missions.Add(missionKey, objectives);
        }
		else
		{
            objectives = missions[missionKey];
		}


        if (!objectives.ContainsKey(objectiveName))
        {
            MissionObjective objective = DialogCenter.GetObjectiveContainer(objectiveName);
            // Objectives that DialogCenter cannot resolve are neither stored nor announced.
            if (objective != null)
            {
                objectives.Add(objectiveName, false);
                Hashtable hashTable = new Hashtable();
                hashTable["objective"] = objective;

                if (objectiveTarget != null)
                {
                    // A name that already has a target keeps it, and the new target is only sent
                    // in the notification. For example, registering o1 with 5 under mission A and
                    // then with 9 under mission B stores 5, while B's notification carries 9.
                    if (!objectivesProgress.ContainsKey(objectiveName))
                    {
                        objectivesProgress.Add(objectiveName, objectiveTarget);
                    }
                    hashTable["objectiveTarget"] = objectiveTarget;
                }

                NotificationCenter.PostNotification(NotificationObjectiveAdded, this, hashTable);
            }
            else if (!string.IsNullOrEmpty(objectiveName))
            {
                Debug.LogError("Unable to load objective: " + objectiveName);
            }
        }
        else
        {
            // Registering the same name twice in one mission changes nothing.
            Debug.LogWarning("Register objective failed. Already contains objective: " + objectiveName);
        }
    }

    /// <summary>
    /// Marks a registered objective as completed, posts NotificationObjectiveCompleted, and can
    /// then drop the objective from the mission.
    /// </summary>
    public void RegisterCompletedObjectiveInController(string missionKey, string objectiveName, bool removeFromList)
    {
        if (!missions.ContainsKey(missionKey))
        {
            Debug.LogWarning("Setting completed failed because mission was not found in missions list: " + objectiveName);
            return;
        }

        Dictionary<string, bool> objectives = missions[missionKey];

        if (objectives.ContainsKey(objectiveName))
        {
            objectives[objectiveName] = true;

            MissionObjective objective = DialogCenter.GetObjectiveContainer(objectiveName);

            if (objective != null)
            {
                Hashtable hashTable = new Hashtable();
                hashTable["objective"] = objective;
                // Completion always asks for a sound; only UpdateObjective lets the caller turn it
                // off.
                hashTable["playSound"] = true;
                NotificationCenter.PostNotification(NotificationObjectiveCompleted, this, hashTable);
            }

            // Removal happens after the notification, and the target stays in objectivesProgress.
            // A removed objective no longer appears in GetMissionObjectives,
            // GetFirstUnCompletedObjective or ToJSON.
            if (removeFromList)
            {
                objectives.Remove(objectiveName);
            }
        }
        else
        {
            Debug.LogWarning("Completing failed because objective was not found: " + objectiveName);
        }
    }

    /// <summary>
    /// Replaces the target of an objective that already has a progress entry and posts
    /// NotificationObjectiveUpdated, so objectives registered without a target cannot be updated.
    /// Setting the target to null keeps the entry, so later updates still work.
    /// </summary>
    public void UpdateObjectiveInController(string objectiveName, object objectiveTarget, bool playSound)
    {
        if (objectivesProgress.ContainsKey(objectiveName))
        {
            objectivesProgress[objectiveName] = objectiveTarget;

            MissionObjective objective = DialogCenter.GetObjectiveContainer(objectiveName);

            Hashtable hashTable = new Hashtable();
            // This may be null when DialogCenter does not resolve the name; the update is posted
            // anyway.
            hashTable["objective"] = objective;
            hashTable["objectiveTarget"] = objectiveTarget;
            hashTable["playSound"] = playSound;
            NotificationCenter.PostNotification(NotificationObjectiveUpdated, this, hashTable);
        }
        else if (!string.IsNullOrEmpty(objectiveName))
		{
            Debug.LogWarning("Unable to update objective progress for: " + objectiveName);
        }
    }

    /// <summary>
    /// A null result means either there is no entry or the target was set to null.
    /// </summary>
    public object GetObjectiveTargetFromController(string name)
    {
        if (objectivesProgress.ContainsKey(name))
        {   
            return objectivesProgress[name];
        }
        return null;
    }

    /// <summary>
    /// Returns the first entry still false in the dictionary's enumeration order, or null when all
    /// are completed or the mission has none.
    /// </summary>
    public MissionObjective GetFirstUnCompletedObjectiveFromController(string missionKey)
    {
        if (!missions.ContainsKey(missionKey))
        {
            Debug.LogWarning("Getting the first un completed objective failed because mission was not found in missions list: " + missionKey);
            return null;
        }
        Dictionary<string, bool> objectives = missions[missionKey];

        foreach (var objective in objectives)
        {
            if (!objective.Value)
            {
                return DialogCenter.GetObjectiveContainer(objective.Key);
            }
        }
        return null;
    }

    /// <summary>
    /// Keys the result by the MissionObjective that DialogCenter resolves for each objective name.
    /// </summary>
    public Dictionary<MissionObjective, bool> GetMissionObjectivesFromController(string missionKey)
    {
        if (!missions.ContainsKey(missionKey))
        {
            Debug.LogWarning("Getting the mission objectives failed because mission was not found in missions list: " + missionKey);
            return null;
        }

        Dictionary<string, bool> objectives = missions[missionKey];

        Dictionary<MissionObjective, bool> resultList = new Dictionary<MissionObjective, bool>();

        foreach (var objective in objectives)
        {
            MissionObjective container = DialogCenter.GetObjectiveContainer(objective.Key);
            resultList.Add(container, objective.Value);
        }
        return resultList;
    }

    /// <summary>
    /// Flattens the missions and targets into MissionObjectivesData for JsonUtil. For example,
    /// mission m1 holding uncompleted o1 with target Vector3(1, 2, 3) becomes ObjectiveKey o1,
    /// Completed false, FloatXTarget 1, FloatYTarget 2 and FloatZTarget 3, with the other target
    /// fields null.
    /// </summary>
    public string ToJSONInController()
    {
        List<MissionObjectivesData> list = new List<MissionObjectivesData>();

        foreach (var item in missions)
        {
            MissionObjectivesData data = new MissionObjectivesData();
            data.MissionKey = item.Key;
            data.Objectives = new List<ObjectiveData>();

            foreach (var objective in item.Value)
            {
                // An objective without a target has no key in the Hashtable, whose indexer then
                // yields null, so it is saved with every target field null.
                ObjectiveData objData = new ObjectiveData();
                objData.ObjectiveKey = objective.Key;
                objData.Completed = objective.Value;

                // A target updated to null is saved as no target.
                if (objectivesProgress[objData.ObjectiveKey] != null)
                {
                    Type targetType = objectivesProgress[objData.ObjectiveKey].GetType();
                    // This is an exact match on the boxed value's type, so a double or long target
                    // falls through to the warning.
                    if (targetType == typeof(int))
                    {
                        objData.IntTarget = (int)objectivesProgress[objData.ObjectiveKey];
                    }
                    else if (targetType == typeof(float))
                    {
                        objData.FloatTarget = (float)objectivesProgress[objData.ObjectiveKey];
                    }
                    else if (targetType == typeof(string))
                    {
                        objData.StringTarget = (string)objectivesProgress[objData.ObjectiveKey];
                    }
                    else if (targetType == typeof(Vector3))
                    {
                        Vector3 vec = (Vector3)objectivesProgress[objData.ObjectiveKey];
                        objData.FloatXTarget = vec.x;
                        objData.FloatYTarget = vec.y;
                        objData.FloatZTarget = vec.z;
                    }
                    else
                    {
                        // The objective is still saved, with its completion flag but no target.
                        Debug.LogWarning("The target object type is not supported: " + targetType.ToString());
                    }
                }
                data.Objectives.Add(objData);
            }
            list.Add(data);
        }

        return JsonUtil.ToJson(list);
    }

    /// <summary>
    /// Replaces all state from JSON written by ToJSON. State is cleared before parsing, so bad JSON
    /// leaves the controller empty, and no notifications are posted.
    /// </summary>
    public void FromJSONFromController(string json)
    {
        ClearInController();

        MissionObjectivesData[] list = null;
        try
        {
            list = JsonUtil.FromJson<MissionObjectivesData[]>(json);            
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.ToString());
            return;
        }

        if (list == null)
        {
            Debug.LogWarning("Unable to serialze the MissionObjectivesData class.");
            return;
        }

        foreach (var item in list)
        {
            Dictionary<string, bool> objs = new Dictionary<string, bool>();
            foreach (var objective in item.Objectives)
            {               
                // Dictionary.Add throws if an objective key repeats within one mission; ToJSON
                // writes each key once.
                objs.Add(objective.ObjectiveKey, objective.Completed);

                // Checked in the same order ToJSON writes them; Vector3 is detected by X alone, so
                // Y and Z must also be present. Progress is kept per objective name, which two
                // missions may share, so it is set rather than added.
                if (objective.StringTarget != null)
                {
                    objectivesProgress[objective.ObjectiveKey] = objective.StringTarget;
                }
                else if (objective.IntTarget != null)
                {
                    // Storing .Value boxes a plain int, so ToJSON matches typeof(int) on the next
                    // save.
                    objectivesProgress[objective.ObjectiveKey] = objective.IntTarget.Value;
                }
                else if (objective.FloatTarget != null)
                {
                    objectivesProgress[objective.ObjectiveKey] = objective.FloatTarget.Value;
                }
                else if (objective.FloatXTarget != null)
                {
                    Vector3 vec = new Vector3(objective.FloatXTarget.Value, objective.FloatYTarget.Value, objective.FloatZTarget.Value);
                    objectivesProgress[objective.ObjectiveKey] = vec;
                }
            }
            // A mission key that repeats in the JSON makes this Add throw.
            missions.Add(item.MissionKey, objs);
        }
    }

    #endregion
}
