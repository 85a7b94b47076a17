/*
 * Moves a mission object next to a target after the loading fade.
 * MissionObjectsManager.SetTeleportToObject calls Teleport, which waits the fade time plus 0.1
 * seconds, finds the target by name if none is assigned, and then places the owner at a small
 * random offset. NPCs under the owner are notified and may have following re-enabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;


/**
 *  This script is asigned to an object to teleport a specific object on scene enter
 */
public class TeleportOnSceneEnterBehaviour : MonoBehaviour
{

    public MissionObject objectToTeleport;  // Object that will be teleportated
    public GameObject teleportTo;           // Teleport to position
    public bool enableFollowOnTeleport = true; // Enables behaviour of NPC which is following the player

    bool isEnabled = true;



    // Find Teleport object
    void FindTeleportToObject(MissionObject owner, string teleportToName)
    {
        // Find object if not assigned manually
        NPC npc = CharactersController.GetNPCByName(teleportToName);
        string teleportMissionObjectName = string.Format("{0}_{1}", LevelLoader.LoadedLevelName, teleportToName);
        MissionObject teleportToMissionObject = MissionObjectsManager.GetObject(teleportMissionObjectName);
        
        // Lookup order: a fixed name maps to the player, then an NPC with that name, then a
        // mission object of the loaded level. If none of them match, teleportTo stays null.
        if (teleportToName == "Pier")
        {
            teleportTo = Singleton<CharactersController>.Instance.player.gameObject;
        }
        else if (npc != null)
        {
            teleportTo = npc.gameObject;
        }
        else if (teleportToMissionObject != null)
        {
            teleportTo = teleportToMissionObject.gameObject;
        }


    }


    public void Teleport(MissionObject owner, string teleportToName)
    {
        StartCoroutine(DelayedTeleportObject(owner, teleportToName));
    }


    IEnumerator DelayedTeleportObject(MissionObject owner, string teleportToName)
    {
        yield return new WaitForSeconds(SOGameSettings.Instance.LoadingFadeWaitingTime + .1f);


        if (isEnabled == false) 
            yield break;

        // An already assigned teleportTo is kept, so later calls ignore teleportToName.
        if (teleportTo == null)
        {
            FindTeleportToObject(owner, teleportToName);
        }


        // Without an owner or a target, nothing moves and no OnTeleport message is sent.
        if (owner == null || teleportTo == null)
            yield break;

        // perform random offset
        Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(0.5f, 1.5f), 0, UnityEngine.Random.Range(0.5f, 1.5f));

        // Each horizontal axis gets 0.5 to 1.5 units. For example, a target at (10,0,5) gives x
        // between 10.5 and 11.5 and z between 5.5 and 6.5, with height equal to the target's.
        owner.transform.position = teleportTo.transform.position + randomOffset;

        List<NPC> npcs = owner.GetComponentsInChildren<NPC>().ToList();

        if ((npcs != null) && (npcs.Count > 0))
        {

            foreach (NPC npc in npcs)
            {
                // SendMessage here requires a receiver, so Unity logs an error for an NPC without
                // an OnTeleport method.
                npc.SendMessage("OnTeleport");

                if (enableFollowOnTeleport == true)
                {
                    npc.disableFollowBehaviour = false;
                }
            }
        }

        owner.SendMessage("OnTeleport",SendMessageOptions.DontRequireReceiver);
    }
}
