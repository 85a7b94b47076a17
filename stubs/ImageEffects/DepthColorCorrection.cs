// Stand-in for the DepthColorCorrection image effect: a camera component keeping its foreground range, drawing nothing.
using System;
using UnityEngine;

public class DepthColorCorrection : MonoBehaviour
{
	[Serializable]
	public struct DepthLayer
	{
		public float range;
	}

	public DepthLayer foreground;
}
