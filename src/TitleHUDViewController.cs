/*
 * Shows on-screen titles: an area title when a message or area-title notification arrives, and
 * chapter titles when a main mission starts or is completed. Area titles play at once, while
 * mission titles go into a list that MessageQueueRoutine shows one at a time. Both paths fade the
 * same widget along an AnimationCurve in unscaled time and play a sound after a set delay. Start
 * must run first, since it finds the labels every handler uses and registers the handlers that
 * OnDestroy removes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleHUDViewController : FENRIREX.ViewController
{
	public const string NotificationShowMessage = "NotificationShowTitlesMessage";
	public const string NotificationShowAreaTitle = "NotificationShowAreaTitle";
	
	/// <summary>
	/// Alpha over seconds for area titles; the time of its last key sets how long the fade runs.
	/// </summary>
	public AnimationCurve areaTitleFadeCurve;
	public AnimationCurve missionFadeCurve;
	public SOAreaTitles soAreaTitles;
	
	UILabel areaNameLabel;
	UILabel chapterLabel;
	UILabel chapterNameLabel;
	UILabel chapterCompletedLabel;
	
	/// <summary>
	/// Seconds to wait after an area title appears before its sound plays.
	/// </summary>
	public float areaTitleAudioTime = 1;
	public float missionAudioTime = 1;
	
	/// <summary>
	/// Pending mission titles, oldest first; the head entry stays in the list until its fade has
	/// finished.
	/// </summary>
	List<MissionTitles> missionTitleList = new List<MissionTitles>();
	
	private class MissionTitles
	{
		public string chapterTitle;
		public string chapterText;
		public bool completed;
	}

	void Start ()
	{
		areaNameLabel = this.FindChildWithName<UILabel>("lbl_area_name");
		chapterLabel = this.FindChildWithName<UILabel>("lbl_chapter");
		chapterNameLabel = this.FindChildWithName<UILabel>("lbl_chapter_name");
		chapterCompletedLabel = this.FindChildWithName<UILabel>("lbl_completed_failed");
		
		areaNameLabel.gameObject.SetActive(false);
		chapterLabel.gameObject.SetActive(false);
		chapterNameLabel.gameObject.SetActive(false);
		chapterCompletedLabel.gameObject.SetActive(false);
		
		// Starting at alpha 0, and giving the AnchoringUtility the same value, keeps the HUD
		// invisible until a curve raises it.
		Widget.alpha = 0;
		AnchoringUtility moveUtil = GetComponent<AnchoringUtility>();
		moveUtil.InitialAlpha = 0;
		
		StartCoroutine(MessageQueueRoutine());
		
		NotificationCenter.AddObserver(this, NotificationShowMessage, OnShowMessage);
		NotificationCenter.AddObserver(this, NotificationShowAreaTitle, OnShowAreaName);
		NotificationCenter.AddObserver(this, "NotificationMainMissionUpdated", OnNewMission);
		NotificationCenter.AddObserver(this, "NotificationMainMissionCompleted", OnMissionCompleted);
	}

	public override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, NotificationShowMessage, OnShowMessage);
		NotificationCenter.RemoveObserver(this, NotificationShowAreaTitle, OnShowAreaName);
		NotificationCenter.RemoveObserver(this, "NotificationMainMissionUpdated", OnNewMission);
		NotificationCenter.RemoveObserver(this, "NotificationMainMissionCompleted", OnMissionCompleted);
		
		base.OnDestroy();
	}

	void OnShowMessage(Notification notification)
	{
		// Data[0] must hold the title string; a second entry, if present, replaces the default
		// sound name.
		string title		= (string)notification.Data[0];
		string audioName	= "AreaLoadedTitle";
		
		if(notification.Data.Count > 1)
		{
			audioName	= (string) notification.Data[1];
		}
		
		areaNameLabel.text = title;
		areaNameLabel.gameObject.SetActive(true);
		
		chapterLabel.gameObject.SetActive(false);
		chapterNameLabel.gameObject.SetActive(false);
		chapterCompletedLabel.gameObject.SetActive(false);
		
		StartCoroutine(PlayAudioAt(areaTitleAudioTime, audioName));
		// Runs at once, separate from the mission queue.
		StartCoroutine(PlayWidgetAnimations(areaTitleFadeCurve));
	}

	void OnShowAreaName(Notification notification)
	{
		// The title comes from the currently loaded level's name, not from the notification.
		areaNameLabel.text = DialogCenter.GetAreaName(LevelLoader.LoadedLevelName);
		areaNameLabel.gameObject.SetActive(true);
		
		chapterLabel.gameObject.SetActive(false);
		chapterNameLabel.gameObject.SetActive(false);
		chapterCompletedLabel.gameObject.SetActive(false);
		
		StartCoroutine(PlayAudioAt(areaTitleAudioTime, "AreaLoadedTitle"));
		StartCoroutine(PlayWidgetAnimations(areaTitleFadeCurve));
	}
	
	void OnNewMission(Notification notification)
	{
		// Notifications without a "missionName" entry, or naming a mission with no chapter
		// container, are ignored.
		if(notification.Data.ContainsKey("missionName") == false)
		{
			return;
		}
		
		string missionName = notification.Data["missionName"] as string;
		MissionChapter container = DialogCenter.GetMissionChapterContainer(missionName);
		
		if(container == null)
		{
			return;
		}
		
		areaNameLabel.gameObject.SetActive(false);
				
		chapterLabel.gameObject.SetActive(true);
		chapterNameLabel.gameObject.SetActive(true);
		
		// Only queued here; MessageQueueRoutine sets the label texts when this entry reaches the
		// front.
		missionTitleList.Add(new MissionTitles(){chapterText = container.SubTitle, chapterTitle = container.Title});
	}
	
	void OnMissionCompleted(Notification notification)
	{
		if(notification.Data.ContainsKey("missionName") == false)
		{
			return;
		}
		
		string missionName = notification.Data["missionName"] as string;
		MissionChapter container = DialogCenter.GetMissionChapterContainer(missionName);
		
		if(container == null)
		{
			return;
		}
		
		areaNameLabel.gameObject.SetActive(false);
				
		chapterLabel.gameObject.SetActive(true);
		chapterNameLabel.gameObject.SetActive(true);
		
		missionTitleList.Add(new MissionTitles(){chapterText = container.SubTitle, chapterTitle = container.Title, completed = true});
	}
	
	public IEnumerator MessageQueueRoutine()
	{
		// Checks the list once per frame for as long as the object is active.
		while(this.gameObject.activeSelf)
		{
			if(missionTitleList.Count > 0)
			{
				MissionTitles missionTitles = missionTitleList[0];
				
				chapterLabel.text = missionTitles.chapterTitle;
				chapterNameLabel.text = missionTitles.chapterText;
				chapterCompletedLabel.gameObject.SetActive(missionTitles.completed);
				
				if(missionTitles.completed == true)
				{
					StartCoroutine(PlayAudioAt(missionAudioTime, "MissionCompleted"));
					// Waiting on the fade holds back the next entry, so two missions posted in the
					// same frame show one after the other.
					yield return StartCoroutine(PlayWidgetAnimations(missionFadeCurve));
				}
				else
				{
					StartCoroutine(PlayAudioAt(missionAudioTime, "MissionStarted"));
					yield return StartCoroutine(PlayWidgetAnimations(missionFadeCurve));
				}
				
				missionTitleList.Remove(missionTitles);
			}
			
			yield return null;
		}
	}
	
	IEnumerator PlayWidgetAnimations(AnimationCurve alphaCurve)
	{
		float startTime = Time.unscaledTime;
		// The duration is the time of the curve's last key, so a curve ending at 2.5 s fades for
		// 2.5 s; the curve needs at least one key. Unscaled time keeps the fade running when
		// Time.timeScale is 0.
		float endTime = Time.unscaledTime + alphaCurve[alphaCurve.length - 1].time;
		
		while(Time.unscaledTime < endTime)
		{
			Widget.alpha = alphaCurve.Evaluate(Time.unscaledTime - startTime);
			yield return null;
		}
		// Sets the curve's end value once more, since the loop's last frame can fall short of
		// endTime.
		Widget.alpha = alphaCurve.Evaluate(endTime - startTime);
	}
	
	IEnumerator PlayAudioAt(float time, string audioName)
	{
		// WaitForSeconds counts scaled time, unlike the fade.
		yield return new WaitForSeconds(time);
		AudioController.Play(audioName);
	}
}
