/*
 * Teleports a character next to a target when it has drifted too far, as one step in a chain of
 * scripted actions. FireAction picks the mover (the named NPC, else the wyerd character) and the
 * target (the player when closeToMissionObject equals the player's name, otherwise a mission
 * object looked up by a level-prefixed name), then hands both to TeleportObjectOnExceed. If either
 * lookup fails it logs an error and still calls FireNext, so the chain continues past this step.
 * The teleport prefers the last leg of a navmesh path and falls back to a point on the straight
 * line between the two objects.
 */
using System;
using UnityEngine;

public class CDForceCloseTo : TSBaseScript
{
    /// <summary>
    /// Looked up with CharactersController.GetNPCByName; when no NPC matches, the wyerd character
    /// is moved instead.
    /// </summary>
    public string npcName = string.Empty;
    /// <summary>
    /// Either the player's GameObject name or a mission object name without the level prefix.
    /// </summary>
    public string closeToMissionObject = string.Empty;
    /// <summary>
    /// Distance in world units beyond which the mover is relocated; at or below it the mover stays
    /// where it is, though OnTeleport is still sent.
    /// </summary>
    public float maximumDistance = 50;

    public override void FireAction()
    {
        GameObject objectToMove = null;
        var npc = CharactersController.GetNPCByName(npcName);
        if (npc != null)
        {
            objectToMove = npc.gameObject;
        }
        else if (Singleton<CharactersController>.Instance.wyerd != null)
        {
            objectToMove = Singleton<CharactersController>.Instance.wyerd.gameObject;
        }

        if (objectToMove == null)
        {
            UnityEngine.Debug.LogError(string.Format("Unable to find npc with name: {0}", npcName));
            FireNext();
            return;
        }

        GameObject closeToObject = null;
        var player = Singleton<CharactersController>.Instance.player;
        // The player is matched by GameObject name and checked before any mission object lookup.
        if (player != null && closeToMissionObject == player.name)
        {
            closeToObject = player.gameObject;
        }
        else
        {
            // For a loaded level "Town" and a value "Gate" the lookup key is "Town_Gate".
            var objectName = string.Format(
                "{0}_{1}", 
                LevelLoader.LoadedLevelName, 
                closeToMissionObject
                );
            var missionObject = MissionObjectsManager.GetObject(objectName);
            if (missionObject != null) {
                closeToObject = missionObject.gameObject;
            }
        }

        if (closeToObject == null)
        {
            Debug.LogError(string.Format("Unable to find object closeToMissionObject with value: {0}", closeToMissionObject));
            FireNext();
            return;
        }

        TeleportObjectOnExceed(objectToMove, closeToObject);

        FireNext();
    }

    private void TeleportObjectOnExceed(GameObject objectToMove, GameObject closeToObject)
    {
        // Jitter of 0 to 0.5 on x and z, used only by the straight-line fallback to vary the
        // landing point.
        var randomDirection = new Vector3(
            UnityEngine.Random.Range(0.0f, 0.5f),
            0.0f,
            UnityEngine.Random.Range(0.0f, 0.5f)
            );
        // Stays zero unless a branch below decides to move; a zero result means the object is not
        // moved.
        Vector3 finalPos = Vector3.zero;

        NavMeshHit moverHit, targetHit;
        // Both position samples and the path use only the navmesh layer named Default.
        int layerMask = 1 << NavMesh.GetNavMeshLayerFromName("Default");
        // Snaps each position to the nearest navmesh point within 999 units; the path is computed
        // only when both snaps succeed.
        bool moverOnNavMesh = NavMesh.SamplePosition(objectToMove.transform.position, out moverHit, 999f, layerMask);
        bool targetOnNavMesh = NavMesh.SamplePosition(closeToObject.transform.position, out targetHit, 999f, layerMask);

        NavMeshPath path = new NavMeshPath();
        if (moverOnNavMesh && targetOnNavMesh)
        {
            NavMesh.CalculatePath(moverHit.position, targetHit.position, layerMask, path);
        }

        // Two corners are needed to get the direction of the final leg; a partial, invalid or
        // uncomputed path uses the fallback instead.
        if (path.status == NavMeshPathStatus.PathComplete && path.corners.Length >= 2)
        {
            Debug.Log("CDForceCloseTo: Using a calculated path");
            int pathlen = path.corners.Length;
            Vector3 last = path.corners[pathlen - 1];
            Vector3 second = path.corners[pathlen - 2];

            // Compares the path's end point, near the target, with the mover's current position,
            // not the path length.
            if (Vector3.Distance(last, objectToMove.transform.position) > maximumDistance)
            {
                // Steps back 1 to 3 units along the final leg, so the mover lands just short of
                // the target on its arrival side; a last leg from (0,0,0) to (10,0,0) with a draw
                // of 2 gives (8,0,0).
                var offset = (last - second).normalized * UnityEngine.Random.Range(1.0f, 3.0f);
                finalPos = last - offset;
            }
        }
        else
        {
            Debug.Log("CDForceCloseTo: Using a random pos");
            if (Vector3.Distance(closeToObject.transform.position, objectToMove.transform.position) > maximumDistance)
            {
                // Unit vector from target toward mover scaled by 1 to 3; a mover at (100,0,0),
                // target at the origin and a draw of 2 give (2,0,0) before the jitter is
                // subtracted.
                Vector3 runToBehind = (objectToMove.transform.position - closeToObject.transform.position).normalized * UnityEngine.Random.Range(1.0f, 3.0f);
                runToBehind -= randomDirection;
                finalPos = closeToObject.transform.position + runToBehind;
            }
        }

        if (finalPos != Vector3.zero)
        {
            objectToMove.transform.position = finalPos;
            Vector3 toTarget = (closeToObject.transform.position - objectToMove.transform.position);
            // Zeroing y keeps the object upright, turning it only on the horizontal plane to face
            // the target.
            toTarget.y = 0;
            toTarget.Normalize();
            objectToMove.transform.rotation = Quaternion.LookRotation(toTarget, Vector3.up);
        }
        // Sent whether or not the object moved.
        objectToMove.SendMessage("OnTeleport");
    }
}
