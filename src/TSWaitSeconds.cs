/*
 * Waits waitTime seconds of scaled time in a coroutine, then continues the chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TSWaitSeconds : TSBaseScript
{
    public float waitTime;

    public override void FireAction()
    {
        StartCoroutine(Wait());
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(waitTime);
        FireNext();
    }
}
