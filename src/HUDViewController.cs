/*
 * Fades the player, gold and minimap HUD parts in and out in response to notifications for
 * dialogs, the pause panel, the world map and game over, and to a key in the editor or debug
 * builds. Unless a flag is passed in, the parts to fade come from PlayerValues.hudFlag. Each part
 * fades in its own ShowPanel or HidePanel coroutine, and the two shared lists record which panels
 * are fading in or out. A fade stops early once its panel appears in the other list, so the latest
 * request wins. Observers are added in Start and removed in OnDestroy with the same handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HUDViewController : MonoBehaviour
{
    private UIWidget hudPlayer;
    private UIWidget hudGold;
    private UIWidget hudMinimap;

    /// <summary>
    /// Set while a dialog is open. The pause and world map handlers then refuse with a sound and
    /// leave the HUD as it is.
    /// </summary>
    private bool dialogShowing = false;
    /// <summary>
    /// Whether the map is open, according to the last accepted map notification.
    /// </summary>
    private bool mapShowing = false;
    /// <summary>
    /// Panels currently fading in or out. Contains checks them by reference, while RemoveAll clears
    /// them by name.
    /// </summary>
    private List<UIRect> showingCollection = new List<UIRect>();
    private List<UIRect> hidingCollection = new List<UIRect>();

    private void Start()
    {
        // A part whose object is not found keeps a null field and is skipped by ShowHideHUDPart.
        GameObject hudPartObject = GameObject.Find("hud_topleft");
        if (hudPartObject != null)
        {
            hudPlayer = hudPartObject.GetComponent<UIWidget>();
        }

        hudPartObject = GameObject.Find("gold");
        if (hudPartObject != null)
        {
            hudGold = hudPartObject.GetComponent<UIWidget>();
        }

        hudPartObject = GameObject.Find("hud_topright");
        if (hudPartObject != null)
        {
            hudMinimap = hudPartObject.GetComponent<UIWidget>();
        }

        NotificationCenter.AddObserver(this, "NotificationShowDialog", OnDialogShowing);
        NotificationCenter.AddObserver(this, "NotificationDialogDone", OnDialogDone);

        NotificationCenter.AddObserver(this, "NotificationShowPausePanel", OnShowPause);
        // The quit confirm's No resumes the game without a pause-close notification.
        NotificationCenter.AddObserver(this, "NotificationUnlockWorldMap", OnPauseQuitCancelled);

        NotificationCenter.AddObserver(this, "NotificationShowWorldMap", OnShowWorldMap);

        NotificationCenter.AddObserver(this, "NotificationShowGameOverPanel", ShowGameOver);

        // Fades every part out, then fades the hudFlag parts back in. Because the show starts
        // after the hide, the hide ends on its next frame and those parts settle at full alpha.
        ShowHideHUDPart((TSHUD.HUDPartFlags)TSHUD.maxEnumValue, false);
        ShowHideHUDPart(PlayerValues.hudFlag, true);
    }

    public void Update()
    {
        // In the editor or a debug build, H fades in all parts regardless of hudFlag.
        if (Application.isEditor || Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.H))
            {
                ShowHideHUDPart((TSHUD.HUDPartFlags)TSHUD.maxEnumValue, true);
            }
        }
    }

    public void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "NotificationShowDialog", OnDialogShowing);
        NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnDialogDone);
        NotificationCenter.RemoveObserver(this, "NotificationShowPausePanel", OnShowPause);
        NotificationCenter.RemoveObserver(this, "NotificationUnlockWorldMap", OnPauseQuitCancelled);
        NotificationCenter.RemoveObserver(this, "NotificationShowWorldMap", OnShowWorldMap);
        NotificationCenter.RemoveObserver(this, "NotificationShowGameOverPanel", ShowGameOver);
    }

    private void OnShowPause(Notification notification)
    {
        // Missing or empty data carries no "show" value, so the notification is ignored.
        if (notification.Data == null || notification.Data.Count < 1)
        {
            return;
        }

        if (dialogShowing)
        {
            AudioController.Play("ActionDisabled");
            return;
        }

        // Opening the pause panel hides the HUD parts in hudFlag, and closing it shows them again;
        // a close the panel refused (options, quit confirm or world map open) leaves the game paused
        // and the HUD hidden.
        ShowHideHUDPart(!(bool)notification.Data["show"] && !GameController.Instance.isPaused);
    }

    private void OnPauseQuitCancelled(Notification notification)
    {
        ShowHideHUDPart();
    }

    private void OnShowWorldMap(Notification notification)
    {
        if (notification.Data == null || notification.Data.Count < 1)
        {
            return;
        }

        if (dialogShowing)
        {
            AudioController.Play("ActionDisabled");
            return;
        }

        // A missing or null "show" value counts as false, a close.
        bool show = notification.Data["show"] == null ? false : (bool)notification.Data["show"];
        // A close while the map is not open, such as the map key in the pause menu, changes nothing.
        if (!show && !mapShowing)
        {
            return;
        }
        mapShowing = show;

        // Stops fades in progress so only the new fade drives alpha. The list entries they leave
        // are cleared by the next opposite fade's RemoveAll.
        StopAllCoroutines();
        if (show)
        {
            ShowHideHUDPart(false);
        }
        else
        {
            ShowHideHUDPart();
        }
    }

    public void ShowHideHUDPart(bool activate = true)
    {
        ShowHideHUDPart(PlayerValues.hudFlag, activate);
    }

    public void ShowHideHUDPart(TSHUD.HUDPartFlags flag, bool activate = true)
    {
        UIRect hudElement = null;


        if ((int)flag == 0)
        {
            return;
        }

        // Only bits 0 to 2 are examined. For example, flag 5 tests part values 1, 0 and 4, so the
        // middle iteration matches no case.
        int partCount = 3;

        for (int i = 0; i < partCount; i++)
        {
            // Masks out a single bit; when that bit is not set, part becomes 0 and the default
            // case skips it.
            TSHUD.HUDPartFlags part = (TSHUD.HUDPartFlags)((int)flag & (1 << i));

            switch (part)
            {
                case TSHUD.HUDPartFlags.Player:
                    hudElement = hudPlayer;
                    break;
                case TSHUD.HUDPartFlags.Gold:
                    hudElement = hudGold;
                    break;
                case TSHUD.HUDPartFlags.Minimap:
                    hudElement = hudMinimap;
                    break;
                default:
                    hudElement = null;
                    break;
            }

            if (hudElement != null)
            {
                if (activate)
                {
                    StartCoroutine(ShowPanel(hudElement));
                }
                else
                {
                    StartCoroutine(HidePanel(hudElement));
                }        
            }
        }
    }
    
    private void OnDialogShowing(Notification notification)
    {
        // Also makes later pause and map requests refuse until the dialog is done.
        dialogShowing = true;

        StopAllCoroutines();
        ShowHideHUDPart(false);
    }

    private void OnDialogDone(Notification notification)
    {
        dialogShowing = false;

        StopAllCoroutines();
        ShowHideHUDPart();
    }

    private void ShowGameOver(Notification notification)
    {
        // Only a true "show" hides the HUD, while false or null leaves it as it is.
        if(!notification.Data.ContainsKey("show")) {
            return;
        }

        bool show = notification.Data["show"] == null ? false : (bool)notification.Data["show"];

        if (show)
        {
            StopAllCoroutines();
            ShowHideHUDPart(false);
        }
    }
    
    private IEnumerator ShowPanel(UIRect panel)
    {
        // Already fully visible, so nothing is faded and nothing is added to a list.
        if (panel.alpha == 1)
        {
            yield break;
        }

        if (!panel.gameObject.activeSelf)
        {
            panel.gameObject.SetActive(true);
        }

        // Removing the panel from the hiding list and adding it to the showing list makes a
        // running HidePanel for it stop at its next check without setting alpha.
        hidingCollection.RemoveAll(i => i.name == panel.name);

        showingCollection.Add(panel);

        float time = 0;
        float duration = 0.2f;

        float startAlpha = panel.alpha;

        bool isInHidingCollection = false;

        while (time < duration && !isInHidingCollection)
        {
            isInHidingCollection = hidingCollection.Contains(panel);
            
            // Unscaled time keeps fades running while the game is paused with a time scale of
            // zero. Progress is squared for easing: at 0.1 s of 0.2 it is 0.5, giving 0.25 of the
            // way to the target alpha.
            time += Time.unscaledDeltaTime;
            float progress = time / duration;
            progress *= progress;

            panel.alpha = Mathf.Lerp(startAlpha, 1f, progress);
            yield return 0;
        }

        isInHidingCollection = hidingCollection.Contains(panel);

        // If a hide took over meanwhile, alpha is left to it.
        if (!isInHidingCollection)
        {
            panel.alpha = 1f;
        }

        showingCollection.RemoveAll(i => i.name == panel.name);
    }

    private IEnumerator HidePanel(UIRect panel)
    {
        // Already fully hidden, so nothing is faded and nothing is added to a list.
        if (panel.alpha == 0)
        {
            yield break;
        }

        showingCollection.RemoveAll(i => i.name == panel.name);

        hidingCollection.Add(panel);

        float time = 0;
        float duration = 0.2f;

        float startAlpha = panel.alpha;

        bool isInShowingcollection = false;

        while (time < duration && !isInShowingcollection)
        {
            isInShowingcollection = showingCollection.Contains(panel);

            time += Time.unscaledDeltaTime;
            float progress = time / duration;
            progress *= progress;

            panel.alpha = Mathf.Lerp(startAlpha, 0f, progress);
            yield return 0;
        }

        isInShowingcollection = showingCollection.Contains(panel);

        if (!isInShowingcollection)
        {
            panel.alpha = 0f;
            // Hidden parts are deactivated, and ShowPanel activates them again before fading in.
            if (panel.gameObject.activeSelf)
            {
                panel.gameObject.SetActive(false);
            }
        }

        hidingCollection.RemoveAll(i => i.name == panel.name);
    }
}
