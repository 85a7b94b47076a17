/*
 * While ScreenTexture is set, each OnGUI pass draws it stretched over the whole screen; other
 * classes can set the texture but cannot read it.
 */
using UnityEngine;

public class FullScreenTexture : MonoBehaviour
{
    public FullScreenTexture()
    {
    }

    public Texture ScreenTexture
    {
        private get;
        set;
    }

    private void OnGUI()
    {
        if (!this.ScreenTexture)
        {
            return;
        }
        GUI.depth = 2000;
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), this.ScreenTexture);
    }
}
