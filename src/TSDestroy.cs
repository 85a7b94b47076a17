/*
 * Destroys the assigned object's GameObject, then continues the chain.
 */
using UnityEngine;

public class TSDestroy : TSBaseScript
{
    public Transform destroyObject;

    public override void FireAction()
    {
        GameObject.Destroy(destroyObject.gameObject);
        FireNext();
    }
}
