/*
 * Holds scene references to two alternate character rigs, armored and plain, each grouping its
 * avatar, skinned mesh, key bone transforms and carried props for other components.
 */
using UnityEngine;

public class PierTransformReferences : MonoBehaviour
{
	public PierModelReference pier_armor;
	public PierModelReference pier_normal;
	
	[System.Serializable]
	public class PierModelReference
	{
		public Avatar avatar;
		public SkinnedMeshRenderer mesh;
		public Transform root;
		public Transform hips;
		public Transform leftFoot;
		public Transform rightFoot;
		public Transform swordBody;
		public Transform swordHand;
		public Transform sword;
		public Transform plough;		
	}
}
