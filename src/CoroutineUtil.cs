using UnityEngine;
using System.Collections;

/// <summary>
/// Wait helpers for coroutines.
/// </summary>
public static class CoroutineUtil {

    /// <summary>
    /// Waits x seconds, but is not affected by time scaling unlike WaitForSeconds.
    /// Use it like "yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(2f));"
    /// </summary>
    public static IEnumerator WaitForUnscaledTimeSeconds(float time)
    {
        // Adds unscaled frame time, so the wait keeps running while timeScale is 0; a time of 0 or
        // less returns at once.
        float timer = 0;
        while (timer < time)
        {
            timer += Time.unscaledDeltaTime;
            // Yields one frame per step, so the wait can run up to one frame past the target.
            yield return 0;
        }
    }
}
