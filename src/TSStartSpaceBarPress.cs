using UnityEngine;

public class TSStartSpaceBarPress : MonoBehaviour
{
    public TSBaseScript startTreeScript;
    bool levelLoaded;

    void Update()
    {
        // GetKeyDown is true only in the frame Space goes down, so holding it fires the tree once.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            startTreeScript.FireAction();
        }
    }
}
