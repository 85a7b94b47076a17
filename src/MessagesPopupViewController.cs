/*
 * A popup view that shows a title and message with a single OK button, a yes/no pair or no
 * buttons, and runs caller-supplied actions or coroutines when a button is clicked. Callers
 * configure it through one of the SetOnOk or SetOnOkAndCancel overloads. Each overload clears the
 * old callbacks, stores the new ones with the back view and countdown, lays out the buttons, and
 * then fills the text from a PopupMessagesKeys value. A nonzero countdown starts on
 * DidTransitionIn or FakeTransitionIn, rewrites the message every frame and runs the cancel action
 * at zero. Labels, the title background and buttons are found by child name on first use and then
 * cached.
 */
using System;
using FENRIREX;
using UnityEngine;
using System.Collections;

/// <summary>
/// The messages popup viewController that has one or two buttons
/// </summary>
public class MessagesPopupViewController : ViewController
{
    /// <summary>
    /// Assigned from the back argument by every configuration overload.
    /// </summary>
    public ViewController backViewController;

    /// <summary>
    /// Button layouts; SetPopupType maps each value to which of btn_ok, btn_yes and btn_no are
    /// active.
    /// </summary>
    private enum MessagesPopupType
    {
        None,           // no button is visible
        Ok,             // close the popup
        OkAndCancel     // Only close by selecting yes or no
    }

    /// <summary>
    /// Applied in the Title getter, so the stored title keeps its case and only the displayed text
    /// is uppercased.
    /// </summary>
    public bool forceUppercaseTitle = false;
    public bool forceUppercaseMessage = false;

    /// <summary>
    /// The base transition runs first; the countdown starts only when a configuration overload
    /// stored a nonzero time.
    /// </summary>
    protected override void DidTransitionIn ()
    {
        base.DidTransitionIn();

        if(countDown != 0)
        {
            StartCountDown();
        }
    }
    /// <summary>
    /// Each overload fills either the Action pair or the coroutine pair; a click runs the action
    /// first and then starts the coroutine, so both would run if both were set.
    /// </summary>
    private Action okAction;
    private Action cancelAction;
    private IEnumerator okRoutine;
    private IEnumerator cancelRoutine;

    private UILabel titleLabel;
    private UILabel messageLabel;
    private UIWidget titleContainer;

    /// <summary>
    /// Last layout chosen by SetPopupType or SetHideButtons; read by ShowOkButton and
    /// ShowCancelButton.
    /// </summary>
    private MessagesPopupType popupType = MessagesPopupType.OkAndCancel;

    /// <summary>
    /// Placeholder text that stays until a key assigns a message.
    /// </summary>
    private string messages = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Integer justo ipsum, consectetur et purus malesuada, placerat blandit nisi.";
    /// <summary>
    /// Format string for CountDownRunner, with the remaining whole seconds as argument 0; only
    /// ConfirmKeepSettings assigns it, and ResetPopup does not clear it.
    /// </summary>
    private string runnerMessages = string.Empty;
    private string title = "Title";
	/// <summary>
	/// Gets a value indicating whether [show ok button].
	/// </summary>
	/// <value><c>true</c> if [show ok button]; otherwise, <c>false</c>.</value>
    public bool ShowOkButton
    {
        get
        {
            return (popupType == MessagesPopupType.Ok || popupType == MessagesPopupType.OkAndCancel);
        }
    }
    /// <summary>
	/// Gets a value indicating whether [show cancel button].
	/// </summary>
	/// <value><c>true</c> if [show cancel button]; otherwise, <c>false</c>.</value>
    public bool ShowCancelButton
    {
        get
        {
            return popupType == MessagesPopupType.OkAndCancel;
        }
    }

