/*
 * Moves a group of child NPCs along a looping waypoint route, using one NavMeshAgent on the group
 * object. On start it records each NPC's horizontal offset from the group and reparents the NPC to
 * the group's parent. It links each NPC back to this group and, if sneak mode is on, starts search
 * mode on swordsmen and run-around on children. Each frame, once the agent arrives, the next
 * waypoint becomes the destination, wrapping to the first, and GetPatrolPosition exposes the
 * current target snapped to the navmesh. A stealth-mission notification ends search mode once, and
 * unregistered NPCs lose their stored offset.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UnityEngine.NavMeshAgent))]
[AddComponentMenu("Scripts/Character/PatrolGroup")]
public class PatrolGroup : MonoBehaviour
{
    public List<Waypoint> waypoints = new List<Waypoint>();
    public bool activateSneakMode = true;
    public bool stopOnSneakEnd = true;
    public bool walkSameWayBack = false;

    /// <summary>
    /// Starts at -1 so the first SetNextDestination call moves it to waypoint 0; GetPatrolPosition
    /// clamps it to 0 until then.
    /// </summary>
    private int currentWaypoint = -1;
    /// <summary>
    /// Keyed by NPC instance ID, holding each member's local offset from the group with height
    /// zeroed; OnNpcUnregistered removes entries.
    /// </summary>
    private Dictionary<int, Vector3> offsets;
    private NavMeshAgent agent;
    private NPC[] npcComponents;

    void Start()
    {
        Singleton<CharactersController>.Instance.NpcUnregistered += OnNpcUnregistered;

        agent = GetComponent<NavMeshAgent>();
        offsets = new Dictionary<int, Vector3>();
        npcComponents = GetComponentsInChildren<NPC>();

        foreach (NPC npc in npcComponents)
        {
            int instanceID = npc.GetInstanceID();
            Vector3 offset = npc.transform.localPosition;
            offset.y = 0;
            // Add throws on a duplicate key, but each NPC component has its own instance ID.
            offsets.Add(instanceID, offset);
            // Must come after the offset is read, because localPosition is relative to the group;
            // once reparented, the NPCs are no longer carried along when the group object moves.
            npc.transform.parent = transform.parent;
            
            npc.SetPatrolGroup(this);

            if (activateSneakMode)
            {
                Swordsman swordsmanComponent = npc.gameObject.GetComponent<Swordsman>();
                if (swordsmanComponent != null)
                {
                    swordsmanComponent.StartSearchMode();
                }

                Child childComponent = npc.gameObject.GetComponent<Child>();
                if (childComponent != null)
                {
                    childComponent.StartRunAround();
                }
            }
        }

        if (walkSameWayBack)
        {
            // Appends the inner waypoints in reverse so the route walks back the same way. With
            // A,B,C,D, lastElements is 2 and the loop adds C then B, giving A,B,C,D,C,B, and the
            // wrap then returns to A. With fewer than three waypoints nothing is added.
            int lastElements = waypoints.Count - 2;
            for (int i = lastElements; i > 0 ; i--)
            {
                waypoints.Add(waypoints[i]);
            }
        }

        // With a single waypoint no destination is ever set, because SetNextDestination repeats
        // this check.
        if (waypoints.Count > 1)
        {
            SetNextDestination();
        }

        if (stopOnSneakEnd)
        {
            // Registered only when stopOnSneakEnd is set; OnDestroy removes it either way.
            NotificationCenter.AddObserver(this, "NotificationOnStealthMissionCompleted", OnStealthMissionCompleted);
        }
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationOnStealthMissionCompleted", OnStealthMissionCompleted);

        if (Singleton<CharactersController>.Instance != null)
        {
            Singleton<CharactersController>.Instance.NpcUnregistered -= OnNpcUnregistered;
        }
    }

    private void OnStealthMissionCompleted(Notification notification)
    {
        // Unsubscribes first, so the group reacts only to the first completion notification.
        NotificationCenter.RemoveObserver(this, "NotificationOnStealthMissionCompleted", OnStealthMissionCompleted);

        if (stopOnSneakEnd)
        {
            foreach (NPC npc in npcComponents)
            {
                // Members may have been destroyed since Start; Unity's null comparison skips them.
                if (npc != null)
                {
                    Swordsman swordsmanComponent = npc.gameObject.GetComponent<Swordsman>();
                    if (swordsmanComponent != null)
                    {
                        swordsmanComponent.StopSearchMode();
                    }
                }
            }
        }
    }

    void Update()
    {
        // Polls every frame; once the agent has a computed path and is within its stopping
        // distance, the next waypoint is chosen.
        if (AgentDone())
        {
            SetNextDestination();
        }
    }

    private void OnNpcUnregistered(NPC npc)
    {
        offsets.Remove(npc.GetInstanceID());
    }

    private void SetNextDestination()
    {
        if (waypoints.Count > 1)
        {
            // Wraps with modulo. With 6 waypoints, index 5 becomes 6 and then 0, so the route
            // loops forever.
            currentWaypoint++;
            currentWaypoint = currentWaypoint % waypoints.Count;

            agent.SetDestination(waypoints[currentWaypoint].transform.position);
        }
    }

    protected bool AgentDone()
    {
        // pathPending is checked first, so a destination that was just set is not taken as reached
        // while its path is still being computed.
        return !agent.pathPending && AgentStopping();
    }

    protected bool AgentStopping()
    {
        return agent.remainingDistance <= agent.stoppingDistance;
    }

    public Vector3 GetPatrolPosition(NPC npc)
    {
        if (waypoints.Count == 0)
        {
            return Vector3.zero;
        }

        // Index is -1 before the first destination is set, so waypoint 0 is used.
        int waypointIndex = Mathf.Max(currentWaypoint, 0);
        Vector3 target = waypoints[waypointIndex].transform.position;
        // Turns the Default navmesh layer index into a one-bit mask; for example, layer 0 gives
        // mask 1.
        int walkMask = 1 << NavMesh.GetNavMeshLayerFromName("Default");
        NavMeshHit hit;

        // Snaps the waypoint to the nearest navmesh point within 2 units; if no point is found,
        // the raw waypoint position is returned.
        if (NavMesh.SamplePosition(target, out hit, 2f, walkMask))
        {
            return hit.position;
        }

        return target;
    }

    void OnDrawGizmosSelected()
    {
        // Draws the route when the object is selected: a segment between each pair of consecutive
        // waypoints, a line from the group to the first waypoint, and, with more than two
        // waypoints, a closing line from the last back to the first.
        for (int i = 1 ; i < waypoints.Count ; i++) 
        {
            Gizmos.DrawLine(waypoints[i - 1].transform.position, waypoints[i].transform.position);
        }
        if (waypoints.Count > 1)
        {
            Gizmos.DrawLine(transform.position, waypoints[0].transform.position);
        }
        if (waypoints.Count > 2)
        {
            Gizmos.DrawLine(waypoints[waypoints.Count - 1].transform.position, waypoints[0].transform.position);
        }
    }

    void OnDrawGizmos()
    {
        // Always marks the group position with a small cube and an arrow along its forward axis,
        // even when the object is not selected.
        float cubeSize = 0.25f;
        Vector3 cubeSizeVector3 = new Vector3(cubeSize, cubeSize, cubeSize);
        Gizmos.DrawCube(transform.position, cubeSizeVector3);
        Util.DrawArrow(transform.position, transform.forward, 1.0f);
    }
}
