/*
 * Registers each listed object with MissionObjectsManager to be teleported on level load, keyed as
 * levelName, an underscore and the entry's name, which is the same key shape used to look up
 * mission objects; it then fires the next action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CDSetTeleportOnLoad : TSBaseScript
{
    public string levelName;
    public List<TeleportObject> teleporters = new List<TeleportObject>();

    public override void FireAction()
    {
        //set object(s) to be tele'ed to position on level load
        foreach (TeleportObject t in teleporters)
        {
            string uniqueName = string.Format("{0}_{1}", levelName, t.name);
            Singleton<MissionObjectsManager>.Instance.SetTeleportToObject(uniqueName, t.teleportTo, t.teleportNow);
        }
        FireNext();
    }

    [Serializable]
    public class TeleportObject
    {
        public string name = string.Empty;
        public string teleportTo = string.Empty;
        public bool teleportNow = true;
    }
}
