/*
 * Scene-wide registry of NPCs, the player and the Wyerd, reached through
 * Singleton<CharactersController>. The static methods forward to the instance and return null when
 * there is none, except GetNPCsByName, which returns an empty list. Registration and removal go
 * through RegisterNpc and UnRegisterNpc, and removal fires NpcUnregistered. Attacking NPCs are
 * tracked in a separate list. GetEnemyInViewRangeFromController combines the registry, each
 * candidate's EnemyCount and distances to pick a target for an NPC or for a bare position.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Scripts/Character/CharacterController")]
public class CharactersController : Singleton<CharactersController>
{
    public delegate void NpcUnregisteredDelegate(NPC npc);
    /// <summary>
    /// The empty default handler lets UnRegisterNpcFromController invoke this without checking for
    /// null.
    /// </summary>
    public NpcUnregisteredDelegate NpcUnregistered = delegate(NPC npc) { };
    public Player player;
    public Wyerd wyerd;
    public PlayerCamera playerCamera;
    public Transform playerCameraTarget;

    public List<NPC> npcs = new List<NPC>();
    /// <summary>
    /// Holds no duplicates, and dead NPCs are never added; see SetNPCAttackingFromController.
    /// </summary>
    private List<NPC> attackingNPCs = new List<NPC>();

    public static void RegisterNpc(NPC npc)
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            Singleton<CharactersController>.Instance.RegisterNpcToController(npc);
        }
    }

    public static void UnRegisterNpc(NPC npc)
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            Singleton<CharactersController>.Instance.UnRegisterNpcFromController(npc);
        }
    }

    public static void SetNPCAttacking(NPC npc, bool isAttacking)
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            Singleton<CharactersController>.Instance.SetNPCAttackingFromController(npc, isAttacking);
        }
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by callers affect the registry.
    /// </summary>
    public static List<NPC> GetAttackingNPCs()
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            return Singleton<CharactersController>.Instance.GetAttackingNPCsFromController();
        }

        return null;
    }

    public static List<NPC> GetAll()
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            return Singleton<CharactersController>.Instance.GetAllFromController();
        }

        return null;
    }


    public static NPC GetNPCWithId(int instanceID)
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            return Singleton<CharactersController>.Instance.GetNPCWithIdFromController(instanceID);
        }

        return null;
    }
    
    public static List<NPC> GetNPCsByName(string name)
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            return Singleton<CharactersController>.Instance.GetNPCsByNameFromController(name);
        }

	    return new List<NPC>();
    }

	public static NPC GetNPCByName(string name)
	{
		if (Singleton<CharactersController>.Instance != null)
		{
			return Singleton<CharactersController>.Instance.GetNPCByNameFromController(name);
		}
		
		return null;
	}
    
    public static Character GetEnemyInViewRange(NPC sourceNpc)
    {
        if (Singleton<CharactersController>.Instance != null)
        {
            return Singleton<CharactersController>.Instance.GetEnemyInViewRangeFromController(sourceNpc.transform.position, sourceNpc.data.viewRange, sourceNpc.isEnemy, sourceNpc);
        }
        
        return null;
    }
    
	public static Character GetEnemyInViewRange(Vector3 position, float viewRange, bool isEnemy)
	{
		if (Singleton<CharactersController>.Instance != null)
		{
			return Singleton<CharactersController>.Instance.GetEnemyInViewRangeFromController(position, viewRange, isEnemy, null);
		}

		return null;
	}
	
	public void RegisterNpcToController(NPC npc)
	{
		// No duplicate check is made, so registering twice adds the NPC twice, and Remove then
		// takes out only one entry.
		npcs.Add(npc);
	}

	public void UnRegisterNpcFromController(NPC npc)
	{
		npcs.Remove(npc);

        NpcUnregistered(npc);
	}

	public List<NPC> GetAllFromController()
	{
		return npcs;
	}
	
	public NPC GetNPCWithIdFromController(int instanceID)
	{
		foreach(NPC character in npcs)
		{
			if(character.gameObject.GetInstanceID() == instanceID)
			{
				return character;
			}
		}
		
		return null;
	}

    public NPC GetNPCByNameFromController(string name)
    {
        foreach(NPC character in npcs)
        {
            // Returns the first NPC in registration order whose PrefixName matches.
            if(character.PrefixName == name)
            {
                return character;
            }
        }
        
        return null;
    }

	public List<NPC> GetNPCsByNameFromController(string name)
	{
		List<NPC> results = new List<NPC>();

		foreach(NPC character in npcs)
		{
			if(character.PrefixName == name)
			{
				results.Add(character);
			}
		}
		
		return results;
	}

	public Character GetEnemyInViewRangeFromController(Vector3 position, float viewRange, bool isEnemy, NPC sourceNpc)
	{
		// Targets must be closer than closestDistance. A source that is searching and has found
		// the player gets 2 extra units.
		float closestDistance = viewRange;

		if(sourceNpc != null && sourceNpc.searchingPlayer && sourceNpc.playerFound)
		{
			closestDistance += 2;
		}

		Character closestCharacter = null;

		// enemyCount is the crowding threshold: a candidate needs fewer registered enemies than
		// this, so it starts at the source's current target's count, or unlimited.
		int enemyCount = int.MaxValue;

		if(sourceNpc != null && sourceNpc.enemy != null)
		{
			enemyCount = sourceNpc.enemy.EnemyCount();
		}

		//It searches for player or wyerd for creatures and the opposit for player
        bool playerLoopOk = player != null && sourceNpc != null && (sourceNpc.isEnemy);

        // The player is only checked for NPC sources marked isEnemy. Within range it is taken
        // without comparing enemy counts, and only archers narrow the range to its distance.
        if (playerLoopOk)
		{
			float distance = Vector3.Distance(player.transform.position, sourceNpc.transform.position);

			if(distance < closestDistance)
			{
				enemyCount = player.EnemyCount();

				closestCharacter = player;

				if(sourceNpc.Type == Character.CharacterType.Archer)
				{
					closestDistance = distance;
				}

			}
		}

		// The Wyerd replaces the current pick only if it is in range and less crowded.
		if(wyerd != null && sourceNpc != null && sourceNpc.isEnemy && sourceNpc != wyerd)
		{
			float distance = Vector3.Distance(wyerd.transform.position, sourceNpc.transform.position);

			if(distance < closestDistance && wyerd.EnemyCount() < enemyCount)
			{
				enemyCount = wyerd.EnemyCount();

				closestCharacter = wyerd;

				if(sourceNpc.Type == Character.CharacterType.Archer)
				{
					closestDistance = distance;
				}
			}
		}

		foreach(NPC npc in npcs)
		{
			// NPCs with attack behaviour disabled or inactive in the hierarchy are never
			// candidates.
			if(npc.disableAttackBehaviour || !npc.gameObject.activeInHierarchy) continue;

            // A candidate must be on the other side: compared with the source's isEnemy, or with
            // the isEnemy argument when there is no source. Villagers are skipped.
            bool look = (sourceNpc != null && npc.isEnemy != sourceNpc.isEnemy) || (sourceNpc == null && npc.isEnemy != isEnemy);

            if (look && !npc.IsVillager)
            {
                if(!npc.gameObject.activeSelf)
					continue;
                
                float distance = 0;
                
                if(sourceNpc != null)
                {
                    distance = Vector3.Distance(npc.transform.position, sourceNpc.transform.position);
                }
                else
                {
                    distance = Vector3.Distance(npc.transform.position, position);
                }
                
                if(distance < closestDistance)
                {
                    // Non-archers prefer the least crowded target in range; archers take the
                    // nearest. Example: with viewRange 10, a non-archer picks the player at 6 with
                    // 3 enemies, then switches to an NPC at 8 with 1 enemy. An archer would narrow
                    // the range to 6 and never reach that NPC.
                    if(npc.EnemyCount() < enemyCount || (sourceNpc != null && sourceNpc.Type == Character.CharacterType.Archer))
                    {
                        enemyCount = npc.EnemyCount();
                        closestCharacter = npc;
                        closestDistance = distance;
                    }
                }
            }
        }

		return closestCharacter;
	}

	public void SetNPCAttackingFromController(NPC npc, bool isAttacking)
	{
		// Dead NPCs are always removed, whatever the caller asked.
		if(npc.IsDead())
		{
			isAttacking = false;
		}

		if (isAttacking)
		{
			if (!attackingNPCs.Contains(npc))
			{
				attackingNPCs.Add(npc);
			}
		}
		else
		{
			attackingNPCs.Remove(npc);
		}

	}

	public List<NPC> GetAttackingNPCsFromController()
	{
		return attackingNPCs;
	}

}
