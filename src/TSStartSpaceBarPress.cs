using UnityEngine;

public class TSStartSpaceBarPress : MonoBehaviour
{
    public TSBaseScript startTreeScript;
    bool levelLoaded;

    void Update()
    {
        // GetKey is true every frame the key is held, so the tree is fired once per frame while
        // Space is down.
        if (Input.GetKey(KeyCode.Space))
        {
            startTreeScript.FireAction();
        }
    }
}
