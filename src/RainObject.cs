/*
 * Shows or hides rain depending on PlayerValues.IsRaining. It plays or stops an attached particle
 * system, or toggles the whole GameObject when there is none, and starts or stops the rain sound.
 * It syncs once at Start and again on each rain-state notification.
 */
using UnityEngine;
/**
 * Simple script that enables the sent object if its raining
 * else this object will be disabled
 * 
 * */
public class RainObject : MonoBehaviour
{
    public const string NotificationOnRainStateChanged = "NotificationOnRainStateChanged";
    void Start()
    {
        // Called directly with null so the current rain state is applied before any notification
        // arrives.
        OnRainStateChanged(null);
        NotificationCenter.AddObserver(this, RainObject.NotificationOnRainStateChanged, OnRainStateChanged);
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, RainObject.NotificationOnRainStateChanged, OnRainStateChanged);
    }

    void OnRainStateChanged(Notification notification)
    {
        if (PlayerValues.IsRaining)
        {
            if (particleSystem != null)
            {
                particleSystem.Play();
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            if (particleSystem != null)
            {
                particleSystem.Stop();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        if (PlayerValues.IsRaining)
        {
            AudioController.Play("RainSoft");
        }
        else
        {
            AudioController.Stop("RainSoft", 1.5f);
        }
    }
}
