using UnityEngine;

// Loops through the direct children and turns off their renderers

public class DisableChildMeshRenderers : MonoBehaviour
{

    public DisableChildMeshRenderers()
    {
    }

    private void Start()
    {
        // Iterating a Transform visits only direct children, so grandchildren keep their
        // renderers.
        foreach (Transform child in transform)
        {
            if (child.renderer != null)
            {
                child.renderer.enabled = false;
            }
        }
    }
}
