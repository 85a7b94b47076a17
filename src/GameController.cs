/*
 * Keeps the game's pause state and gamepad rumble through one shared instance. Pausing sets
 * Time.timeScale to zero and remembers the previous scale so that unpausing can restore it. Each
 * frame it watches for input from the device type that is not currently active, then switches
 * PlayerValues.ActiveControllerType and posts a device-changed notification. Vibrate starts a
 * coroutine that fades both motors of the first gamepad linearly to zero, replacing any rumble
 * already running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;

public class GameController : Singleton<GameController>
{
	public const string NotificationMenuAdvance = "NotificationMenuAdvance";
	public const string NotificationMenuBack = "NotificationMenuBack";

	public LanguageSetting activeLanguageSetting;

	public bool isPaused = false;

	public static float powerLeftVal;
	public static float powerRightVal;

	public Dictionary<string, DataLocalizationRow> activeLocalizationRows = new Dictionary<string, DataLocalizationRow>();

	private bool isVibrating = false;
	private float vibrateTime = 0.0f;

	private Coroutine currentVibrateRoutine;

	/// <summary>
	/// This scale is restored on unpause. It is saved only while timeScale is non-zero, so pausing
	/// twice never stores 0. For example, a slow-motion scale of 0.5 survives a pause and resume.
	/// </summary>
	private float playTimeScale = 1.0f;
	public static float pierGotHitVibrateMultiplier = 0.6f;
	
	public void TogglePause ()
	{
		isPaused = !isPaused;
		if (isPaused)
		{
			if (Time.timeScale != 0)
			{
				playTimeScale = Time.timeScale;
			}
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = playTimeScale;
		}
	}

	public void PauseGame ()
	{
		isPaused = true;
		if (Time.timeScale != 0)
		{
			playTimeScale = Time.timeScale;
		}
		Time.timeScale = 0;
	}

	public void Unpause ()
	{
		isPaused = false;
		Time.timeScale = playTimeScale;
	}
	
	void Update()
	{
		CheckForActiveController();
	}

	private void CheckForActiveController()
	{
		// Only the inactive device type is polled. While gamepad is not active it looks for
		// gamepad buttons or axes. Once gamepad is active, the second branch's condition is always
		// true, so it looks for keys or mouse buttons instead.
		if (PlayerValues.ActiveControllerType != ControllerType.Gamepad)
		{
			KeyCode buttonPress = GamepadConfigController.CheckButtons ();
			string axis = GamepadConfigController.CheckAxis ();

			if (buttonPress != KeyCode.None ||
				!string.IsNullOrEmpty (axis))
			{
				PlayerValues.ActiveControllerType = ControllerType.Gamepad;
				NotificationCenter.PostNotification ("NotificationOnActiveDeviceChanged", this, null);
			}
		}
		else if (PlayerValues.ActiveControllerType != ControllerType.KeyboardMouse)
		{
			KeyCode buttonPress = KeyboardConfigController.CheckButtons ();
			KeyCode mouseButtons = KeyboardConfigController.CheckMouse ();
			if (buttonPress != KeyCode.None ||
			    mouseButtons != KeyCode.None)
			{
				PlayerValues.ActiveControllerType = ControllerType.KeyboardMouse;
				NotificationCenter.PostNotification ("NotificationOnActiveDeviceChanged", this, null);
			}
		}
	}
	
	public void OnApplicationQuit()
	{
		
	}
	
	public static void Vibrate(float powerLeft, float powerRight, float duration)
	{
		Instance.Vibrate(powerLeft, powerRight, duration, false);
	}
	
    private void Vibrate(float powerLeft, float powerRight, float duration, bool isStatic)
	{
		// Stopping the earlier routine keeps two fades from writing to the motors at once; the new
		// routine sets the motors on its first frame.
		if (currentVibrateRoutine != null)
		{
			StopCoroutine(currentVibrateRoutine);
		}
		currentVibrateRoutine = StartCoroutine(VibrateRoutine(powerLeft, powerRight, duration));
	}

	private IEnumerator VibrateRoutine(float powerLeft, float powerRight, float vibrateTime)
	{
		isVibrating = true;

		float currentTime = 0.0f;
		powerLeftVal = powerLeft;
		powerRightVal = powerRight;

		while (currentTime < vibrateTime)
		{
			// Power falls linearly with elapsed time. With a duration of 1 and a left power of
			// 0.8, at 0.25 seconds the left motor gets 0.8 * 0.75 = 0.6. A duration of zero or
			// less skips the loop and just stops the motors.
			float norm = currentTime / vibrateTime;
			float vibPowerLeft = powerLeftVal * (1.0f - norm);
			float vibPowerRight = powerRightVal * (1.0f - norm);
			GamePad.SetVibration(PlayerIndex.One, vibPowerLeft, vibPowerRight);

			// This uses scaled time, so while the game is paused the fade stops advancing and the
			// motors hold their current level.
			currentTime += Time.deltaTime;
			yield return null;
		}
		GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
		isVibrating = false;
	}
}
