/*
 * When the object named by triggerObjectName enters its trigger, adds coinsAmount to the player's
 * gold, posts the currency change, plays a sound, leaves a short particle effect above the coin
 * and destroys the coin.
 */
using UnityEngine;

public class CoinPickup : MonoBehaviour {

	public const string NotificationItemPickUp = "NotificationItemPickUp";
	
	//particles
	public GameObject pickupParticle;
	
	//private
	private string triggerObjectName = "Pier";
    public int coinsAmount;
	
	void OnTriggerEnter(Collider other) {
		if(other.name != triggerObjectName)
			return;
		
		Pickup();
	}
	
	void Pickup(){

        PlayerValues.GoldCurrency += coinsAmount;
        NotificationCenter.PostNotification("NotificationCurrencyUpdated", this);
        
		AudioController.Play("LootPickup");
	
		
		// pickupParticle must carry a ParticleSystem. The effect is moved half a unit above the
		// coin and removed after one second, apart from the coin's own destruction.
		GameObject pickupParticleObj = Instantiate(pickupParticle) as GameObject;
		ParticleSystem pickupParticleSystem = pickupParticleObj.GetComponent<ParticleSystem>();
		pickupParticleSystem.Play();
		
		pickupParticleObj.transform.position = this.transform.position + new Vector3(0,0.5f,0);
		Destroy( pickupParticleObj,1);
		
		RemoveObject();
	}
	
	public void RemoveObject()
	{
		Destroy(gameObject);
	}
}
