/*
 * Shows or hides the HUD parts chosen in hudPartFlags. It records them in PlayerValues.hudFlag and
 * passes them to the HUDViewController on the object named "MainHUDPanel".
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute
{
    public Type propType;
    public BitMaskAttribute(Type aType) { propType = aType; }
}

public class TSHUD : TSBaseScript
{
    public enum HUDPartFlags
    {
        Player = 1,
        Minimap = 2,
        Gold = 4,
    }

    [BitMaskAttribute(typeof(HUDPartFlags))]
    public HUDPartFlags hudPartFlags;
    public bool show;
    /// <summary>
    /// 1 | 2 | 4, so every flag is set.
    /// </summary>
    public static int maxEnumValue = 7;

    /// <summary>
    /// Static, so every TSHUD shares one lookup. Unity's null check also reports a destroyed
    /// controller as null, which starts a new search.
    /// </summary>
    private static HUDViewController hudController;

    public override void FireAction()
    {
        if (hudController == null)
        {
            var hudPanel = GameObject.Find("MainHUDPanel");
            if (hudPanel != null)
                hudController = hudPanel.GetComponent<HUDViewController>();
        }

        if (show)
        {
            PlayerValues.hudFlag |= hudPartFlags;
        }
        else
        {
            // Example: with hudFlag 7, hiding Gold gives 7 & ~4 = 3. With hudFlag 1, showing
            // Minimap and Gold gives 1 | 6 = 7.
            PlayerValues.hudFlag &= ~hudPartFlags;
        }

        if (hudController != null)
        {
            hudController.ShowHideHUDPart(hudPartFlags, show);
        }
        else
        {
            Debug.Log("A HUDViewController should be specified");
        }

        FireNext();
    }
}
