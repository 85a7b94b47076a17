/*
 * Fills the point-of-interest panel when a ShowPOIPanel notification arrives; the observer is
 * added in Awake and removed in OnDestroy. Item 0 of the payload must be a bool and item 1 a
 * POIContainer. When the bool is true, the container's title, text and picture go into whichever
 * labels and sprite are assigned.
 */
using UnityEngine;
using System;


public class POIMessages : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel textLabel;
    public UISprite pictureSprite;

    #region MonoBehaviour methods

    void Awake()
    {
        NotificationCenter.AddObserver(this, "ShowPOIPanel");
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveObserver(this, "ShowPOIPanel");
    }
    #endregion

    private void ShowPOIPanel(Notification notification)
    {
        if (notification.Data == null || notification.Data.Count < 1)
            return;

        bool? show = notification.Data[0] as bool?;
        POIContainer container = notification.Data[1] as POIContainer;

        if (!show.HasValue)
            return;

        // A false flag or a missing container leaves the labels as they were.
        if (show.Value && container != null)
        {
            if (titleLabel)
            {
                titleLabel.text = container.title;
            }
            if (textLabel)
            {
                textLabel.text = container.text;
            }
            if (pictureSprite)
            {
                pictureSprite.spriteName = container.picture;
            }
        }
    }
}
