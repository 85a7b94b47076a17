using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Saved mission object transforms, grouped by level and keyed by object name.
/// </summary>
[Serializable]
public class SOMissionObjectsData : ScriptableObject 
{
    [Serializable]
    public class MapObject
    {
        // The name of the Object
        public string objectName;
        // Current world position
        public Vector3 worldPosition;
        // Current world rotation
        public Quaternion worldRotation;
        // Name of the level he is in.
        // This is hidden so that we can't change it through the Scriptable Object.
        // We need the data because we need it to identify the Objects. If we can not distinct between the objects then we lose tracking of them
        [HideInInspector]
        public string mapName;   
        // Flag whether or not we want to keep tracking the position and rotation of this object to keep this data up to date
        [HideInInspector]
        public bool keepTracking;
        
        /// <summary>
        /// Argument order is name, then map, which is the reverse of how the fields are assigned.
        /// </summary>
        public MapObject(string name, string map, Vector3 worldPos, Quaternion worldRot, bool track = false)
        {
            mapName = map;
            objectName = name;
            worldPosition = worldPos;
            worldRotation = worldRot;
            keepTracking = track;
        }
    }
    
    [Serializable]
    public class LevelObject
    {
        // Name of the level
        public string levelName;
        // List of all saved objectsInLevel
        public List<MapObject> mapObjects;
        
        public LevelObject(string name)
        {
            levelName = name;
            mapObjects = new List<MapObject>();
        }
    }
    
    // List of objectsInLevel
    public List<LevelObject> levelObjects = new List<LevelObject>();
    
    /// <summary>
    /// Inserts the object in the Scriptable object.
    /// </summary>
    /// <param name="missionObj">Mission object.</param>
    public void InsertMissionObject(Transform missionObj, string name, bool track = false)
    {
        // First, we check if we have a levelName entry ready, if we don't: make one.
        string levelName = LevelLoader.LoadedLevelName;
        
        // The level key is the currently loaded scene, so objects are always recorded under the
        // active scene.
        LevelObject levelObj = levelObjects.Find(l => l.levelName == levelName);
        if (levelObj == null)
        {
            levelObj = new LevelObject(levelName);
            levelObjects.Add(levelObj);
        }
        
        // Next, we check if we didn't insert the object already, if so, override the values
        int index = levelObj.mapObjects.FindIndex(mo => mo.objectName == name);
        // An existing entry is replaced in its slot, so its position in the list stays the same.
        if (index != -1)
        {
            MapObject objToInsert = new MapObject(name,
                                                    levelObj.levelName,
                                                    missionObj.position,
                                                    missionObj.rotation,
                                                    track);
            levelObj.mapObjects.RemoveAt(index);
            levelObj.mapObjects.Insert(index, objToInsert);
        }
        else
        {// or else, we insert it in the list.
            MapObject objToInsert = new MapObject(name,
                                                    levelObj.levelName,
                                                    missionObj.position,
                                                    missionObj.rotation,
                                                    track);

            levelObj.mapObjects.Add(objToInsert);
        }
    }
    
    /// <summary>
    /// Removes the mission object data that has the specified name.
    /// </summary>
    /// <param name="name">Name.</param>
    public void RemoveMissionObject(string name)
    {
        // Find the level that the data is in, if it does not exist, we don't have to remove it so return.
        string levelName = LevelLoader.LoadedLevelName;
        // Only the current scene is searched; entries stored under other levels are left alone.
        LevelObject levelObj = levelObjects.Find(l => l.levelName == levelName);
        if (levelObj == null)
        {
            return;
        }
        
        // Find the object data inside the list, if we can't find it, we don't have to remove it so return.
        MapObject mapObj = levelObj.mapObjects.Find(mo => mo.objectName == name);
        if (mapObj == null)
        {
            return;
        }
        
        // Remove the data
        levelObj.mapObjects.Remove(mapObj);
    }
    
    /// <summary>
    /// Finds the map object from all the data.
    /// </summary>
    /// <returns>The map object.</returns>
    /// <param name="objName">Object name.</param>
    /// <param name="suppressWarning">Suppress warning.</param>
    public MapObject FindMapObject(string objName, bool supressWarning = false)
    {
        // Loop over all levels
        for (int j = 0; j < levelObjects.Count; j++)
        {
            // The first level in list order that has the name wins, even if other levels hold an
            // object with the same name.
            MapObject foundMapObj = levelObjects[j].mapObjects.Find(mo => mo.objectName == objName);
            // Return data if found
            if (foundMapObj != null)
            {
                return foundMapObj;
            }
        }

        if (supressWarning == false)
        {
            Debug.LogWarning(string.Format("Unable to find an object called \"{0}\", did you press the save button on the object in the editor?", objName));
        }
        // Else return null (not found)
        return null;
    }
    
