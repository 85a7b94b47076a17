/*
 * Pulses the pickup's _Power shader value. When something with a PlayerMotionScript enters its
 * trigger, it equips armour and sets the sword state from whether that player was already armed.
 */
using UnityEngine;

public class SwordPickup : MonoBehaviour
{
    public void Update()
    {
        // (sin + 1) × 0.25 swings between 0 and 0.5, with a period of about 6.28 seconds.
        renderer.material.SetFloat("_Power", (Mathf.Sin(Time.time) + 1) * 0.25f);
    }
    
    public void OnTriggerEnter(Collider other)
    {
        PlayerMotionScript script = other.GetComponent<PlayerMotionScript>();
        if (script != null)
        {
            PlayerValues.IsArmorEquipped = true;
            bool wasArmed = script.IsArmed();
            PlayerValues.IsSwordFound = !wasArmed;
            PlayerValues.AttemptToSelectSword(true);
            script.SetWeapon(!wasArmed, false);
            script.EnableSword(!wasArmed);
        }
    }
}
