/*
 * Handles ShowPOINotification, whose payload holds a bool in item 0 and a string message in item
 * 1, and posts ShowPOIPanel notifications that carry a show flag and the current POIContainer. A
 * false flag ends the interaction: the use-input subscription is dropped, the container is
 * cleared, controls are re-enabled and the panel is hidden. While subscribed, each use input
 * toggles the panel and keeps controls disabled while it is shown.
 */
using System;
using System.Collections;
using UnityEngine;


public class POINotification : MonoBehaviour
{
    public UILabel titleLabel;
    public UISprite iconSprite;

    private bool showNotification;
    private bool showMessages;

    private POIContainer container;

    #region MonoBehaviour methods

    void Awake()
    {
        NotificationCenter.AddObserver(this, "ShowPOINotification");
    }

    void OnDestroy()
    {
        // Also drops the use-input subscription in case it is still active.
        NotificationCenter.RemoveObserver(this, "ShowPOINotification");
        NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnUse);
    }

    #endregion

    private void ShowPOINotification(Notification notification)
    {
        if (notification.Data == null || notification.Data.Count < 1)
            return;

        bool? pShowNotification = notification.Data[0] as bool?;

        if (!pShowNotification.HasValue)
            return;

        string message = notification.Data[1] as string;

        // A payload whose item 1 is not a string is ignored.
        if (!pShowNotification.HasValue || message == null)
            return;

        showNotification = pShowNotification.Value;

        if (showNotification)
        {
            Debug.LogError("POI's dont exist anymore, silly man!");

            container = null;
            if (container == null)
                return;

            if (titleLabel)
            {
                titleLabel.text = container.title;
            }
            if (iconSprite)
            {
                iconSprite.spriteName = container.icon;
            }

            NotificationCenter.AddObserver(this, "NotificationUseInput", OnUse);
        }
        else
        {
            NotificationCenter.RemoveObserver(this, "NotificationUseInput", OnUse);
            container = null;
            Singleton<GameState>.Instance.EnableControls = true;
            ShowPOIPanel(false);
        }
    }

    private void OnUse(Notification notification)
    {
        if (!showNotification)
            return;

        // Use presses alternate: the first shows the panel with controls off, and the second hides
        // it with controls back on.
        showMessages = !showMessages;
        Singleton<GameState>.Instance.EnableControls = !showMessages;
        ShowPOIPanel(showMessages);
    }

    private void ShowPOIPanel(bool show)
    {
        Hashtable tbl = new Hashtable();
        tbl[0] = show;
        // Item 0 is the show flag and item 1 the container, which is the layout POIMessages reads.
        tbl[1] = container;
        NotificationCenter.PostNotification("ShowPOIPanel", this, tbl);
    }
}
