/*
 * Lets an NPC start a random casual conversation with the player. This happens when the player is
 * inside its trigger and presses use, or on entry when the NPC is set to talk automatically. Start
 * resolves the owner and subscribes to category-update and use-input notifications. Each category
 * update recomputes whether any titles survive filtering and stores the answer in the owner's
 * casualTalkTo flag. Starting a talk posts a show-dialog notification, freezes the NavMeshAgent
 * and disables controls; the dialog-done notification restores the agent, and a coroutine
 * re-enables controls once the camera leaves dialog mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConversationObject : MonoBehaviour
{
    public SOCasualConversations.ConversationGroup conversationGroup;

    [HideInInspector]
    public bool isInRange = false;
    public NPC owner = null;
    public bool talkAutomatically = false;

    private SOCasualConversations conversationData = null;

    /// <summary>
    /// Blocks a second conversation from starting; it stays true from the start of a talk until the
    /// camera has left dialog mode, not merely until the dialog ends.
    /// </summary>
    private bool isTalking = false;
    /// <summary>
    /// Agent speed saved when a talk begins and written back in OnDialogDone.
    /// </summary>
    private float previousSpeed = 0.0f;


    void Start()
    {
        if (owner == null)
        {
            owner = this.GetComponent<NPC>();
        }

        conversationData = SOCasualConversations.Instance;

        // Listening to changes in casual conversations
        NotificationCenter.AddObserver(this, "NotificationAllowedCategoriesUpdated", OnCategoriesUpdated);

        // Listening to inputs
        NotificationCenter.AddObserver(this, "NotificationUseInput", OnTalkToPerson);

        // Runs once at start so owner.casualTalkTo reflects the current allowed categories before
        // any update notification arrives.
        OnCategoriesUpdated(null);
    }


    private void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationAllowedCategoriesUpdated", OnCategoriesUpdated);
        NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnTalkToPerson);
        // OnDialogDone normally removes this observer; removing it here as well covers an object
        // destroyed mid-conversation.
        NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
    }


    //*************************************************************************
    //   Target hover logic
    //*************************************************************************
    private void OnTriggerEnter(Collider col)
    {
        // If player
        if (CharactersController.Instance.player != null && col.gameObject == CharactersController.Instance.player.gameObject)
        {
            isInRange = true;

            if (talkAutomatically)
            {
                // Auto-talk starts the conversation right on entry, which is why the prompt below
                // is offered for casual talk only when this is off.
                OnTalkToPerson(null);
            }

            if (owner.mainTalkTo || (owner.casualTalkTo && !talkAutomatically))
            {
                NotificationCenter.PostNotification("NotificationAddInteractionPossiblity", this);
            }
        } 
    }


    private void OnTriggerExit(Collider col)
    {
        // If player
        if (CharactersController.Instance.player != null && col.gameObject == CharactersController.Instance.player.gameObject)
        {
            isInRange = false;
            NotificationCenter.PostNotification("NotificationRemoveInteractionPossiblity", this);
        }
    }


    private void OnCategoriesUpdated(Notification notification)
    {
        List<string> titles = conversationData.GetAllowedConversations(conversationGroup);

        titles = FilterGenericVillagerTitles(titles);

        bool hasDialog = titles.Count > 0 ? true : false;

        if (owner != null)
        {
            owner.casualTalkTo = hasDialog;
        }
        else
        {
            Debug.LogError("Conversationobject: Owner is not set!");
        }
    }


    private void OnTalkToPerson(Notification notification)
    {
        // Every instance receives the shared use-input notification, so these checks let only an
        // in-range, idle NPC with casual but no main talk respond.
        if (!isInRange || isTalking)
            return;

        // We don't want the conversation to start for characters that have main quest conversations
        if (owner.mainTalkTo || !owner.casualTalkTo)
            return;

        if (PlayerMotionScript.isInDialog)
            return;

        List<string> titles = conversationData.GetAllowedConversations(conversationGroup);

        titles = FilterGenericVillagerTitles(titles);

        if (titles.Count == 0)
            return;

        isTalking = true;

        // Random.Range with ints excludes the upper bound, so with 3 titles id is 0, 1 or 2.
        int id = Random.Range(0, titles.Count);
        string title = titles[id];

        // Subscribed only for the length of this conversation, so dialog-done notifications that
        // arrive while idle are ignored.
        NotificationCenter.AddObserver(this, "NotificationDialogDone", OnDialogDone);
        Singleton<GameState>.Instance.EnableControls = false;

        Hashtable parameters = new Hashtable();
        parameters[0] = title;

        NotificationCenter.PostNotification("NotificationShowDialog", owner, parameters);

        // Saving previous speed in case it is higher than 0
        NavMeshAgent agent = owner.GetComponent<NavMeshAgent>();

        if (agent == null)
        {
            // Falls back to the first NavMeshAgent under this object's parent when the owner has
            // none; transform.parent must exist in that case.
            agent = transform.parent.GetComponentInChildren<NavMeshAgent>();
        }

        if (agent != null)
        {
            previousSpeed = agent.speed;

            // Zero speed plus disabled position and rotation updates hold the NPC still while the
            // dialog plays.
            agent.speed = 0.0f;
            agent.updatePosition = false;
            agent.updateRotation = false;
        }

        PlayerMotionScript.isInDialog = true;
    }


    private List<string> FilterGenericVillagerTitles(List<string> possibleTitles)
    {
        Villager villager = owner as Villager;

        if (villager != null && villager.villagerType != VillagerType.MainCharacter)
        {
            string filter = villager.GetConversationFilter();

            if (!string.IsNullOrEmpty(filter))
            {
                // Contains is a case-sensitive ordinal substring test: filter "abc" keeps
                // "x_abc_1" and drops "x_def_1". An empty result leaves the NPC with nothing to
                // say.
                possibleTitles = possibleTitles.Where(t => t.Contains(filter)).ToList();
            }
        }

        return possibleTitles;
    }


    private void OnDialogDone(Notification notification)
    {
        NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);

        // Restoring speed
        NavMeshAgent agent = owner.GetComponent<NavMeshAgent>();

        if (agent == null)
        {
            agent = transform.parent.GetComponentInChildren<NavMeshAgent>();
        }

        if (agent != null)
        {
            agent.speed = previousSpeed;
            agent.updatePosition = true;
            agent.updateRotation = true;
        }

        StartCoroutine(WaitForcameraTransition());
    }


    IEnumerator WaitForcameraTransition()
    {
        PlayerCamera camera = CharactersController.Instance.playerCamera;

        // Polled once per frame; controls stay disabled and isTalking stays true until the
        // camera's dialog transition finishes.
        while(camera.isInDialog)
        {
            yield return null;
        }

        isTalking = false;
        Singleton<GameState>.Instance.EnableControls = true;
    }
}
