// Stand-in for Xft's XWeaponTrail: a sword trail component that is activated and fades out over its given time (game time), drawing nothing.
using UnityEngine;

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		public int MaxFrame = 14;

		float fadeLeft;
		bool fading;

		public bool IsFaded { get; private set; }

		public void Activate()
		{
			gameObject.SetActive(true);
			fading = false;
			IsFaded = false;
		}

		public void StopSmoothly(float fadeTime)
		{
			fading = true;
			fadeLeft = fadeTime;
		}

		void Update()
		{
			if (!fading)
				return;
			fadeLeft -= Time.deltaTime;
			if (fadeLeft <= 0f)
			{
				fading = false;
				IsFaded = true;
			}
		}
	}
}
