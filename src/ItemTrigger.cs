/*
 * Lets an item be picked up while the object named by triggerObjectName is inside its trigger,
 * either when a use-input notification arrives or, with pickupAutomatically, on its own. Entering
 * and leaving post add and remove interaction notifications, and objectInTrigger records presence
 * between them. A pickup plays audio and particles, completes an attached mission objective,
 * notifies a parent ItemTriggerNotificater and destroys the object. After that, isDestroyed stops
 * every callback.
 */
using UnityEngine;


public class ItemTrigger : MonoBehaviour {
	public string triggerObjectName = "Pier";
	
	private bool isDestroyed = false;
	private bool objectInTrigger = false;
	
//	particles
	public bool removeAndCompleteOnPickup = true;
	public GameObject pickupParticlesPrefab;
	public ParticleSystem pickupParticlesInstance;
	
	public bool pickupAutomatically = false;
	
//	audio
	public string pickupAudioEffect = "ObjectsPickup";

    void Awake()
    {
        // The component starts disabled, so the use-input observer isn't registered until another
        // script enables it. Automatic pickup also waits for enabled.
        enabled = false;
    }

	void OnEnable(){
		NotificationCenter.AddObserver(this, "NotificationUseInput", OnUseButtonPressed);
	}
	
	void OnDisable(){
		NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnUseButtonPressed);
		NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this, null);
	}
	
	void OnDestroy(){
		NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnUseButtonPressed);
		NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this, null);
	}
	
	
	void OnTriggerEnter(Collider other)
    {
		// Destroy only takes effect at the end of the frame, so this flag stops callbacks that
		// still arrive in the meantime from repeating the pickup.
		if(isDestroyed)
			return;
		
		if(other.name != triggerObjectName)
			return;
			
		objectInTrigger = true;
		if(pickupAutomatically && enabled)
		{
			OnUseButtonPressed(null);
		}
		else
		{
			NotificationCenter.PostNotification("NotificationAddInteractionPossiblity", this, null);
		}
	}
	
    void OnTriggerStay(Collider other)
    {
		if(isDestroyed)
			return;
		
		// Only automatic pickup checks again on each physics step. An item that gets enabled while
		// the object is already inside is still taken, without the object having to leave and
		// re-enter.
		if(pickupAutomatically)
		{
			if(other.name != triggerObjectName)
				return;
				
			objectInTrigger = true;
			if(enabled)
			{
				OnUseButtonPressed(null);
			}
			
		}
	}
	
	void OnTriggerExit(Collider other)
    {
		if(isDestroyed)
			return;
		
		if(other.name != triggerObjectName)
			return;
			
		objectInTrigger = false;
		NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this, null);
	}
	
	void OnUseButtonPressed(Notification notification)
    {
		if(isDestroyed)
			return;
		
		// When removeAndCompleteOnPickup is false, a use press does nothing at all.
		if(objectInTrigger && removeAndCompleteOnPickup)
		{
		    AudioController.Play(pickupAudioEffect);
			
			if(pickupParticlesPrefab != null)
			{
                var effect = Instantiate(pickupParticlesPrefab) as GameObject;
                
				effect.transform.position = transform.position + Vector3.up * 0.3f;
			}
			
			if(pickupParticlesInstance!=null)
			{
				pickupParticlesInstance.Play();
			}
			
			MissionObjectDataSaver thisObjectData = GetComponent<MissionObjectDataSaver>();
			if(thisObjectData != null)
			{
				thisObjectData.CompleteObjective();
			}
			
			// Only a parent can carry the notificater; a trigger at the scene root has none.
			ItemTriggerNotificater itemTriggerNotificater = transform.parent != null ? transform.parent.GetComponent<ItemTriggerNotificater>() : null;
			if(itemTriggerNotificater != null)
			{
				itemTriggerNotificater.PostItemTriggerNotification();
			}
			
			RemoveObject();
		}
	}
	
	public void RemoveObject()
	{
		isDestroyed = true;
		
		Destroy(gameObject);
	}
}
