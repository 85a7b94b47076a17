/*
 * Tracks whether the player's own GameObject is inside this trigger. When a use input notification
 * arrives while it is, runs the single callback set through SetOnUseAction, or logs a warning if
 * none is set.
 */
using UnityEngine;
using System;

public class PlayerUseRadiusInformer : MonoBehaviour
{
    private Action onUseAction;

    private bool isInsideTrigger = false;

	void Start()
    {
        NotificationCenter.AddObserver(this, "NotificationUseInput", OnUseButtonPressed);
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnUseButtonPressed);
    }
	
    void OnTriggerEnter(Collider col)
    {
        if (Singleton<CharactersController>.Instance.player == null)
        {
            return;
        }
        // Only the player's own GameObject counts; colliders on other objects, such as its
        // children, are ignored.
        if (Singleton<CharactersController>.Instance.player != null &&
            col.gameObject == Singleton<CharactersController>.Instance.player.gameObject)
        {
            isInsideTrigger = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (Singleton<CharactersController>.Instance.player == null)
        {
            return;
        }
        if (Singleton<CharactersController>.Instance.player != null &&
            col.gameObject == Singleton<CharactersController>.Instance.player.gameObject)
        {
            isInsideTrigger = false;
        }
    }

    private void OnUseButtonPressed(Notification notification)
    {
        if(isInsideTrigger)
        {
            if(onUseAction != null)
            {
                onUseAction();
            }
            else
            {
                Debug.LogWarning("Use has been pressed but no onUseAction has been set up!");
            }
        }
    }

    /// <summary>
    /// Replaces any earlier callback; TreasureChest registers its use handler here.
    /// </summary>
    public void SetOnUseAction(Action action)
    {
        onUseAction = action;
    }
}
