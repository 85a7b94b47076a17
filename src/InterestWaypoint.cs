/*
 * A waypoint for villager idling: it draws its stand area in the editor and hands out random stand
 * positions within standRange of itself.
 */
using UnityEngine;

public class InterestWaypoint : Waypoint
{
    public float standRange = 1;
    public Villager.IdleActivity npcAction;  
    public override void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        if (!isRegistered)
        {
            Gizmos.color = Color.yellow * Color.black;
        }
        Gizmos.DrawSphere(transform.position, 0.25f);
        Gizmos.DrawWireSphere(transform.position, standRange);
        Gizmos.color = Color.white;
        Util.DrawArrow(transform.position, transform.forward, Color.white, 0.25f, 30);
        DrawName();
    }
    
    public override Vector3 GetPosition(Vector3 currentPosition)
    {
        // currentPosition is ignored. With standRange 1, a sample of (0.5, -0.2) puts the villager
        // 0.5 along x and 0.2 back along z, at the waypoint's height.
        Vector2 randomCircle = Random.insideUnitCircle * standRange;
        Vector3 position = transform.position + new Vector3(randomCircle.x, 0, randomCircle.y);
        return position;
    }
}
