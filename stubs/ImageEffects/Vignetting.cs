// Stand-in for the Vignetting image effect: a camera component keeping its intensity, drawing nothing.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float intensity = 0.375f;
}
