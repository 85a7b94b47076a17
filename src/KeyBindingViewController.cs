/*
 * Lets the player rebind two input slots for each action of a CotDActionSet (InControl
 * PlayerActions), shows each slot's binding as display text, and saves only on apply. Clicking a
 * slot button runs ButtonPressedRunner, which calls EnterEditMode, records the action and slot in
 * currentEditingAction and currentEditingIndex, and starts InControl listening. InControl then
 * calls OnBindingFound, OnBindingAdded or OnBindingRejected, which write the captured binding into
 * the slot or cancel, and leave edit mode. isChanged enables the apply button and makes the back
 * button ask before leaving. Choosing cancel there reloads the stored set, dropping the edits.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using InControl;
using UnityEngine;
using System.Collections.Generic;
using FENRIREX;

public class KeyBindingViewController : ViewController
{
    /// <summary>
    /// Posted by ApplySettings, with this controller as sender, after the action set has been
    /// saved.
    /// </summary>
    public const string NotificationKeyBindingsChanged = "NotificationKeyBindingsChanged";
    
    public MessagesPopupViewController messagesPopupViewController;

    public ViewController backViewController;

    /// <summary>
    /// Only its enabled flag is toggled: on in EnterEditMode, off in ExitEditMode.
    /// </summary>
    public BoxCollider editBlocker;

    /// <summary>
    /// True from EnterEditMode until ExitEditMode. ButtonPressedRunner and btn_back_OnClick ignore
    /// clicks while it is set.
    /// </summary>
    public bool isEditingKey;
    private float triggerDeadzone = 0.5f;
    /// <summary>
    /// Loaded on the first WillTransitionIn and replaced on cancel or reset. Each time it is
    /// replaced, the three listen callbacks must be registered again or edits stop being handled.
    /// </summary>
    private CotDActionSet actionSet;
    
    /// <summary>
    /// The sprite and label of the slot button being edited. EnterEditMode sets them, and
    /// OnBindingAdded and ExitEditMode use them afterwards.
    /// </summary>
    private UISprite selectedSprite;
    private UILabel selectedLabel;
    private PlayerAction currentEditingAction;

    /// <summary>
    /// 0 for the first binding slot and 1 for the second. It is -1 before the first edit and is not
    /// reset by ExitEditMode.
    /// </summary>
    private int currentEditingIndex = -1;
    /// <summary>
    /// Set when a binding is captured and cleared on apply or cancel. It drives the apply button
    /// and the save prompt on back.
    /// </summary>
    private bool isChanged;
    
    public SelectableImageButton applyButton;

    protected void Start()
    {
        this.GetComponent<UIPanel>().depth = 11;

        // Falls back to a scene search when no popup was assigned in the inspector.
        if (messagesPopupViewController == null)
        {
            messagesPopupViewController = FindObjectOfType<MessagesPopupViewController>();
        }
    }

    protected override void WillTransitionIn()
    {
        DidTransitionIn();
        isChanged = false;

        UpdateApplyButtonState();

        // The set and its callbacks are created only on the first entry; later entries reuse the
        // same set object. OnBindingFound is assigned rather than added because its bool result
        // decides whether a found binding goes on.
        if (actionSet == null)
        {
            actionSet = CotDActionSet.LoadActionSet(string.Empty);
            actionSet.ListenOptions.OnBindingAdded += OnBindingAdded;
            actionSet.ListenOptions.OnBindingFound = OnBindingFound;
            actionSet.ListenOptions.OnBindingRejected += OnBindingRejected;
        }
    }
    
    /// <summary>
    /// Rebuilds the edited action as two bindings. It reads slots 0 and 1, clears every binding,
    /// then adds both back with the edited slot swapped for the new one, so the binding InControl
    /// just added is not kept as an extra entry. The action must already hold at least two
    /// bindings. Example: action 5 holds [Mouse0, A], slot 1 is edited and B is pressed, so the
    /// result is [Mouse0, B].
    /// </summary>
    private void OnBindingAdded(PlayerAction action, BindingSource binding)
    {
        // If the binding went to some other action, nothing is rebuilt, but edit mode is still
        // left below.
        if (currentEditingAction == action)
        {
            var binding1 = action.Bindings[0];
            var binding2 = action.Bindings[1];

            action.ClearBindings();

            if (currentEditingIndex == 0)
            {
                binding1 = binding;   
            }
            else if (currentEditingIndex == 1)
            {
                binding2 = binding;   
            }

            // BoundTo is cleared so the re-added bindings are not taken as already attached to an
            // action.
            binding1.BoundTo = null;
            action.AddBinding(binding1);

            binding2.BoundTo = null;
            action.AddBinding(binding2);

            isChanged = true;
            UpdateApplyButtonState();

            // Updates the label at once from the captured binding's name, passed through the same
            // formatting the text properties use.
            selectedLabel.text = GetKeyTextLabel(binding.Name);
        }

        ExitEditMode();
    }

    /// <summary>
    /// Runs before a found binding is accepted. Escape cancels the edit for every action except
    /// PauseGame, which can take Escape as a binding. The check relies on BindingSource equality
    /// comparing the source rather than the object.
    /// </summary>
    private bool OnBindingFound(PlayerAction action, BindingSource binding)
    {
        if (binding == new KeyBindingSource(Key.Escape) && action != actionSet.PauseGame)
        {
            action.StopListeningForBinding();
            ExitEditMode();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Any rejection, whatever its type, ends listening and edit mode and leaves isChanged as it
    /// was.
    /// </summary>
    private void OnBindingRejected(PlayerAction action, BindingSource binding, BindingSourceRejectionType rejectionType)
    {
        action.StopListeningForBinding();
        ExitEditMode();
    }


    /// <summary>
    /// The clicked button must have a descendant named img_selected with a UISprite, and a UILabel
    /// in its children. Otherwise the lines below fail on a null reference.
    /// </summary>
    private void EnterEditMode(InteractableElement origin)
    {
        selectedSprite = FindChildObjectWithName<UISprite>(origin.transform, "img_selected");
        selectedLabel = origin.GetComponentInChildren<UILabel>();

        selectedSprite.gameObject.SetActive(true);
        // Colour channels are written as 0–255 values divided by 255, because Unity's Color takes
        // 0–1.
        selectedLabel.color = new Color( 218.0f / 255.0f, 187.0f / 255.0f, 60.0f / 255.0f, 1f);

        // This text is the same string GetKeyTextLabel passes through unchanged.
        selectedLabel.text = "PRESS A BUTTON";

        isEditingKey = true;
        editBlocker.enabled = true;
    }

    /// <summary>
    /// Clearing currentEditingAction stops GetBindingString from returning the prompt for this
    /// slot. ExitEditMode needs selectedSprite and selectedLabel, so it must follow an
    /// EnterEditMode.
    /// </summary>
    private void ExitEditMode()
    {
        currentEditingAction = null;
        isEditingKey = false;
        editBlocker.enabled = false;
        selectedSprite.gameObject.SetActive(false);
        selectedLabel.color = new Color( 117.0f / 255.0f, 101.0f / 255.0f, 36.0f / 255.0f, 1f);
    }

    protected override void WillTransitionOut()
    {
        base.WillTransitionOut();
    }

    
    
    /// <summary>
    /// Returns the raw binding name for slot index of the action at position actionIndex in
    /// actionSet.Actions. It gives a single space when no set is loaded, which GetKeyTextLabel
    /// leaves blank. It gives the prompt while that slot is being edited. It gives an empty string
    /// for a missing slot, which shows as UNBOUND.
    /// </summary>
    private string GetBindingString(int actionIndex, int index)
    {
        if (actionSet == null)
        {
            return " ";
        }

        var action = actionSet.Actions[actionIndex];

        if (currentEditingAction == action && currentEditingIndex == index)
        {
            return "PRESS A BUTTON"; 
        }

         // return it as unbound
        if (action.Bindings.Count <= index)
        {
            return string.Empty;
        }

        var binding = action.Bindings[index];
        var name = binding.Name;
        return name.ToString();
    }

    /// <summary>
    /// Each *_Text property returns a fixed sample string outside play mode, and otherwise the
    /// formatted slot 0 or slot 1 binding of one action position. Both buttons of a pair start the
    /// same coroutine with the same position. The slot is chosen later from the button's name.
    /// </summary>
    public string Movement_1_Text
    {
        get { return NotPlaying ? "LEFT MOUSE BUTTON" : GetKeyTextLabel(GetBindingString(3, 0)); }
    }
    public void btn_binding1_movement_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 3));
    }

    public string Movement_2_Text
    {
        get { return NotPlaying ? "LEFT STICK" : GetKeyTextLabel(GetBindingString(3, 1)); }
    }

    public void btn_binding2_movement_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 3));
    }


    public string KeyAttack_1_Text
    {
        get { return NotPlaying ? "LEFT MOUSE BUTTON" : GetKeyTextLabel(GetBindingString(5, 0)); }
    }

    public void btn_binding1_attack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 5));
    }

    public string KeyAttack_2_Text
    {
        get { return NotPlaying ? "A" : GetKeyTextLabel(GetBindingString(5, 1)); }
    }

    public void btn_binding2_attack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 5));
    }


    public string KeySpecialAttack_1_Text
    {
        get { return NotPlaying ? "RIGHT MOUSE BUTTON" : GetKeyTextLabel(GetBindingString(6, 0)); }
    }

    public void btn_binding1_specialattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 6));
    }

    public string KeySpecialAttack_2_Text
    {
        get { return NotPlaying ? "B" : GetKeyTextLabel(GetBindingString(6, 1)); }
    }

    public void btn_binding2_specialattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 6));
    }


    public string KeyForceAttack_1_Text
    {
        get { return NotPlaying ? "LEFT SHIFT" : GetKeyTextLabel(GetBindingString(4, 0)); }
    }

    public void btn_binding1_forceattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 4));
    }

    public string KeyForceAttack_2_Text
    {
        get { return NotPlaying ? "UNBOUND" : GetKeyTextLabel(GetBindingString(4, 1)); }
    }

    public void btn_binding2_forceattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 4));
    }


    public string KeyInteract_1_Text
    {
        get { return NotPlaying ? "LEFT MOUSE BUTTON" : GetKeyTextLabel(GetBindingString(7, 0)); }
    }

    public void btn_binding1_interact_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 7));
    }

    public string KeyInteract_2_Text
    {
        get { return NotPlaying ? "Y" :GetKeyTextLabel(GetBindingString(7, 1)); }
    }

    public void btn_binding2_interact_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 7));
    }


    public string KeyToggleWeapon_1_Text
    {
        get { return NotPlaying ? "MOUSEWHEEL" : GetKeyTextLabel(GetBindingString(8, 0)); }
    }

    public void btn_binding1_toggleweapon_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 8));
    }

    public string KeyToggleWeapon_2_Text
    {
        get { return NotPlaying ? "X" : GetKeyTextLabel(GetBindingString(8, 1)); }
    }

    public void btn_binding2_toggleweapon_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 8));
    }


    public string KeyOpenWorldMap_1_Text
    {
        get { return NotPlaying ? "TAB" : GetKeyTextLabel(GetBindingString(9, 0)); }
    }

    public void btn_binding1_openworld_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 9));
    }

    public string KeyOpenWorldMap_2_Text
    {
        get { return NotPlaying ? "BACK" : GetKeyTextLabel(GetBindingString(9, 1)); }
    }

    public void btn_binding2_openworld_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 9));
    }
    
    
    public string KeyPause_1_Text
    {
        get { return NotPlaying ? "ESCAPE" : GetKeyTextLabel(GetBindingString(10, 0)); }
    }

    public void btn_binding1_pausegame_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 10));
    }
    
    public string KeyPause_2_Text
    {
        get { return NotPlaying ? "START" : GetKeyTextLabel(GetBindingString(10, 1)); }
    }

    public void btn_binding2_pausegame_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 10));
    }


    public string KeySelectSpecialAttack1_1_Text
    {
        get { return NotPlaying ? "1" : GetKeyTextLabel(GetBindingString(11, 0)); }
    }

    public void btn_binding1_selectspecialattack1_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 11));
    }
    
    public string KeySelectSpecialAttack1_2_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(11, 1)); }
    }

    public void btn_binding2_selectspecialattack1_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 11));
    }



    public string KeySelectSpecialAttack2_1_Text
    {
        get { return NotPlaying ? "2" : GetKeyTextLabel(GetBindingString(12, 0)); }
    }

    public void btn_binding1_selectspecialattack2_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 12));
    }
    
    public string KeySelectSpecialAttack2_2_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(12, 1)); }
    }

    public void btn_binding2_selectspecialattack2_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 12));
    }



    public string KeySelectSpecialAttack3_1_Text
    {
        get { return NotPlaying ? "3" : GetKeyTextLabel(GetBindingString(13, 0)); }
    }

    public void btn_binding1_selectspecialattack3_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 13));
    }

    public string KeySelectSpecialAttack3_2_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(13, 1)); }
    }

    public void btn_binding2_selectspecialattack3_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 13));
    }
    


    public string KeySelectSpecialAttack4_1_Text
    {
        get { return NotPlaying ? "4" : GetKeyTextLabel(GetBindingString(14, 0)); }
    }

    public void btn_binding1_selectspecialattack4_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 14));
    }
    
    public string KeySelectSpecialAttack4_2_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(14, 1)); }
    }

    public void btn_binding2_selectspecialattack4_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 14));
    }
    
    

    /// <summary>
    /// Next uses action position 16 and previous uses 15, so the positions do not follow the order
    /// of the rows.
    /// </summary>
    public string KeyNextSpecialAttack_1_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(16, 0)); }
    }

    public void btn_binding1_nextspecialattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 16));
    }
    
    public string KeyNextSpecialAttack_2_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(16, 1)); }
    }

    public void btn_binding2_nextspecialattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 16));
    }
    
    
    public string KeyPreviousSpecialAttack_1_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(15, 0)); }
    }

    public void btn_binding1_previousspecialattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 15));
    }
    
    public string KeyPreviousSpecialAttack_2_Text
    {
        get { return NotPlaying ? "NONE" : GetKeyTextLabel(GetBindingString(15, 1)); }
    }

    public void btn_binding2_previousspecialattack_OnClick(InteractableElement origin)
    {
        StartCoroutine(ButtonPressedRunner(origin, 15));
    }
    

    /// <summary>
    /// Has no yield return, so StartCoroutine runs it to the end immediately. A click while a key
    /// is already being captured does nothing.
    /// </summary>
    private IEnumerator ButtonPressedRunner(InteractableElement origin, int index)
    {
        if (isEditingKey)
        {
            yield break;
        }

        EnterEditMode(origin);

        // start listening for button press
        var action = actionSet.Actions[index];
        // Must be set before ListenForBinding so that OnBindingAdded recognises the action when
        // InControl calls back.
        currentEditingAction = action;
        // The slot is taken from the button name: a btn_binding1_* button edits slot 0, and any
        // other name edits slot 1.
        if (origin.name.Contains("binding1"))
        {
            currentEditingIndex = 0;
        }
        else
        {
            currentEditingIndex = 1;
        }
        // From here InControl calls OnBindingFound, then OnBindingAdded or OnBindingRejected.
        action.ListenForBinding();
    }
   
    

    /// <summary>
    /// Turns a raw binding name into label text. Names equal to the Unity KeyCode names of the
    /// three mouse buttons and Return get fixed words, and empty becomes UNBOUND. Then "Alpha" is
    /// removed, spaces are added, and the result is uppercased. Example: "LeftShift" becomes " Left
    /// Shift" and then " LEFT SHIFT", with the leading space kept. "Alpha1" becomes " 1".
    /// </summary>
    private string GetKeyTextLabel(string settingKey)
    {
        if (settingKey == "PRESS A BUTTON")
        {
            return settingKey;
        }
        
        if (settingKey == KeyCode.Mouse0.ToString())
        {
            return "LEFT MOUSE BUTTON";
        }

        if (settingKey == KeyCode.Mouse1.ToString())
        {
            return "RIGHT MOUSE BUTTON";
        }
        
        if (settingKey == KeyCode.Mouse2.ToString())
        {
            return "MIDDLE MOUSE BUTTON";
        }
        
        
        if (settingKey == KeyCode.Return.ToString())
        {
            return "ENTER";
        }

        if (string.IsNullOrEmpty(settingKey))
        {
            settingKey = "UNBOUND";
        }

        settingKey = settingKey.Replace("Alpha", string.Empty);
        settingKey = AddSpacesForCapleLettersAndNumbers(settingKey);

        return settingKey.ToUpper();
    }

    /// <summary>
    /// A run of capitals is one match but each digit is its own match. So "ABC" gets one space,
    /// while "F12" becomes " F 1 2".
    /// </summary>
    private string AddSpacesForCapleLettersAndNumbers(string value)
    {
        return Regex.Replace(value, "[A-Z]+|[0-9]", " $0");
    }
    
    /// <summary>
    /// True in the Unity editor outside play mode, where the text properties show sample strings
    /// instead of reading the action set.
    /// </summary>
    bool NotPlaying
    {
        get { return !Application.isPlaying; }
    }
    
    /// <summary>
    /// While a key is being captured, only the sound plays. With unsaved changes the popup offers
    /// apply-and-leave (OK) or discard-and-stay (cancel). Otherwise the controller goes straight
    /// back.
    /// </summary>
    public void btn_back_OnClick()
    {
        AudioController.Play("ButtonPress");

        if (!isEditingKey)
        {
            if (isChanged)
            {
                messagesPopupViewController.SetOnOkAndCancel(this, ApplySettingsFromBack, GoBackFromMessagesPopup, PopupMessagesKeys.ConfirmSaveSettings);
                TransitionToViewController(messagesPopupViewController);
            }
            else
            {
                TransitionToViewController(backViewController);
            }
        }
    }

    /// <summary>
    /// Discards edits by reloading the stored set and registering the callbacks again, then returns
    /// to this screen instead of leaving.
    /// </summary>
    private void GoBackFromMessagesPopup()
    {
        actionSet = CotDActionSet.LoadActionSet(string.Empty); // reset changes
        actionSet.ListenOptions.OnBindingAdded += OnBindingAdded;
        actionSet.ListenOptions.OnBindingFound = OnBindingFound;
        actionSet.ListenOptions.OnBindingRejected += OnBindingRejected;
        isChanged = false;
        UpdateApplyButtonState();
        messagesPopupViewController.TransitionToViewController(this);
    }

    private void ApplySettingsFromBack()
    {
        ApplySettings();
        UpdateApplyButtonState();
        messagesPopupViewController.TransitionToViewController(backViewController);
    }


    /// <summary>
    /// Only asks for confirmation; nothing is reset until ResetToDefault_Yes runs.
    /// </summary>
    public void btn_default_OnClick()
    {
        AudioController.Play("ButtonPress");
         messagesPopupViewController.SetOnOkAndCancel(this, ResetToDefault_Yes, ResetToDefault_No, PopupMessagesKeys.ConfirmResetSettings);
         TransitionToViewController(messagesPopupViewController);
    }

    /// <summary>
    /// Reloads the action set after GameSettings.ResetControls and registers the callbacks again,
    /// as every reload must.
    /// </summary>
    private void ResetToDefault_Yes()
    {
        Singleton<GameSettings>.Instance.ResetControls();
        actionSet = CotDActionSet.LoadActionSet(string.Empty);
        actionSet.ListenOptions.OnBindingAdded += OnBindingAdded;
        actionSet.ListenOptions.OnBindingFound = OnBindingFound;
        actionSet.ListenOptions.OnBindingRejected += OnBindingRejected;
        messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
    }
    
    private void ResetToDefault_No()
    {
        messagesPopupViewController.TransitionToViewController(messagesPopupViewController.backViewController);
    }
    
    /// <summary>
    /// Depth-first search over all descendants. It checks each child before that child's subtree
    /// and returns the first match in child order, or null for a null parent or no match.
    /// </summary>
    private GameObject FindChildObjectWithName(Transform parent, string childName)
    {
        if (parent == null)
        {
            return null;
        }

        foreach (Transform child in parent)
        {
            if (child.name == childName)
            {
                return child.gameObject;
            }
            else
            {
                GameObject result = FindChildObjectWithName(child, childName);
                if (result != null)
                {
                    return result;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A name match without a T component is passed over, and the search goes on into that child's
    /// subtree and then its later siblings.
    /// </summary>
    private T FindChildObjectWithName<T>(Transform parent, string childName) where T : Component
    {
        if (parent == null)
        {
            return null;
        }

        foreach (Transform child in parent)
        {
            if (child.name == childName)
            {
                var comp = child.GetComponent<T>();
                if (comp != null)
                { 
                    return child.GetComponent<T>();
                }
            }

            T result = FindChildObjectWithName<T>(child, childName);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }


    /// <summary>
    /// Does nothing unless a binding was captured since the last save or reload.
    /// </summary>
    public void btn_apply_OnClick()
    {
        AudioController.Play("ButtonPress");
        if (IsThereSettingChange())
        {
            ApplySettings();
            UpdateApplyButtonState();
        }
    }
    
    bool IsThereSettingChange()
    {
        return isChanged;
    }
    
    /// <summary>
    /// Clears the flag and greys out the apply button before saving, then persists the set and
    /// notifies listeners.
    /// </summary>
    private void ApplySettings()
    {
        isChanged = false;
        UpdateApplyButtonState();
        CotDActionSet.SaveActionSet(actionSet);
        NotificationCenter.PostNotification(NotificationKeyBindingsChanged, this);
    }

    /// <summary>
    /// The apply button is enabled exactly when isChanged is set.
    /// </summary>
    private void UpdateApplyButtonState()
    {
        if (IsThereSettingChange())
        {
            applyButton.SetEnabled("btn_apply", true);
        }
        else
        {
            applyButton.SetEnabled("btn_apply", false);
        }
    }
}