    /// <summary>
    /// Does the same as btn_ok_OnClick: sound, then okAction, then okRoutine; nothing here hides
    /// the popup, so any closing is left to the callbacks.
    /// </summary>
    public void btn_yes_OnClick()
    {
        AudioController.Play("ButtonPress");
        if(okAction != null)
        {
            okAction();
        }
        if(okRoutine != null)
        {
            StartCoroutine(okRoutine);
        }
    }

    public void btn_ok_OnClick()
    {
        AudioController.Play("ButtonPress");
        if(okAction != null)
        {
            okAction();
        }
        if(okRoutine != null)
        {
            StartCoroutine(okRoutine);
        }
    }

    /// <summary>
    /// Cancel counterpart of the OK handlers, using cancelAction and cancelRoutine.
    /// </summary>
    public void btn_no_OnClick()
    {
        AudioController.Play("ButtonPress");
        if(cancelAction != null)
        {
            cancelAction();
        }
        if(cancelRoutine != null)
        {
            StartCoroutine(cancelRoutine);
        }
    }

	/// <summary>
	/// Gets or sets the messages.
	/// </summary>
	/// <value>The messages.</value>
    public string Messages
    {
        get
        {
            // Outside play mode, a fixed sample text is returned so the layout shows content in
            // the editor.
            if(!Application.isPlaying)
            {
                string dummy = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Integer justo ipsum, consectetur et purus malesuada, placerat blandit nisi.";
                return forceUppercaseMessage ? dummy.ToUpper() : dummy;
            }
            return forceUppercaseMessage ? messages.ToUpper() : messages;
        }
        // The label gets the getter's result, so uppercasing applies; a literal backslash followed
        // by N becomes a line break, e.g. stored text Keep?\NYes shows as two lines.
        private set
        {
            messages = value;
            if(messageLabel == null) messageLabel = FindChildWithName<UILabel>("lbl_popup_message");

            messageLabel.text = Messages.Replace("\\N", "\n");
        }
    }

	/// <summary>
	/// Gets or sets the title.
	/// </summary>
	/// <value>The title.</value>
    public string Title
    {
        get
        {
            // Outside play mode, a fixed sample title is returned in place of the stored one.
            if (!Application.isPlaying)
            {
                return forceUppercaseTitle ? "Title".ToUpper() : "Title";
            }
            return forceUppercaseTitle ? title.ToUpper() : title;
        }
        // The background is looked up as a UISprite but stored as a UIWidget; an empty or null
        // title sets its alpha to 0, e.g. CompletedDemo hides it.
        private set
        {
            title = value; 
            if (titleLabel == null) titleLabel = FindChildWithName<UILabel>("lbl_popup_title");
            if (titleContainer == null) titleContainer = FindChildWithName<UISprite>("img_popup_title_bg");

            if (string.IsNullOrEmpty(title))
            {
                titleContainer.alpha = 0.0f;
            }
            else
            {
                titleContainer.alpha = 1.0f;
            }

            titleLabel.text = Title;
        }
    }