    /// <summary>
    /// Finds the map object from a specific scene.
    /// </summary>
    /// <returns>The map object.</returns>
    /// <param name="objName">Object name.</param>
    /// <param name="levelName">Level name.</param>
    /// <param name="suppressWarning">If set to <c>true</c> turns warnings off.</param>
    public MapObject FindMapObject(string objName, string levelName, bool supressWarning = false)
    {
        // Find the level
        LevelObject foundLevelObj = levelObjects.Find(lo => lo.levelName == levelName);
        // Return null if not found
        if (foundLevelObj == null)
        {
            // A missing level returns null without logging, even when warnings are on.
            return null;
        }
        // Find the map object inside the level
        MapObject foundMapObj = foundLevelObj.mapObjects.Find(mo => mo.objectName == objName);
        // Return the map object if found
        if (foundMapObj != null)
        {
            return foundMapObj;
        }
        
        if (supressWarning == false)
        {
            Debug.LogWarning(string.Format("Unable to find an object called \"{0}\", did you press the save button on the object in the editor?", objName));
        }
        //Else return null (not found)
        return null;
    }
    
    /// <summary>
    /// Finds all map objects from the scriptable object.
    /// </summary>
    /// <returns>The map object.</returns>
    /// <param name="objName">Object name.</param>
    public List<MapObject> FindAllMapObjects(string objName, bool includePartialNames = false, bool onlyActiveObjects = false)
    {
        List<MapObject> foundMapObjects = new List<MapObject>();
        // Loop over all levels
        for (int j = 0; j < levelObjects.Count; j++)
        {
            // For each loop over all map objects in the level
            foreach (MapObject mapObj in levelObjects[j].mapObjects)
            {
                bool foundMapObject = false;
                
                // With includePartialNames set, a substring match counts; an empty objName then
                // matches every object.
                if (includePartialNames && mapObj.objectName.Contains(objName))
                {
                    foundMapObject = true;
                }
                else if (mapObj.objectName == objName)
                {
                    foundMapObject = true;
                }
                
                if (foundMapObject)
                {
                    if (onlyActiveObjects)
                    {
                        // Active state is looked up by "level_object", e.g. "Arum_01_Gate" for
                        // level "Arum_01" and object "Gate".
                        string levelObjName = string.Format("{0}_{1}", levelObjects[j].levelName, mapObj.objectName);
                        bool isObjectActive = MissionObjectsManager.GetObjectState(levelObjName);
                        if (!isObjectActive)
                        {
                            continue;   // Skip this object and move to the next one
                        }
                    }
                    
                    foundMapObjects.Add(mapObj);
                }
            }
        }

        return foundMapObjects;
    }
    
    /// <summary>
    /// Finds all map objects with the given object name from a specific level.
    /// </summary>
    /// <returns>The map object.</returns>
    /// <param name="objName">Object name.</param>
    public List<MapObject> FindAllMapObjectsInLevel(string objName, string levelName, bool includePartialNames = false, bool onlyActiveObjects = false)
    {
        List<MapObject> foundMapObjects = new List<MapObject>();
        // Loop over all levels
        for (int j = 0; j < levelObjects.Count; j++)
        {
            // Make sure we're only checking the right level
            if (levelObjects[j].levelName != levelName)
            {
                continue;
            }
            
            // For each loop over all map objects in the level
            foreach (MapObject mapObj in levelObjects[j].mapObjects)
            {
                bool foundMapObject = false;
                
                if (includePartialNames && mapObj.objectName.Contains(objName))
                {
                    foundMapObject = true;
                }
                else if (mapObj.objectName == objName)
                {
                    foundMapObject = true;
                }
                
                if (foundMapObject)
                {
                    if (onlyActiveObjects)
                    {
                        string levelObjName = string.Format("{0}_{1}", levelObjects[j].levelName, mapObj.objectName);
                        bool isObjectActive = MissionObjectsManager.GetObjectState(levelObjName);
                        if (!isObjectActive)
                        {
                            continue;   // Skip this object and move to the next one
                        }
                    }
                    
                    foundMapObjects.Add(mapObj);
                }
            }
            
            // Only the first level entry with this name is searched.
            break;  // Stop checking further levels, the requested level has been handled
        }

        return foundMapObjects;
    }
}
