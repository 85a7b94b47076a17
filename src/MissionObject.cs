/*
 * Registers a scene object with MissionObjectsManager under the identifier level_name, then
 * applies the active state and teleport target the manager holds for it. SetState changes the
 * active state at runtime, and when it hides the object it posts a notification to drop any
 * current interaction.
 */
using UnityEngine;

public class MissionObject : MonoBehaviour
{
    public string ObjectIdentifier
    {
        get;
        protected set;
    }
	
	public string teleportToName;
	
	TeleportOnSceneEnterBehaviour teleportBehaviour;
	
	protected virtual void Start()
	{
		ObjectIdentifier = string.Format("{0}_{1}", LevelLoader.LoadedLevelName, name);
		MissionObjectsManager.RegisterObject(this);
		
		bool state = MissionObjectsManager.GetObjectState (this);
		gameObject.SetActive (state);
		
		// A teleport happens only if a TeleportOnSceneEnterBehaviour is present and the name is
		// non-empty.
		teleportToName = MissionObjectsManager.GetObjectTeleportTo (this);
		teleportBehaviour = GetComponent<TeleportOnSceneEnterBehaviour> ();
		if( teleportBehaviour != null ) 
		{
			if(!string.IsNullOrEmpty (teleportToName))
			{
				teleportBehaviour.Teleport (this, teleportToName);
			}
		}
	}
	
	protected virtual void OnDestroy()
	{
		MissionObjectsManager.UnRegisterObject(this);
	}
	
	public virtual void SetState(bool state)
	{
		gameObject.SetActive (state);
		if(!state)
		{
			// Remove the current interaction
			NotificationCenter.PostNotification ("NotificationRemoveInteractionPossiblity",this);	
		}
	}
}
