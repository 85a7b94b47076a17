/*
 * Turns Unity trigger callbacks of the chosen type into a notification named
 * TSTrigger_scene_object_type, which the tree start and continue nodes listen for. Only colliders
 * named triggerObjectName, or named that base plus a "::" suffix, pass the filter. Each passing
 * event posts the collider and type in a hashtable, and for Enter and Exit may also spawn
 * particles and play a sound. With triggerOnce, only the first passing event posts and completes
 * the objective.
 */
using UnityEngine;
using System.Collections;
using System;
/**
 * This script is used to send a notification whether something
 * enters or exits a trigger.
 * We need this to be able to use TSStartTrigger on the same object
 * and also to have the ability to use default unity OnTriggerEnter,OnTriggerExit
 * */
public class TSTriggerNotification : MonoBehaviour
{
    public enum TriggerType
    {
        Enter,
        Stay,
        Exit
    };

    public TriggerType triggerType;
    string notificationName;
    public GameObject triggerParticlesPrefab;
    public bool triggerOnce = false;
    public bool gotTriggered = false;
    public string triggerObjectName = "Pier";
    public string triggerAudioEffect = string.Empty;

    void Awake()
    {
        // The name is fixed in Awake from the level loaded at that time and this GameObject's
        // name.
        notificationName = string.Format("TSTrigger_{0}_{1}_{2}",LevelLoader.LoadedLevelName, name, triggerType.ToString() );
    }

    void OnTriggerEnter(Collider other)
    {
        
        if (triggerType == TriggerType.Enter)
        {
            SendNotification(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (triggerType == TriggerType.Exit)
        {
            SendNotification(other);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (triggerType == TriggerType.Stay)
        {
            SendNotification(other);
        }
    }

    void SendNotification(Collider other)
    {
        // With the default object name, only an exact match passes. Otherwise a name such as
        // "Box::2" is cut at the last "::" to "Box" and then compared.
        if (other.name != triggerObjectName)
        {
            if (triggerObjectName == "Pier")
                return;

            int separatorIndex = other.name.LastIndexOf("::");
            if (separatorIndex < 0)
                return;

            string baseName = other.name.Substring(0, separatorIndex);
            if (baseName != triggerObjectName)
                return;
        }

        if (triggerOnce == true && gotTriggered == true)
        {
            return;
        }

        Hashtable hash = new Hashtable();
        hash[0] = other;
        hash[1] = triggerType;

        NotificationCenter.PostNotification(notificationName,this,hash);

        // Skipped for Stay, whose callback runs every physics step while a collider remains
        // inside.
        if (triggerType != TriggerType.Stay)
        {
            // Particles
            if (triggerParticlesPrefab != null)
            {
                GameObject particleObj = Instantiate(triggerParticlesPrefab) as GameObject;
                particleObj.transform.position = transform.position + (Vector3.up * 0.3f);
            }

            // Audio
            if (!string.IsNullOrEmpty(triggerAudioEffect))
            {
                AudioController.Play(triggerAudioEffect);
            }
            
        }

        // This will call once, so we must complete this mission object
        if (triggerOnce == true && gotTriggered == false)
        {
            Debug.Log("Completed " + name);
            MissionObjectDataSaver dataSaver = GetComponent<MissionObjectDataSaver>();
            if(dataSaver != null)
                dataSaver.CompleteObjective();
        }

        // Set after every passing event, so with triggerOnce any later event returns early above.
        gotTriggered = true;
    }
}
