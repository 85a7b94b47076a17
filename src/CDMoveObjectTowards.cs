/*
 * Sends every NPC under a named mission object running toward a target object, then continues the
 * action chain with FireNext. The mission object is looked up by the loaded scene name, an
 * underscore and objectToMove. The target is the player when moveToObjectInScene equals the
 * player's name, and otherwise the scene object with that name. On an inactive or missing object
 * an error is logged, and FireNext is still called, as it is on every path.
 */
using UnityEngine;

public class CDMoveObjectTowards:TSBaseScript
{
    public string objectToMove=string.Empty;
    public string moveToObjectInScene=string.Empty;
    public bool forceMovetoTarget=false;
	public bool continuouslyWalkToTarget = false;
	public bool alwaysGetToEnd = false;

   		public override void FireAction()
		{
			
			string scene = LevelLoader.LoadedLevelName;
			
			MissionObject missionObjectToMove = MissionObjectsManager.GetObject(scene + "_" + objectToMove);
			if (null !=missionObjectToMove &&  !missionObjectToMove.gameObject.activeSelf)
			{
				UnityEngine.Debug.LogError("The object to be moved is inactive!");
				FireNext();
				return;
			}

			GameObject  targetObj;
			if(moveToObjectInScene == Singleton<CharactersController>.Instance.player.name)
			{
				targetObj =Singleton<CharactersController>.Instance.player.gameObject;
			}else{
				targetObj = UnityEngine.GameObject.Find (moveToObjectInScene);
			}
			
			if (missionObjectToMove==null || targetObj==null)
			{
				UnityEngine.Debug.LogError ("unable to find objectToMove and/or moveToObjectInScene");
				FireNext();
				return;
			}
			
			NPC[] NPCs = missionObjectToMove.GetComponentsInChildren<NPC>();
			
			if (NPCs==null)
			{
				UnityEngine.Debug.LogError ("The object to move is not an NPC, so it cannot be informed to start moving!");
				FireNext();
				return;
			}
			
			foreach (NPC n in NPCs)
			{
				//Samples the target to a valid position on a walkable surface.
                int walkableLayer = (1 << NavMesh.GetNavMeshLayerFromName("Default"));
                NavMeshHit hit;
                // Snaps the target onto the Default navmesh layer within 3 units, and uses the raw
                // target position if no point is found there. Each NPC gets its own random second
                // argument in the range 0 to 0.5.
                if (NavMesh.SamplePosition(targetObj.transform.position, out hit, 3f, walkableLayer))
                {
                    n.RunToTarget(hit.position,UnityEngine.Random.Range(0F, 0.5F),true,forceMovetoTarget,alwaysGetToEnd);
                }else{	
					n.RunToTarget(targetObj.transform.position,UnityEngine.Random.Range(0F, 0.5F),true,forceMovetoTarget,alwaysGetToEnd);
				}
				
				if (continuouslyWalkToTarget)
				{
				 // With continuouslyWalkToTarget set, a second call follows that passes the
				 // target's Transform instead of a fixed position.
				 n.RunToTarget(targetObj.transform,UnityEngine.Random.Range(0F, 0.5F),true,forceMovetoTarget,alwaysGetToEnd);
				}
				
				
			}
			
			FireNext();

		}

}
