/*
 * Fades a game-over panel in or out when notifications arrive through NotificationCenter, and sets
 * the headline text on the "lbl_you_died" child label. Start hides the panel and continue text,
 * registers both observers, and caches the label's default text and the continue text's start
 * scale; OnDestroy removes the observers. A show request picks a subtitle from the end type or the
 * supplied text, stops the music, plays a sound, and starts coroutines that ease the main camera's
 * colour correction, vignette and field of view. Both show and hide fade the panel and the
 * continue text with gameOverFadeCurve. After the panel has faded in, a looping coroutine pulses
 * the continue text's scale until a fade-out stops it.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;

public class GameOverViewController : ViewController
{
	public const string NotificationShowGameOverPanel	= "NotificationShowGameOverPanel";
	public const string NotificationSetGameOverText 	= "NotificationSetGameOverText";

	public UIWidget gameOverPanel;
	public Transform continueTextTransform;
	public AnimationCurve gameOverFadeCurve = new AnimationCurve();
	public AnimationCurve pressContinueScaleCurve = new AnimationCurve();
	/// <summary>
	/// Captured in Start; PressContinueScaleRunner multiplies it by the pulse curve, so the pulse
	/// is relative to the original size.
	/// </summary>
	private Vector3 continueTextTransformStartScale;

	private SOGameOverSubTitles soGameOverSubTitles;

	private UILabel youDiedLabel;
	/// <summary>
	/// The label text as it was at Start; ShowGameOver picks an end-type subtitle only while the
	/// label still shows this text.
	/// </summary>
	private string defaultDiedText = string.Empty;

	// Use this for initialization
	void Start ()
	{
		// The panel starts invisible, so the first show request fades it in from zero.
		gameOverPanel.alpha = 0.0f;
		continueTextTransformStartScale = continueTextTransform.localScale;
		NotificationCenter.AddObserver(this, NotificationShowGameOverPanel, ShowGameOver);
		NotificationCenter.AddObserver(this, NotificationSetGameOverText, 	SetGameOverText);
		soGameOverSubTitles = Resources.Load<SOGameOverSubTitles>("HUDGameOverSubTitles");
		youDiedLabel = this.FindChildWithName<UILabel>("lbl_you_died");


		UILabel lbl_continue_game = continueTextTransform.GetComponent<UILabel>();
		if (lbl_continue_game != null)
		{
			lbl_continue_game.alpha = 0.0f;
		}

		// Read after the label lookup above; ShowGameOver compares against it to tell whether
		// SetGameOverText has already replaced the text.
		defaultDiedText = youDiedLabel.text;
	}

	public override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, NotificationShowGameOverPanel, ShowGameOver);
		NotificationCenter.RemoveObserver(this, NotificationSetGameOverText, 	SetGameOverText);

		base.OnDestroy();
	}

	void ShowGameOver(Notification notification)
	{
		// A notification without a "show" key is ignored entirely, and no fade or effect starts.
		if (!notification.Data.ContainsKey("show"))
		{
			return;
		}

		// A null "show" value counts as a hide request; any other value is cast to bool.
		bool show = (notification.Data["show"] == null ? false : (bool)notification.Data["show"]);

		if (show)
		{
			// Try and see which subtitle text we should show
			if (notification.Data.ContainsKey("gameEndType"))
			{
				string gameEndType = (notification.Data["gameEndType"]) as string;
				string subTitle = string.Empty;

				// Once SetGameOverText has replaced the label text, the end type no longer chooses
				// the subtitle.
				if (youDiedLabel.text == defaultDiedText)
				{
					// The end type arrives as a string and is compared with the enum names; any
					// other end type leaves subTitle empty.
					if (gameEndType == MainMissionLogic.GameEndType.PlayerKilled.ToString())
					{
						subTitle = Singleton<TSLocalization>.Instance.GetTranslation("gui_gameover_died_subtitle").ToUpper();
					}
					else if (gameEndType == MainMissionLogic.GameEndType.PlayerCaptured.ToString())
					{
						subTitle = Singleton<TSLocalization>.Instance.GetTranslation("gui_gameover_sneakspotted_subtitle").ToUpper();
					}
				}

				// The notification's own text is used only when no end-type subtitle was chosen.
				string gameOverText = (notification.Data["gameOverText"]) as string;
				if (string.IsNullOrEmpty(subTitle) && !string.IsNullOrEmpty(gameOverText))
				{
					subTitle = gameOverText.ToUpper();
				}

				// An empty subTitle keeps the label's text, such as one set through SetGameOverText.
				if (!string.IsNullOrEmpty(subTitle))
				{
					youDiedLabel.text = subTitle;
				}
			}

			// Music, sound and camera effects run only on show; a hide request just fades the
			// panel and the text out.
			AudioController.StopMusic(0.2f);
			AudioController.Play("MissionGameOver");
			StartCoroutine(FadeCameraSettings());
			StartCoroutine(FadeCameraFOV());
		}

		StartCoroutine(FadeInGameOver(show));
		// A null "waitTime" means no delay before the continue text fades; otherwise the value is
		// cast to float.
		float waitTime = (notification.Data["waitTime"] == null ? 0.0f : (float)notification.Data["waitTime"]);
		StartCoroutine(FadeContinueText(waitTime, show));
	}

	IEnumerator FadeContinueText(float waitTime, bool fadeIn)
	{
		// The panel fade, started at the same time, runs while this wait passes, so the continue
		// text trails it by waitTime seconds.
		yield return new WaitForSeconds(waitTime);

		UILabel continueLabel = continueTextTransform.GetComponent<UILabel>();

		if (continueLabel == null)
		{
			yield break;
		}

		// The fade lasts as long as the time of the curve's last key; for example, a last key at
		// 1.5 gives a 1.5-second fade.
		float totalTime = gameOverFadeCurve[gameOverFadeCurve.length-1].time;

		float currentTime = 0.0f;
		float timeNormal = 0.0f;

		// timeNormal rises from just above 0 and can pass 1 on the last frame, which is why the
		// alpha is snapped after the loop.
		while (totalTime > currentTime)
		{
			currentTime += Time.deltaTime;
			timeNormal = currentTime / totalTime;

			if (fadeIn)
			{
				continueLabel.alpha = gameOverFadeCurve.Evaluate(timeNormal);
			}
			else
			{
				// A fade-out plays the same curve mirrored, so it runs from 1 down to 0.
				continueLabel.alpha = 1.0f - gameOverFadeCurve.Evaluate(timeNormal);
			}

			yield return null;
		}

		// Sets the exact end alpha, because the last frame's evaluation seldom lands exactly on
		// the curve's end.
		if (fadeIn)
		{
			continueLabel.alpha = 1.0f;
		}
		else
		{
			continueLabel.alpha = 0.0f;
		}
	}

	void SetGameOverText(Notification notification)
	{
		if (notification.Data.ContainsKey("gameOverText"))
		{
			string gameOverText = (notification.Data["gameOverText"]) as string;
			
			if (!string.IsNullOrEmpty(gameOverText))
			{
				youDiedLabel.text = gameOverText.ToUpper();
			}
		}
	}

	/// <summary>
	/// Eases the main camera's foreground depth-correction range to 22 and its vignette intensity
	/// to 9 over 4 seconds. It needs both components on Camera.main, and it uses unscaled time so
	/// it still runs while the game's time scale is 0.
	/// </summary>
	IEnumerator FadeCameraSettings()
	{
		Camera playerCamera = Camera.main;
		DepthColorCorrection depthColorCorrection = playerCamera.GetComponent<DepthColorCorrection>();
		Vignetting vignetting = playerCamera.GetComponent<Vignetting>();
		
		float fromRange = depthColorCorrection.foreground.range;
		float toRange = 22.0f;

		float fromIntensity	= vignetting.intensity;
		float toIntensity = 9.0f;

		float time = 0.0f;
		float duration = 4.0f;

		while (time < duration)
		{
			time += Time.unscaledDeltaTime;
			// With ease-out quad, progress is 1 - (1 - t)^2; at half time t = 0.5, which gives
			// 0.75, so most of the change happens early.
			float progress = time / duration;

			// Ease out quad
			progress = 1 - progress;
			progress *= progress;
			progress = 1 - progress;

			depthColorCorrection.foreground.range = Mathf.Lerp(fromRange, toRange, progress);
			vignetting.intensity = Mathf.Lerp(fromIntensity, toIntensity, progress);

			yield return 0;
		}

		depthColorCorrection.foreground.range 	= toRange;
		vignetting.intensity 					= toIntensity;
	}

	/// <summary>
	/// Quadratic ease in and out: t is the elapsed time, b the start, c the total change and d the
	/// duration. When t is d/2 the result is b + c/2, and when t is d it is b + c. The first half
	/// accelerates and the second half decelerates.
	/// </summary>
	float EaseInOutQuad(float t, float b , float c, float d)
	{
		t /= d/2;
		if (t < 1) 
			return c/2*t*t + b;
		t--;
		return -c/2 * (t*(t-2) - 1) + b;
	}

	/// <summary>
	/// Eases the field of view from its current value to 20 over 30 unscaled seconds; for example,
	/// starting at 60 it reaches 40 after 15 seconds.
	/// </summary>
	IEnumerator FadeCameraFOV()
	{
		Camera playerCamera = Camera.main;

		float fromFOV = playerCamera.fieldOfView;
		float toFOV = 20.0f;

		float time = 0.0f;
		float duration = 30.0f;

		while (time < duration)
		{
			time += Time.unscaledDeltaTime;

			playerCamera.fieldOfView = EaseInOutQuad(time, fromFOV, (toFOV - fromFOV), duration);

			yield return 0;
		}

		// Snaps to the target, because the last step's time usually passes the duration slightly.
		playerCamera.fieldOfView = toFOV;
	}

	IEnumerator FadeInGameOver(bool fadeIn)
	{
		// Uses the same curve as FadeContinueText, so the panel and the text fades share a
		// duration.
		float totalTime = gameOverFadeCurve[gameOverFadeCurve.length-1].time;

		float curretTime = 0.0f;
		float timeNormal = 0.0f;

		while (totalTime > curretTime)
		{
			curretTime += Time.deltaTime;
			timeNormal = curretTime / totalTime;

			if (fadeIn)
			{
				gameOverPanel.alpha = gameOverFadeCurve.Evaluate(timeNormal);
			}
			else
			{
				gameOverPanel.alpha = 1.0f - gameOverFadeCurve.Evaluate(timeNormal);
			}

			yield return null;
		}

		if (fadeIn)
		{
			// Started by name, so the StopCoroutine call with the same string on fade-out can end
			// it.
			StartCoroutine("PressContinueScaleRunner");

			gameOverPanel.alpha = 1.0f;
		}
		else
		{
			StopCoroutine("PressContinueScaleRunner");

			gameOverPanel.alpha = 0.0f;
		}
	}

	IEnumerator PressContinueScaleRunner()
	{
		// Each cycle plays the pulse curve forward and then backward, and the cycles repeat while
		// the GameObject stays active.
		while (gameObject.activeSelf)
		{
			float totalTime = pressContinueScaleCurve[pressContinueScaleCurve.length-1].time;

			float curretTime = 0.0f;
			float timeNormal = 0.0f;

			while (totalTime > curretTime)
			{
				curretTime += Time.deltaTime;
				timeNormal = curretTime / totalTime;

				continueTextTransform.localScale = continueTextTransformStartScale * pressContinueScaleCurve.Evaluate(timeNormal);

				yield return null;
			}

			// Runs the curve back from where the forward pass ended, so the scale returns to the
			// curve's start value.
			while (0 < curretTime)
			{
				curretTime -= Time.deltaTime;
				timeNormal = curretTime / totalTime;

				continueTextTransform.localScale = continueTextTransformStartScale * pressContinueScaleCurve.Evaluate(timeNormal);

				yield return null;
			}
		}
	}
}
