/*
 * A trigger volume that reports to its owning NPC any entering collider whose name equals
 * targetName, by passing that object's Character to OnPatrolTargetSpotted. It skips the report
 * when the collider is the player's own object, the target name is "Pier" and the player's
 * invisible cheat check passes.
 */
using UnityEngine;

public class PatrolCollider : MonoBehaviour
{
    public NPC owner;
    public string targetName;

    void Start()
    {
        if (owner == null)
        {
            Debug.LogError("No owner has been set for PatrolCollider!");
        }
    }
	
	void OnTriggerEnter (Collider other)
    {
        if (other.name == targetName)
        {
            Player player = Singleton<CharactersController>.Instance.player;
            if (other.gameObject == player.gameObject && targetName == "Pier" && player.CheckInvisibleCheat())
            {
                return;
            }

            Character character = other.GetComponent<Character>();
            owner.OnPatrolTargetSpotted(character);
        }
	}
}
