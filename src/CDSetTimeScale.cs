/*
 * Sets Unity's global time scale to the configured value, then continues the chain.
 */
using UnityEngine;

public class CDSetTimeScale : TSBaseScript
{
    public float timeScale = 1.0f;

    public override void FireAction()
    {
        Time.timeScale = timeScale;
        FireNext();
    }
}
