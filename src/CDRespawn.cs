/*
 * Posts a SpawnPoint notification with spawnNumber under key 0, and does not call FireNext.
 */
using System.Collections;
using UnityEngine;

public class CDRespawn : TSBaseScript
{
    public int spawnNumber;
    public override void FireAction()
    {
        Hashtable table = new Hashtable();
        table[0] = this.spawnNumber;
        NotificationCenter.PostNotification("SpawnPoint", this, table);
    }
}
