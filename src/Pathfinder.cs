/*
 * Finds the shortest route between two waypoints with Dijkstra's algorithm over every waypoint the
 * WaypointsController holds. The cost of each neighbour link is the straight-line distance between
 * positions. Each waypoint gets a node holding its best known distance and the node it was reached
 * from, and the unvisited list is re-sorted after each relaxation round. The goal's chain of
 * previous nodes is then walked back to the start. The result runs from the first step after start
 * up to goal, and a failure gives an empty list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Pathfinder
{
    class PathNode
    {
        public PathNode previous = null;
        public Waypoint waypoint;
        /// <summary>
        /// Infinity marks a node not yet reached, and previous stays null for it.
        /// </summary>
        public float distance = float.PositiveInfinity;

        public PathNode(Waypoint waypoint, float cost)
        {
            this.waypoint = waypoint;
            this.distance = cost;
            this.previous = null;
        }

        public override string ToString()
        {
            string result = waypoint.name;
            if (previous != null)
            {
                result += ": " + previous.waypoint.name;
            }
            return result;
        }
    }

    /// <summary>
    /// Gets a list of Waypoints from the start to goal using Dijkstra's algorithm
    /// </summary>
    public static List<Waypoint> GetPath(Waypoint start, Waypoint goal)
    {
        // Store waypoints in Nodes
        List<PathNode> allNodes = new List<PathNode>();
        List<PathNode> unvisited = new List<PathNode>();
        foreach (Waypoint waypoint in WaypointsController.Instance.waypoints)
        {
            float distance = Mathf.Infinity;
            if (waypoint == start)
            {
                distance = 0;
            }
            PathNode node = new PathNode(waypoint, distance);
            allNodes.Add(node);
            unvisited.Add(node);
        }
        unvisited.Sort(delegate(PathNode a, PathNode b)
        {
            return a.distance.CompareTo(b.distance);
        });

        while (unvisited.Count > 0)
        {
            //Take node with smallest distance first
            PathNode source = unvisited[0];
            unvisited.Remove(source);
            // Links are one way: only the source's own neighbours list is followed. A source still
            // at infinity yields infinite candidates that never beat a neighbour's distance, so
            // unreachable nodes change nothing.
            foreach (Waypoint neighbour in source.waypoint.neighbours)
            {
                if (neighbour == null)
                {
                    continue;
                }
                // For example, a source at distance 3 with a neighbour 4 units away offers 7,
                // which replaces the neighbour's value only if it is lower.
                float distance = (source.distance + (source.waypoint.transform.position - neighbour.transform.position).magnitude);
                PathNode neighbourNode = allNodes.Find(x => x.waypoint == neighbour);
                if (neighbourNode == null)
                {
                    // Was not added?
                    continue;
                }
                if (distance < neighbourNode.distance)
                {
                    neighbourNode.distance = distance;
                    neighbourNode.previous = source;
                }
            }
            unvisited.Sort(delegate(PathNode a, PathNode b)
            {
                return a.distance.CompareTo(b.distance);
            });
        }
        List<Waypoint> path = new List<Waypoint>();

        // A goal outside the controller's list has no node.
        PathNode current = allNodes.Find(x => x.waypoint == goal);
        if(current == null)
        {
            Debug.LogError("Could not find path from " + start + " to " + goal + ", this is likely due to mission script disabled waypoints");
            return new List<Waypoint>();
        }
        //Get path backwards
        while (current.waypoint != start)
        {
            path.Add(current.waypoint);
            current = current.previous;
            // A null previous before reaching start means the goal was never reached, which
            // includes the case where start itself is not in the list.
            if(current == null)
            {
                Debug.LogError("Could not find path from " + start + " to " + goal + ", this is likely due to mission script disabled waypoints");
                return new List<Waypoint>();
            }
        }
        // The walk collected goal first and left out start, so reversing gives start's first step
        // through to goal. When start equals goal, the list is empty.
        path.Reverse();
      return path;
    }
}
