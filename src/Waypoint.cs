/*
 * A node in the waypoint graph that registers itself with WaypointsController while PlayerValues
 * reports it enabled. Start subscribes to NotificationOnToggleWaypoint and applies the current
 * state at once. Each toggle re-reads the flag, keyed by the loaded level name and object name,
 * and isRegistered mirrors the result so the reachability search in WaypointsController can stop
 * at disabled nodes. Soldier-path waypoints stay out of the registry. Neighbours are directed
 * links drawn as gizmos, and GetPosition turns the node into a randomized target on one of its two
 * sides.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Object/Waypoint")]
public class Waypoint : MonoBehaviour {
    public bool isSoldierPath = false;
    /// <summary>
    /// Outgoing links only, so a link back needs an entry on the other waypoint. Null entries are
    /// skipped by drawing and by the reachability search.
    /// </summary>
    public List<Waypoint> neighbours = new List<Waypoint>();
    /// <summary>
    /// Filled by WaypointsController.Start with a path to each InterestWaypoint, keyed by that
    /// target.
    /// </summary>
    public Dictionary<Waypoint, List<Waypoint>> pathsToWaypoints = new Dictionary<Waypoint, List<Waypoint>>();
    [HideInInspector]
    public bool isRegistered = true;

    protected void Start()
    {
        NotificationCenter.AddObserver(this, "NotificationOnToggleWaypoint", OnWaypointToggled);

        // Passing null applies the stored enabled state immediately; the handler ignores its
        // argument.
        OnWaypointToggled(null);
    }

    private void OnWaypointToggled(Notification notification)
    {
        // Soldier-path waypoints never touch the registry and keep isRegistered at its default of
        // true.
        if (this.isSoldierPath)
        {
            return;
        }

        var identifier = this.GetWaypointIdentifier();

        if (PlayerValues.IsWaypointEnabled(identifier))
        {
            WaypointsController.RegisterWaypoint(this);
            this.isRegistered = true;
        }
        else
        {
            WaypointsController.UnRegisterWaypoint(this);
            this.isRegistered = false;
        }
    }

    public string GetWaypointIdentifier()
    {
        // A level named "Town" and an object named "Gate" give "Town;Gate", so objects with the
        // same name in different levels get separate flags.
        return LevelLoader.LoadedLevelName + ";" + gameObject.name;
    }

    protected void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationOnToggleWaypoint", this.OnWaypointToggled);

        if (!this.isSoldierPath)
        {
            WaypointsController.UnRegisterWaypoint(this);
        }
    }

    public virtual void OnDrawGizmos()
    {
        // right and left sides
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position + transform.right, 0.05f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position + -transform.right, 0.05f);

        if (this.isSoldierPath)
        {
            Gizmos.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        else
        {
            Gizmos.color = Color.white;
        }

        if (!this.isRegistered)
        {
            Gizmos.color = Color.black;
        }

        Gizmos.DrawSphere(transform.position, 0.25f);

        DrawName();
    }

    protected void DrawName()
    {
    }

    public void OnDrawGizmosSelected()
    {
        GUI.color = Color.blue;

        foreach (var neighbour in neighbours)
        {
            if (neighbour == null)
            {
                continue;
            }

            Vector3 relativeCenterPosition = neighbour.transform.position - transform.position;
            // The sign of the dot product says whether the neighbour lies ahead along this
            // waypoint's forward axis. Ahead uses both right-side points and behind uses both
            // left-side points, matching the red and yellow spheres, while InterestWaypoints use
            // their centre.
            float scalar = Vector3.Dot(transform.forward, relativeCenterPosition);
            Vector3 startPosition = (scalar > 0) ? transform.position + transform.right : transform.position - transform.right;
            Vector3 endPosition = (scalar > 0) ? neighbour.transform.position + neighbour.transform.right : neighbour.transform.position - neighbour.transform.right;
            if (this.GetType() == typeof(InterestWaypoint))
            {
                startPosition = transform.position;
            }

            if (neighbour.GetType() == typeof(InterestWaypoint))
            {
                endPosition = neighbour.transform.position;
            }

            Util.DrawArrow(startPosition, endPosition - startPosition, Color.white, 0.25f, 30);
            Gizmos.DrawLine(startPosition, endPosition);
        }

        GUI.color = Color.white;
    }

    public virtual Vector3 GetPosition(Vector3 currentPosition)
    {
        // Same side rule, seen from the caller. With forward +z, right +x, the node at (0,0,10)
        // and currentPosition at the origin, the dot is 10, so the base is (1,0,10).
        // insideUnitCircle then shifts x and z by up to one unit and leaves y unchanged.
        Vector3 relativeCenterPosition = transform.position - currentPosition;
        float scalar = Vector3.Dot(transform.forward, relativeCenterPosition);

        Vector3 startPosition = (scalar > 0) ? transform.position + transform.right : transform.position - transform.right;

        Vector2 randomPosition = Random.insideUnitCircle;
        startPosition.x += randomPosition.x;
        startPosition.z += randomPosition.y;

        return startPosition;
    }
}
