/*
 * Drives a bow's Animator: FireBow raises the "fire" flag and OnFiringBow lowers it again.
 */
using UnityEngine;


public class ArcherBow : MonoBehaviour
{
    private Animator animator;
    // Use this for initialization
    void Start()
    {
        // Cached once here, so FireBow needs Start to have run first.
        animator = GetComponent<Animator>();
    }

    public void FireBow()
    {
        animator.SetBool("fire", true);
    }

    private void OnFiringBow()
    {
        animator.SetBool("fire", false);
    }
}