	/// <summary>
	/// Sets the messages from key.
	/// </summary>
	/// <param name="key">Key.</param>
    public void SetMessagesFromKey(PopupMessagesKeys key)
    {
        // Every case sets Messages before Title; a key not listed here leaves the current text
        // unchanged.
        switch(key)
        {
            case PopupMessagesKeys.ConfirmQuit:
                Messages = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_quit_text");
                Title = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_quit_title");
                break;
            case PopupMessagesKeys.ConfirmNewGame:
                Messages = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_newgame_text");
                Title = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_newgame_title");
                break;
            case PopupMessagesKeys.ConfirmSaveSettings:
                Messages = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_keepsettings_text");
                Title = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_keepsettings_title");
                break;
            case PopupMessagesKeys.ConfirmKeepSettings:
                Messages = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_savesettings_text");
                // The same translation is stored as the countdown format, so the unformatted text
                // shows until the first countdown frame replaces it.
                runnerMessages = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_savesettings_text");
                Title = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_savesettings_title");
                break;
            case PopupMessagesKeys.ConfirmResetSettings:
                Messages = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_resetsettings_text");
                Title = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_resetsettings_title");
                break;
            case PopupMessagesKeys.ConfirmQuitToMenu:
                Messages = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_quittomenu_text");
                Title = Singleton<TSLocalization>.Instance.GetTranslation("menu_messagepopup_quittomenu_title");
                break;
            // These two keys use fixed English text rather than localization lookups.
            case PopupMessagesKeys.SetKeyBinding:
                Messages = "Press a key or button!";
                Title = "Binding";
                break;
            case PopupMessagesKeys.CompletedDemo:
                Messages = "Thank you for playing the demo!\n\nFollow us on Facebook and our website to stay up to date on the release of Cross of the Dutchman.";
                Title = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Each call starts a separate runner; DidTransitionIn and FakeTransitionIn call it when
    /// countDown is nonzero.
    /// </summary>
    public void StartCountDown()
    {
        StartCoroutine(CountDownRunner());
    }

    private IEnumerator CountDownRunner()
    {
        // Counts down with unscaled time, so the countdown also runs while the game is paused; when
        // it reaches zero the cancel action runs as if the player had declined.
        float time = this.countDown;
        // Example: countDown 3.0 with 0.5 s frames gives 2.5 and then shows "2", because the int
        // cast truncates; a last step to -0.01 still shows "0".
        while(time > 0)
        {
            time -= Time.unscaledDeltaTime;
            this.Messages = string.Format(this.runnerMessages, ((int)time).ToString());
            yield return 0;
        }
        // Clearing the field stops a later transition-in from starting the countdown again.
        countDown = 0;

        // Only cancelAction runs at zero; cancelRoutine is not started, so the coroutine-based
        // countdown overload ends with no callback.
        if(this.cancelAction != null)
        {
            this.cancelAction();
        }
    }

    /// <summary>
    /// Clears only the four callbacks; the text, runnerMessages and countDown are left for the
    /// overloads to set.
    /// </summary>
    private void ResetPopup()
    {
        this.okAction = null;
        this.cancelAction = null;
        this.okRoutine = null;
        this.cancelRoutine = null;
    }

    /// <summary>
    /// Countdown length in seconds of unscaled time; zero means no countdown.
    /// </summary>
    private float countDown = 0;

    /// <summary>
    /// All overloads follow the same order: reset, store callbacks, back view and countdown, set
    /// the button layout, then set the text from the key.
    /// </summary>
    public void SetOnOk(ViewController back, Action okAction, PopupMessagesKeys key)
    {
        ResetPopup();
        this.okAction = okAction;
        this.backViewController = back;
        this.countDown = 0;
        SetPopupType(MessagesPopupType.Ok);
        SetMessagesFromKey(key);
    }

    public void SetOnOk(ViewController back, IEnumerator okRoutine, PopupMessagesKeys key)
    {
        ResetPopup();
        this.okRoutine = okRoutine;
        this.backViewController = back;
        this.countDown = 0;
        SetPopupType(MessagesPopupType.Ok);
        SetMessagesFromKey(key);
    }
    
    public void SetOnOkAndCancel(ViewController back, Action okAction, Action cancelAction, PopupMessagesKeys key)
    {
        ResetPopup();
        this.okAction = okAction;
        this.cancelAction = cancelAction;
        this.backViewController = back;
        this.countDown = 0;
        SetPopupType(MessagesPopupType.OkAndCancel);
        SetMessagesFromKey(key);
    }

    public void SetOnOkAndCancel(ViewController back, IEnumerator okRoutine, IEnumerator cancelRoutine, PopupMessagesKeys key)
    {
        ResetPopup();
        this.okRoutine = okRoutine;
        this.cancelRoutine = cancelRoutine;
        this.backViewController = back;
        this.countDown = 0;
        SetPopupType(MessagesPopupType.OkAndCancel);
        SetMessagesFromKey(key);
    }

    /// <summary>
    /// The countdown is only stored here; it starts on the next DidTransitionIn or
    /// FakeTransitionIn.
    /// </summary>
    public void SetOnOkAndCancelWithCountDown(ViewController back, Action okAction, Action cancelAction, float countDownTime, PopupMessagesKeys key)
    {
        ResetPopup();
        this.okAction = okAction;
        this.cancelAction = cancelAction;
        this.backViewController = back;
        this.countDown = countDownTime;
        SetPopupType(MessagesPopupType.OkAndCancel);
        SetMessagesFromKey(key);
    }

    public void SetOnOkAndCancelWithCountDown(ViewController back, IEnumerator okRoutine, IEnumerator cancelRoutine, float countDownTime, PopupMessagesKeys key)
    {
        ResetPopup();
        this.okRoutine = okRoutine;
        this.cancelRoutine = cancelRoutine;
        this.backViewController = back;
        this.countDown = countDownTime;
        SetPopupType(MessagesPopupType.OkAndCancel);
        SetMessagesFromKey(key);
    }
   
    /// <summary>
    /// Found by child name on the first SetPopupType call and reused afterwards.
    /// </summary>
    InteractableElement singleOkButton;
    InteractableElement okOkCancelButton;
    InteractableElement cancelOkCancelButton;

    /// <summary>
    /// In the two-button layout, default focus goes to btn_no, so the preselected choice is cancel;
    /// None leaves defaultFocus unchanged.
    /// </summary>
    private void SetPopupType(MessagesPopupType popupType)
    {
        if (singleOkButton == null) singleOkButton = FindChildWithName<InteractableElement>("btn_ok");
        if (okOkCancelButton == null) okOkCancelButton = FindChildWithName<InteractableElement>("btn_yes");
        if (cancelOkCancelButton == null) cancelOkCancelButton = FindChildWithName<InteractableElement>("btn_no");

        switch (popupType)
        {
            case MessagesPopupType.None:
                singleOkButton.gameObject.SetActive(false);
                okOkCancelButton.gameObject.SetActive(false);
                cancelOkCancelButton.gameObject.SetActive(false);
                break;
            case MessagesPopupType.Ok:
                singleOkButton.gameObject.SetActive(true);
                okOkCancelButton.gameObject.SetActive(false);
                cancelOkCancelButton.gameObject.SetActive(false);

                this.defaultFocus = singleOkButton;
                break;
            case MessagesPopupType.OkAndCancel:
                singleOkButton.gameObject.SetActive(false);
                okOkCancelButton.gameObject.SetActive(true);
                cancelOkCancelButton.gameObject.SetActive(true);


                this.defaultFocus = cancelOkCancelButton;
                break;
        }

        this.popupType = popupType;
    }

    /// <summary>
    /// Only changes the stored type, which ShowOkButton and ShowCancelButton read; no button is
    /// deactivated here, and the next configuration overload overwrites it.
    /// </summary>
    public void SetHideButtons()
    {
        popupType = MessagesPopupType.None;
    }

    /// <summary>
    /// Fades the widget over 0.2 s of unscaled time; squaring the progress makes the fade start
    /// slowly, e.g. at 0.1 s progress 0.5 becomes 0.25 and alpha is 0.75.
    /// </summary>
    private IEnumerator FadeAwayRoutine()
    {
        float time = 0;
        float duration = 0.2f;
        while(time < duration)
        {
            time += Time.unscaledDeltaTime;
            float progress = time / duration;
            progress *= progress;
            Widget.alpha = Mathf.Lerp(1, 0, progress);
            yield return 0;
        }
        // Alpha is set to exactly 0 once the loop ends, whatever the last frame's step was.
        Widget.alpha = 0;
    }

    /// <summary>
    /// Starts the countdown the way DidTransitionIn does, but without running the base transition.
    /// </summary>
    public void FakeTransitionIn()
    {
        if(countDown != 0)
        {
            StartCountDown();
        }
    }
}
