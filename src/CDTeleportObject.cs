/*
 * Moves one object onto another object's position and rotation, then sends OnTeleport to its NPC
 * children and to the object itself before firing the next action. The object is looked up by
 * scene name first and then by NPC name, and the name "Pier" always resolves to the player.
 */
using System.Collections.Generic;
using UnityEngine;

// Teleport object to location or other object

public class CDTeleportObject:TSBaseScript
{
    public string objectToMove=string.Empty;
    public string moveToObjectInScene=string.Empty;

   		public override void FireAction()
		{
			
			GameObject  moveObj = UnityEngine.GameObject.Find (objectToMove);
			
			if(moveObj ==null)    //check if something was found...look for npc
				{
					NPC npcAsset=  CharactersController.GetNPCByName(objectToMove);
					if ( npcAsset!=null){
						moveObj=npcAsset.gameObject;
					}	
				
				
				}
				
			GameObject  moveToObj;		
			moveToObj = UnityEngine.GameObject.Find (moveToObjectInScene);
			
				
			//get player if must
			if     (objectToMove =="Pier")
			{
				moveObj =Singleton<CharactersController>.Instance.player.gameObject;
			}
			
			
			if (moveObj==null)
			{
				UnityEngine.Debug.LogWarning ("unable to find objectToMove and/or moveToObject  in scene");
				FireNext();
				return;
			}	
			
			// An empty moveToObjectInScene is allowed: nothing is moved, but OnTeleport is still
			// sent.
			if (moveToObj == null && string.IsNullOrEmpty(moveToObjectInScene) == false)
			{
				UnityEngine.Debug.LogWarning ("unable to find moveToObject in scene");
				FireNext();
				return;
			}
			
			
			//okay, continue
			
			if (moveToObj != null)
			{
			    moveObj.transform.position= moveToObj.transform.position;
			    moveObj.transform.rotation= moveToObj.transform.rotation;
			}
			
			//notify any attached NPC scripts
			List<NPC> listWithNPCs=new System.Collections.Generic.List <NPC>(    moveObj.GetComponentsInChildren<NPC>()   );
			
			if (listWithNPCs != null   &&   listWithNPCs.Count >0)
			{
				listWithNPCs.ForEach(goTo => goTo.SendMessage ("OnTeleport"));  
			} 
				
			moveObj.SendMessage ("OnTeleport", SendMessageOptions.DontRequireReceiver);

			FireNext();

		}

}
