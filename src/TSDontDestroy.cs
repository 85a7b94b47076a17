/*
 * Marks the assigned object's GameObject to survive scene loads, then continues the chain.
 */
using UnityEngine;

public class TSDontDestroy : TSBaseScript
{
    public Transform dontDestroyObject;

    public override void FireAction()
    {
        GameObject.DontDestroyOnLoad(dontDestroyObject.gameObject);
        FireNext();
    }
}
