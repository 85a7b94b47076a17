/*
 * Drives a full-screen blood overlay and a low-health sound from the player's health. The overlay
 * eases toward the current health instead of jumping to it. Three coroutines start here: one fades
 * textures and volume, one loops a pulse value that some textures multiply into their alpha, and
 * one flashes a separate texture on each hit. A hit notification restarts only the flash.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public class BloodFadeViewController : ViewController
{
    [System.Serializable]
    public class FadeTexture
    {
        public UITexture Texture;
        public AnimationCurve FadeCurve;
        public bool UseAnimadedCurve;
    }

	public List<FadeTexture> FadeTextures = new List<FadeTexture>();
	public AnimationCurve getHitCurve;
	public UITexture getHitTexture;
	public AnimationCurve animadedCurve;
	public AnimationCurve soundCurve;
	
	public float fillRate = 1f;
	
	/// <summary>
	/// Set from the low-health sound started in Start, and set to null once a fade-out has begun on
	/// death, so that no later frame writes to it.
	/// </summary>
	private AudioObject bloodFadeAudio;
	private float healthPercentage;
	private float animatedPercentage;

	private void Start()
	{
		StartCoroutine(UpdateFadeTexturesRoutine());
		StartCoroutine(AnimatedPercentageRoutine());
		this.bloodFadeAudio = AudioController.Play("PlayerLowHealth");
		if (this.bloodFadeAudio != null)
		{
			// Kept near silent until UpdateFadeTexturesRoutine sets the first volume from
			// soundCurve.
			this.bloodFadeAudio.volumeItem = 0.01f;
		}
		
		
		NotificationCenter.AddObserver(this, "NotificationOnPlayerGotHit", OnPlayerGotHit);
	}

	public override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "NotificationOnPlayerGotHit", OnPlayerGotHit);
		base.OnDestroy();
	}
	
	
	private void OnPlayerGotHit(Notification notification)
	{
		getHitTexture.alpha = 0f;
		// The flash is started by name so that it can be stopped by name, which restarts it from
		// zero on each new hit.
		StopCoroutine("AnimatedGetHitRoutine");
		StartCoroutine("AnimatedGetHitRoutine");
	}

	private IEnumerator UpdateFadeTexturesRoutine()
	{
		Player player = null;
		// Waits one frame at a time until the player exists.
		while (player == null)
		{
			player = CharactersController.Instance.player;
			yield return null;
		}

		healthPercentage = player.GetHealthPercentage();
		float healthShowedPercentage = healthPercentage;

		foreach (FadeTexture fadeTexture in FadeTextures)
		{
			// Curves are sampled at the missing health. At 0.3 health, each curve is read at 0.7.
			fadeTexture.Texture.alpha = fadeTexture.FadeCurve.Evaluate(1f - healthShowedPercentage);
		}
		if (this.bloodFadeAudio != null)
		{
			this.bloodFadeAudio.volumeItem = this.soundCurve.Evaluate(1f - healthShowedPercentage);
		}
		
		while (gameObject.activeSelf)
		{
			// The shown value advances on every frame until it has reached the real health.
			if (healthShowedPercentage == player.GetHealthPercentage())
			{
				// While the shown value equals the real health, nothing is recomputed, so alpha
				// and volume keep their last values.
				yield return null;
				continue;
			}
			healthPercentage = player.GetHealthPercentage();
			if (healthPercentage < healthShowedPercentage)
			{
				// With fillRate 1, deltaTime 0.02, shown 0.8 and health 0.5, this step gives 0.78.
				// The clamp stops it at 0.5, so the drop takes about 0.3 s.
				healthShowedPercentage = Mathf.Clamp(healthShowedPercentage - fillRate * Time.deltaTime, healthPercentage, healthShowedPercentage);
			}
			else
			{
				healthShowedPercentage = Mathf.Clamp(healthShowedPercentage + fillRate * Time.deltaTime, healthShowedPercentage, healthPercentage);
			}

			foreach (FadeTexture fadeTexture in FadeTextures)
			{
				if (fadeTexture.UseAnimadedCurve)
				{
					fadeTexture.Texture.alpha = animatedPercentage * fadeTexture.FadeCurve.Evaluate(1f - healthShowedPercentage);
				}
				else
				{
					fadeTexture.Texture.alpha = fadeTexture.FadeCurve.Evaluate(1f - healthShowedPercentage);
				}
			}
			if (this.bloodFadeAudio != null)
			{
				this.bloodFadeAudio.volumeItem = this.soundCurve.Evaluate(1f - healthShowedPercentage);
				
				if (player.IsDead())
				{
					this.bloodFadeAudio.stopAfterFadeOut = true;
					this.bloodFadeAudio.FadeOut(1.0f);
					// Set to null so that the fade-out is started only once.
					this.bloodFadeAudio = null;
				}
			}
			yield return null;
		}
		
		
		if (this.bloodFadeAudio != null && player.IsDead())
		{
			this.bloodFadeAudio.stopAfterFadeOut = true;
			this.bloodFadeAudio.FadeOut(1.0f);
			this.bloodFadeAudio = null;
		}
	}

	private IEnumerator AnimatedPercentageRoutine()
	{
		// Needs at least one key on the curve. It plays from 0 to the last key's time, then
		// repeats without end.
		float totalTime = animadedCurve[animadedCurve.length - 1].time;
		float currentTime = 0f;
		while (gameObject.activeSelf)
		{
			while (currentTime < totalTime)
			{
				currentTime += Time.deltaTime;
				animatedPercentage = animadedCurve.Evaluate(currentTime);
				yield return null;
			}
			currentTime = 0f;
			yield return null;
		}
	}

	private IEnumerator AnimatedGetHitRoutine()
	{
		float totalTime = getHitCurve[getHitCurve.length - 1].time;
		float currentTime = 0f;
		while (currentTime < totalTime)
		{
			currentTime += Time.deltaTime;
			getHitTexture.alpha = getHitCurve.Evaluate(currentTime);
			yield return null;
		}
		getHitTexture.alpha = 0f;
		currentTime = 0f;
	}
}
