/*
 * Shows a spinner widget during loading and saving. On start it fades in the loading indicator,
 * waits a configured time, fades it out, and only then listens for save and load notifications.
 * One endless coroutine rotates the sprite that matches the active label, while other coroutines
 * fade the shared widget's alpha along animation curves. The saving indicator fades out by itself
 * after a fixed delay, and the loading one is hidden by a coroutine that a new show can stop.
 */
using UnityEngine;
using System.Collections;
using FENRIREX;

public class SpinnerViewController : ViewController
{
	public const string NotificationShowSavingSpinner = "NotificationShowSavingSpinner";
	public const string NotificationShowLoadingSpinner = "NotificationShowLoadingSpinner";
	
	public float spinnerRotationSpeed = 360f;
	public float showSaveSpinnerTime = 5f;

	public AnimationCurve fadeOutCurve;
	public AnimationCurve fadeInCurve;
	
	private UISprite loadingSpinnerSprite;
	private UISprite savingSpinnerSprite;
	private UILabel savingLabel;
	private UILabel loadingLabel;
	private UIWidget spinnerWidget;
	
	private IEnumerator Start() 
	{
		this.loadingSpinnerSprite = FindChildWithName<UISprite>("img_spinner_load");
		this.savingSpinnerSprite = FindChildWithName<UISprite>("img_spinner_save");
		this.savingLabel = FindChildWithName<UILabel>("lbl_saving");
		this.loadingLabel = FindChildWithName<UILabel>("lbl_loading");
		this.spinnerWidget = FindChildWithName<UIWidget>("loading");
		
		this.savingLabel.gameObject.SetActive(false);
		
		StartCoroutine(RotateSpinnerRunner());
		
		ShowLoadingSpinner();
		
		yield return new WaitForSeconds(SOGameSettings.Instance.LoadingFadeWaitingTime);
		
		HideLoadingSpinner();
		
		// Observers are registered only after the first fade-out, so notifications sent before
		// then are not handled here.
		NotificationCenter.AddObserver(this, NotificationShowSavingSpinner, ShowSavingSpinner);
		NotificationCenter.AddObserver(this, NotificationShowLoadingSpinner, ShowLoadingSpinner);
	}

	public override void OnDestroy() 
	{
		NotificationCenter.RemoveObserver(this, NotificationShowSavingSpinner, ShowSavingSpinner);
		NotificationCenter.RemoveObserver(this, NotificationShowLoadingSpinner, ShowLoadingSpinner);
		
		base.OnDestroy();
	}
	
	private void ShowSavingSpinner(Notification notification) 
	{
		// Only an explicit false under "showSpinner" suppresses the spinner; empty data or a
		// missing key still shows it.
		if (notification.Data.Count > 0 && 
			notification.Data.ContainsKey("showSpinner") && 
			!(bool)notification.Data["showSpinner"]) 
		{
			return;
		}
		
		this.savingLabel.gameObject.SetActive(true);
		
		StartCoroutine(FadeWidget(fadeInCurve, spinnerWidget));
		StartCoroutine(HideSavingSpinner());
	}
	
	private IEnumerator HideSavingSpinner() 
	{
		yield return new WaitForSeconds(showSaveSpinnerTime);
		
		yield return StartCoroutine(FadeWidget(fadeOutCurve, spinnerWidget));
		this.savingLabel.gameObject.SetActive(false);
	}
	
	private void ShowLoadingSpinner(Notification notification = null) 
	{
		// Stopping by name works only because the hide runner is started with its string name, so
		// a show cancels a pending hide.
		StopCoroutine("HideLoadingSpinnerRunner");
		
		this.loadingLabel.gameObject.SetActive(true);
		 
		StartCoroutine(FadeWidget(fadeInCurve, spinnerWidget));
	}
	
	private void HideLoadingSpinner(Notification notification = null) 
	{
		
		StartCoroutine("HideLoadingSpinnerRunner");
	}

	private IEnumerator HideLoadingSpinnerRunner() 
	{

		yield return StartCoroutine(FadeWidget(fadeOutCurve, spinnerWidget));
		this.loadingLabel.gameObject.SetActive(false);
	}
	
	private IEnumerator RotateSpinnerRunner() 
	{
		while(true) 
		{
			UISprite spinnerSprite = GetSpinnerSprite();
			
			if (spinnerSprite != null) 
			{
				spinnerSprite.transform.Rotate(Vector3.back, Time.deltaTime * spinnerRotationSpeed);
			}
			
			yield return null;
		}
	}
		
	private UISprite GetSpinnerSprite() 
	{
		// The loading sprite wins while its label is active; otherwise the saving sprite turns,
		// even when its label is hidden.
		if (this.loadingLabel.gameObject.activeSelf) 
		{
			return this.loadingSpinnerSprite;
		}
		
		return this.savingSpinnerSprite;
	}
	
	private IEnumerator FadeWidget(AnimationCurve curve, UIWidget widget) 
	{
		float startTime = Time.unscaledTime;
		// The fade lasts until the last key's time, so a last key at 0.5 gives half a second,
		// measured in unscaled time so a zero time scale does not stall it.
		float endTime = Time.unscaledTime + curve[(curve.length - 1)].time;
		
		while(Time.unscaledTime < endTime) 
		{
			widget.alpha = curve.Evaluate(Time.unscaledTime - startTime);
			yield return null;
		}
		
		// Setting the last key's value ensures the fade ends exactly there, since the loop's final
		// frame can stop short of it.
		widget.alpha = curve[(curve.length - 1)].value;
	}
}
