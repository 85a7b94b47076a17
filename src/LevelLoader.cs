using UnityEngine;
using System.Collections;

/// <summary>
/// Class to Load a Level and add a small fade-In for SFX
/// </summary>
public class LevelLoader : Singleton<LevelLoader> {
	
	
	public const string NotificationOnFadeOutSFX = "NotificationOnFadeOutSFX";
	public const string NotificationOnLevelLoaded = "NotificationOnLevelLoaded";
	
	
	//Fields
	///////////////////////////////////////////////////////////
	
	private bool isLevelLoaded = false;
	private float timeSinceLoad = 0;
	private float fullSFXVolume;
	// Set from the muting at a load until the fade-in has ended.
	private bool isFadingInSFX = false;
	
	
	//Params
	///////////////////////////////////////////////////////////
	private AsyncOperation sceneLoadingOperation = null;

	
	public static string LoadedLevelName 
	{ 
		get 
		{
			// The name is reread only when the scene index changes. The index starts at -1, so the
			// first read always fetches it.
			int sceneIdx = Application.loadedLevel;
			if(currentLevelIndex != sceneIdx)
				currentLevelName = Application.loadedLevelName;
			currentLevelIndex = sceneIdx;
			return currentLevelName;
		}
	}

	public float TimeSinceSceneLoad
	{
		get{ return this.timeSinceLoad; }
	}
	
	private static string currentLevelName = string.Empty;
	private static int currentLevelIndex = -1;
	
	
	private void Start()
	{
		NotificationCenter.AddObserver(this, NotificationOnFadeOutSFX, OnFadeOutSFX);
	}
	
	private void Update()
	{
		if(isLevelLoaded)
			timeSinceLoad += Time.deltaTime;
	}
	
	private void OnLevelWasLoaded()
	{	
		isLevelLoaded = true;
		// Stops any fade or notification still running from an earlier load.
		StopAllCoroutines();
		
		// Read before muting so the fade ends at the volume that was set. While an earlier fade-in
		// has not ended, the volume is its muted or partial one, so the full volume stays.
		if(!isFadingInSFX)
			fullSFXVolume = AudioController.GetCategoryVolume("SFX");
		isFadingInSFX = true;
		//Set SFX-Volume to basically 0, so that no sounds from the old scene will play right at the new scenes beginning
		AudioController.SetCategoryVolume("SFX", 0.01f);
		StartCoroutine(FadeInSFX());
		
		StartCoroutine(SendNotificationOnDoneLoading(sceneLoadingOperation));
	}
	
	private IEnumerator FadeInSFX()
	{
		if(sceneLoadingOperation != null)
		{
			// Unity holds a load at 0.9 progress while activation is off. Activation is allowed
			// again once that point is reached.
			sceneLoadingOperation.allowSceneActivation = false;
			while(sceneLoadingOperation.progress < 0.9f)
				yield return null;
			sceneLoadingOperation.allowSceneActivation = true;
		}
		sceneLoadingOperation = null;
		
		// Unscaled time, so this pause also ends while the time scale is zero.
		yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(1f));
		
		float fadeInTime = SOGameSettings.Instance.fadeInTimeSFX;
		float startTime = Time.time;
		float currentTime = startTime;
		float endTime = startTime + fadeInTime;
		
		// A fade time of zero or less skips the loop and sets full volume at once.
		while(currentTime < endTime)
		{
			// Example: a 2 s fade, 0.5 s in, with full volume 0.8 gives 0.25 * 0.8 = 0.2.
			float lerpVal = (currentTime - startTime) / (endTime - startTime);
			float curVolume = lerpVal * fullSFXVolume;
			AudioController.SetCategoryVolume("SFX", curVolume);
			
			currentTime += Time.deltaTime;
			yield return null;
		}
		
		// The loop stops before lerpVal reaches 1, so the full volume is set exactly here.
		AudioController.SetCategoryVolume("SFX", fullSFXVolume);
		isFadingInSFX = false;
	}
	
	
	private void OnFadeOutSFX(Notification notification) { AudioController.StopCategory("SFX", SOGameSettings.Instance.fadeOutTimeSFX); }
	
	public AsyncOperation LoadLevelASync(string sceneName)
	{
		StopAllCoroutines();
		isLevelLoaded = false;
		timeSinceLoad = 0f;
		sceneLoadingOperation = Application.LoadLevelAsync(sceneName);
		
		return sceneLoadingOperation;
	}
	
	private IEnumerator SendNotificationOnDoneLoading(AsyncOperation async)
	{
		if(async != null)
		{
			while(async.progress < 0.9f)
				yield return new WaitForEndOfFrame();
		}
		
		//Set Terrain PhysicMaterial
		GameObject terrainObject = GameObject.Find("Terrain");
		if(terrainObject != null)
		{
			Terrain terrain = terrainObject.GetComponentInChildren<Terrain>();
			if(terrain != null)
				terrain.terrainData.physicMaterial = SOGameSettings.Instance.terrainPhysicMaterial;
		}
		
		// Posted after the terrain material is set, so listeners see the updated terrain.
		NotificationCenter.PostNotification(NotificationOnLevelLoaded, this, null);
	}
}
