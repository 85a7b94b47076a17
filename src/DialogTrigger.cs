/*
 * Starts a dialogue while the player is inside this object's trigger collider, either on entry
 * when talkAutomatically is set or on a NotificationUseInput notification. A title is picked at
 * random from possibleTitles and posted in NotificationShowDialog. Controls are then disabled and
 * the static PlayerMotionScript.isInDialog flag is set, and a later NotificationDialogDone turns
 * controls back on. Entering and leaving the trigger post notifications that add or remove an
 * interaction prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DialogTrigger : MonoBehaviour
{
    public List<string> possibleTitles = new List<string>();
    public bool talkAutomatically;
    public string POI_Identifier = string.Empty;
    public bool triggerOnce = false;

    /// <summary>
    /// isTalking blocks a second dialogue until NotificationDialogDone arrives; with triggerOnce,
    /// isTriggered blocks every dialogue after the first.
    /// </summary>
    bool isInRange = false;
    bool isTalking = false;
    bool isTriggered = false;

	void Start () {
        NotificationCenter.AddObserver(this, "NotificationUseInput", OnTalkToPerson);
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnTalkToPerson);
        NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
        // Withdraws any interaction prompt this trigger may have posted.
        NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this);
    }

    void OnTriggerEnter(Collider col) 
    {
        if (Singleton<CharactersController>.Instance.player != null &&
            col.gameObject == Singleton<CharactersController>.Instance.player.gameObject)
        {
            isInRange = true;
            if (talkAutomatically)
            {
                OnTalkToPerson(null);
            }
            else
            {
                NotificationCenter.PostNotification("NotificationAddInteractionPossiblity", this);
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (Singleton<CharactersController>.Instance.player != null &&
            col.gameObject == Singleton<CharactersController>.Instance.player.gameObject)
        {
            isInRange = false;
            NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this);
        }
    }

    void OnTalkToPerson(Notification notification)
    {
        if (!isInRange || isTalking) return;
        if (triggerOnce && isTriggered) return;
        // Set below, this static flag blocks dialogue from every trigger while one dialogue is
        // open.
        if(PlayerMotionScript.isInDialog) return;

        if (possibleTitles.Count == 0) return;

        isTriggered = true;
        // The int overload excludes the maximum, so with two titles this yields 0 or 1.
        int randomChoice = UnityEngine.Random.Range(0, possibleTitles.Count);
        string title = possibleTitles[randomChoice];

        // Subscribed only for this dialogue, and removed again in OnDialogDone.
        NotificationCenter.AddObserver(this, "NotificationDialogDone", OnDialogDone);
        isTalking = true;
        Singleton<GameState>.Instance.EnableControls = false;

        System.Collections.Hashtable hashtable = new Hashtable();
        hashtable[0] = title;
        NotificationCenter.PostNotification("NotificationShowDialog", this, hashtable);

        PlayerMotionScript.isInDialog = true;
        
        // Records the POI as found the first time this trigger starts a dialogue.
        if(!string.IsNullOrEmpty(POI_Identifier) && !PlayerValues.IsPOIFound(POI_Identifier))
        {
            PlayerValues.StorePOIFound(POI_Identifier);
        }
    }

    void OnDialogDone(Notification notification)
    {
        NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
        isTalking = false;
        Singleton<GameState>.Instance.EnableControls = true;
    }
}
