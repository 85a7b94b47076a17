/*
 * A scene-wide registry of Waypoints, reached through static wrappers that do nothing or return
 * null when no singleton instance exists. Adding a waypoint not yet listed, or removing one that
 * is, posts NotificationWaypointsUpdated, while duplicates and unknown waypoints change nothing.
 * Start precomputes, through Pathfinder, a path from each listed waypoint to every other
 * InterestWaypoint and stores it in the source's pathsToWaypoints. Queries return a random
 * waypoint, the nearest one, those within a radius, or a random InterestWaypoint reachable over
 * neighbour links.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointsController : Singleton<WaypointsController>
{
    public List<Waypoint> waypoints = new List<Waypoint>();
    public const string NotificationWaypointsUpdated = "NotificationWaypointsUpdated";

    public static void RegisterWaypoint(Waypoint wp)
    {
        if (Singleton<WaypointsController>.Instance != null)
        {
            Singleton<WaypointsController>.Instance.RegisterWaypointToController(wp);
        }
    }

    public static void UnRegisterWaypoint(Waypoint wp)
    {
        if (Singleton<WaypointsController>.Instance != null)
        {
            Singleton<WaypointsController>.Instance.UnRegisterWaypointFromController(wp);
        }
    }

    public static Waypoint GetRandomInterestpoint(Waypoint exclude)
    {
        if (Singleton<WaypointsController>.Instance != null)
        {
            return Singleton<WaypointsController>.Instance.GetRandomInterestpointFromController(exclude);
        }

        return null;
    }

    public static Waypoint GetRandomWaypoint()
    {
        if (Singleton<WaypointsController>.Instance != null)
        {
            return Singleton<WaypointsController>.Instance.GetRandomWaypointFromController();
        }

        return null;
    }

    public static Waypoint GetClosestWaypoint(Vector3 position)
    {
        if (Singleton<WaypointsController>.Instance != null)
        {
            return Singleton<WaypointsController>.Instance.GetClosestWaypointFromController(position);
        }

        return null;
    }

    public void RegisterWaypointToController(Waypoint wp)
    {
        // A waypoint already present is ignored and posts nothing.
        if (!this.waypoints.Contains(wp))
        {
            NotificationCenter.PostNotification(NotificationWaypointsUpdated, this);

            this.waypoints.Add(wp);
        }
    }

    public void UnRegisterWaypointFromController(Waypoint wp)
    {
        if (this.waypoints.Contains(wp))
        {
            NotificationCenter.PostNotification(NotificationWaypointsUpdated, this);

            this.waypoints.Remove(wp);
        }
    }

    /// <summary>
    /// exclude is also the search origin, so it must be non-null, and it is then removed from the
    /// candidates. Matching uses the exact type, so subclasses of InterestWaypoint are not chosen
    /// and disabled components are skipped. Returns null when nothing qualifies.
    /// </summary>
    public Waypoint GetRandomInterestpointFromController(Waypoint exclude)
    {
        List<Waypoint> reachablewaypoints = this.GetReachableWaypoints(exclude, null);

        var filteredpoints = new List<Waypoint>();

        for(int i = 0 ; i < reachablewaypoints.Count; i++)
        {
            if (reachablewaypoints[i].enabled && reachablewaypoints[i].GetType() == typeof(InterestWaypoint))
            {
                filteredpoints.Add(reachablewaypoints[i]);
            }
        }

        filteredpoints.Remove(exclude);

        if (filteredpoints.Count > 0)
        {
            return filteredpoints[Random.Range(0, filteredpoints.Count)];
        }

        return null;
    }

    private List<Waypoint> GetReachableWaypoints(Waypoint origin, List<Waypoint> allWaypoints = null)
    {
        if (allWaypoints == null)
        {
            allWaypoints = new List<Waypoint>();
        }

        // Depth-first walk over neighbour links in which the shared list doubles as the visited
        // set, so cycles end. With A linked to B and back, A is added, B is entered and added, and
        // A is then skipped as already present. Contains is linear, so cost grows with the square
        // of the reachable count.
        allWaypoints.Add(origin);

        foreach (var neighbour in origin.neighbours)
        {
            // Missing and unregistered neighbours block the route, but the origin itself is added
            // even if unregistered.
            if (neighbour == null || !neighbour.isRegistered)
            {
                continue;
            }
            if (!allWaypoints.Contains(neighbour))
            {
                GetReachableWaypoints(neighbour, allWaypoints);
            }
        }

        return allWaypoints;
    }

    public Waypoint GetRandomWaypointFromController()
    {
        if (this.waypoints.Count > 0)
        {
            // Random.Range with int bounds excludes the upper one, so the index stays in range; an
            // empty list yields null.
            return this.waypoints[Random.Range(0, this.waypoints.Count)];
        }

        return null;
    }

    public Waypoint GetClosestWaypointFromController(Vector3 position)
    {
        // Comparing squared distances keeps the order without square roots. Ties keep the earlier
        // waypoint, and an empty list returns null.
        float distance = Mathf.Infinity;
        Waypoint closestWaypoint = null;

        foreach (var waypoint in this.waypoints)
        {
            float sqrMagnitude = (waypoint.transform.position - position).sqrMagnitude;
            if (sqrMagnitude < distance)
            {
                distance = sqrMagnitude;
                closestWaypoint = waypoint;
            }
        }

        return closestWaypoint;
    }

    //Used to precalculate all paths in advance
    void Start()
    {
        // Only waypoints already listed when this Start runs get paths. Exact type matching
        // selects InterestWaypoints, and no waypoint gets a path to itself.
        var interestpoints = waypoints.FindAll (x => x.GetType () == typeof (InterestWaypoint));
        foreach (var waypoint in waypoints) {
            foreach (var interestpoint in interestpoints) {
                if (interestpoint == waypoint)
                    continue;

                // A failure for one pair is logged and leaves that pair without an entry, while
                // the loops go on with the remaining pairs.
                try
                {
                    var result = Pathfinder.GetPath(waypoint, interestpoint);

                    //Dont add same paths
                    if (!waypoint.pathsToWaypoints.ContainsKey(interestpoint)) {
                        waypoint.pathsToWaypoints.Add(interestpoint, result);
                    }
                }
                catch
                {
                    Debug.LogError("Unable to walk from " + waypoint.name + " to " + interestpoint.name + "! Check waypoint neighbours!");
                }
            }
        }
    }

    public List<Waypoint> GetWaypointsInRange(Vector3 position, float maxDistance)
    {
        var waypoints = new List<Waypoint>();

        // Squared comparison with strict less-than: for maxDistance 3 the limit is 9, so a
        // waypoint exactly 3 away is left out. The local list shadows the field, which is why the
        // source is read as this.waypoints.
        float sqrMaxDistance = maxDistance * maxDistance;

        for (int i = 0; i < this.waypoints.Count; i++)
        {
            if ((this.waypoints[i].transform.position - position).sqrMagnitude < sqrMaxDistance)
            {
                waypoints.Add(this.waypoints[i]);
            }
        }

        return waypoints;
    }
}
