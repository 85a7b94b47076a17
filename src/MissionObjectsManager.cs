using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/*
 * This Singleton class keeps track of MissionObject state change throughout all scenes
 * We need this because mission objects like fences(and other stuff to come) are a bit complex
 * for the NotificationCenter.
**/
public class MissionObjectsManager : Singleton<MissionObjectsManager>
{
    // key is the object identifier and the value is the MissionObject registered in the active scene
    Dictionary<string, MissionObject> objectsInActiveScene = new Dictionary<string, MissionObject>();

    // this hashtable stores  current object states taken from all scenes(the only difference from objectsInActiveScene is that it always has current states)
    Hashtable objectStates = new Hashtable();

    // This hash table stores all teleport destinations for all mission objects(it is valid for all scenes, but some MissionObjects may do not need this behaviour)
    Hashtable objectTeleports = new Hashtable();

    /**
        * Protected Constructors allows only inheritance
    **/
    protected MissionObjectsManager()
    {
    }

    
    /// <summary>
    /// Drops registered objects, saved states and teleport targets together, so a following
    /// StatesFromJSON or TeleportsFromJSON starts from an empty manager.
    /// </summary>
    public static void Clear()
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            Singleton<MissionObjectsManager>.Instance.ClearInController();
        }
    }
    

    /*
     * This static method is used to register an object in the Active Scene
    **/
    public static void RegisterObject(MissionObject missionObject)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            Singleton<MissionObjectsManager>.Instance.RegisterObjectToController(missionObject);
        }
    }


    /**
    * This method is used to unregister an object from the Active Scene
    **/
    public static void UnRegisterObject(MissionObject missionObject)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            Singleton<MissionObjectsManager>.Instance.UnRegisterObjectFromController(missionObject);
        }
    }


    /**
    * This method is used for getting the status of a mission obejct(using its identifier)
    **/
    public static bool GetObjectState(MissionObject missionObject)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            // Reading an unknown identifier also records it as false, so it appears in the next
            // StatesToJSON output.
            return Singleton<MissionObjectsManager>.Instance.GetObjectStateInController(missionObject);
        }

        return false;
    }

    /**
    * This method is used for getting the status of a mission obejct(using its name)
    **/
    public static bool GetObjectState(string missionObjectName)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            return Singleton<MissionObjectsManager>.Instance.GetObjectStateInController(missionObjectName);
        }

        return false;
    }

    /// <summary>
    /// Unlike the other static wrappers this dereferences missionObject before the instance check,
    /// so a null argument throws rather than returning empty.
    /// </summary>
    public static string GetObjectTeleportTo(MissionObject missionObject)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            return Singleton<MissionObjectsManager>.Instance.GetObjectTeleportToInController(missionObject.ObjectIdentifier);
        }

        return string.Empty;
    }

    /**
   * This method is used for getting an Reference to an MissionObject currently in the active scene
   **/
    public static MissionObject GetObject(string missionObjectName)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            return Singleton<MissionObjectsManager>.Instance.GetObjectFromController(missionObjectName);
        }

        return null;
    }



    /**
     * This static method is returning all object states in a JSON string.
     * This string can be used later to restore states using StatesFromJSON()
     */
    public static string StatesToJSON()
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            return Singleton<MissionObjectsManager>.Instance.StatesToJSONInController();
        }
        return string.Empty;
    }

    /**
     * This static method is returning all object teleport destinations in a JSON string.
     * This string can be used later to restore them using TeleportsFromJSON()
     */
    public static string TeleportsToJSON()
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            return Singleton<MissionObjectsManager>.Instance.TeleportsToJSONInController();
        }
        return string.Empty;
    }


    /**
     * StatesFromJSON takes a JSON string as parameter and sets the state of every MissionObject to each code of JSON string.
     * So after calling this function all MissionObjects are set to their saved state.
     */
    public static void StatesFromJSON(string json)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            Singleton<MissionObjectsManager>.Instance.StatesFromJSONFromController(json);
        }
    }


    /**
     * TeleportsFromJSON takes a JSON string as parameter and restores the teleport destination of every MissionObject from it.
     * So after calling this function all MissionObjects have their saved teleport destination.
     */
    public static void TeleportsFromJSON(string json)
    {
        if (Singleton<MissionObjectsManager>.Instance != null)
        {
            Singleton<MissionObjectsManager>.Instance.TeleportsFromJSONFromController(json);
        }
    }


    public void ClearInController()
    {
        objectsInActiveScene.Clear();
        objectStates.Clear();
        objectTeleports.Clear();
    }

    public void RegisterObjectToController(MissionObject missionObject)
    {
        if (missionObject == null)
            return;

        if (missionObject.ObjectIdentifier == null)
            return;

        // The first registration wins; a second object with the same identifier is logged and
        // never reachable through GetObject.
        if (!objectsInActiveScene.ContainsKey(missionObject.ObjectIdentifier))
        {
            objectsInActiveScene.Add(missionObject.ObjectIdentifier, missionObject);
        }
        else
        {
            Debug.LogError("Object with this name (" + missionObject.ObjectIdentifier + ") already registered! Mission object names should be unique!");
        }
    }

    public void UnRegisterObjectFromController(MissionObject missionObject)
    {
        if (missionObject == null)
            return;

        if (missionObject.ObjectIdentifier == null)
            return;

        // Only the active-scene reference is dropped; the stored state in objectStates survives
        // unregistering so it persists across scenes.
        if (objectsInActiveScene.ContainsKey(missionObject.ObjectIdentifier))
        {
            objectsInActiveScene.Remove(missionObject.ObjectIdentifier);
        }
    }

    public bool GetObjectStateInController(MissionObject missionObject)
    {
        bool bState = false;
        // Lazily inserts false for unseen identifiers, so an object with no recorded state starts
        // off and stays listed in saved states.
        if (!objectStates.ContainsKey(missionObject.ObjectIdentifier))
        {
            objectStates.Add(missionObject.ObjectIdentifier, bState);
        }
        else
        {
            // The cast assumes the stored value is a bool; after StatesFromJSON it must still
            // decode as a boolean or this throws.
            bState = (bool)objectStates[missionObject.ObjectIdentifier];
        }
        return bState;
    }

    bool GetObjectStateInController(string missionObjectName)
    {
        bool bState = false;
        if (!objectStates.ContainsKey(missionObjectName))
        {
            objectStates.Add(missionObjectName, bState);
        }
        else
        {
            bState = (bool)objectStates[missionObjectName];
        }
        return bState;
    }

    public MissionObject GetObjectFromController(string missionObjectName)
    {
        if (objectsInActiveScene.ContainsKey(missionObjectName))
        {
            return objectsInActiveScene[missionObjectName];
        }

        return null;
    }

    /// <summary>
    /// Always writes the persistent state; setInActiveScene false records it for a later scene load
    /// without touching a live object.
    /// </summary>
    public void SetObjectState(string objectName, bool state, bool setInActiveScene = true)
    {
        if (!objectStates.ContainsKey(objectName))
        {
            objectStates.Add(objectName, state);
        }
        else
        {
            objectStates[objectName] = state;
        }

        if (setInActiveScene == true)
        {
            if (objectsInActiveScene.ContainsKey(objectName))
            {
                MissionObject missionObject = objectsInActiveScene[objectName];

                missionObject.SetState(state);
            }
        }
    }

    public string GetObjectTeleportToInController(string missionObjectName)
    {
        string teleportTo = string.Empty;
        if (!objectTeleports.ContainsKey(missionObjectName))
        {
            // Unknown names get an empty target stored, so "no teleport" is saved as an empty
            // string rather than left absent.
            objectTeleports.Add(missionObjectName, string.Empty);
        }
        else
        {
            teleportTo = objectTeleports[missionObjectName] as string;
            if ((teleportTo != null) && (teleportTo != string.Empty))
                Debug.Log(teleportTo);
        }

        return teleportTo;
    }

    public void SetTeleportToObject(string missionObjectName, string teleportToName, bool teleportNow)
    {
        if (!objectTeleports.ContainsKey(missionObjectName))
        {
            objectTeleports.Add(missionObjectName, teleportToName);
        }
        else
        {
            objectTeleports[missionObjectName] = teleportToName;
        }

        // With teleportNow false only the stored target changes; the object picks it up through
        // GetObjectTeleportTo later.
        if (teleportNow == true)
        {
            // Get mission Object
            MissionObject missionObject = Singleton<MissionObjectsManager>.Instance.GetObjectFromController(missionObjectName);
            if (missionObject != null)
            {
                missionObject.teleportToName = teleportToName;

                // The target name is written to the object even when it has no
                // TeleportOnSceneEnterBehaviour, but no move happens then.
                TeleportOnSceneEnterBehaviour teleportBehaviour = missionObject.GetComponent<TeleportOnSceneEnterBehaviour>();
                if (teleportBehaviour != null)
                {
                    teleportBehaviour.Teleport(missionObject, teleportToName);
                }
            }
            else
            {
                Debug.LogError("Unable to find missionObject " + missionObjectName);
            }

        }

    }

    public string StatesToJSONInController()
    {
        return JSON.JsonEncode(objectStates);
    }

    public string TeleportsToJSONInController()
    {
        return JSON.JsonEncode(objectTeleports);
    }

    public void StatesFromJSONFromController(string json)
    {
        // Replaces the whole table rather than merging, so identifiers missing from the JSON fall
        // back to false on next read; live objects are not updated here.
        objectStates = (Hashtable)JSON.JsonDecode(json);
    }

    public void TeleportsFromJSONFromController(string json)
    {
        // Replaces all teleport targets at once; live objects are not moved by this call.
        objectTeleports = (Hashtable)JSON.JsonDecode(json);
    }
}
