using FENRIREX;
using UnityEngine;

/// <summary>
/// In-game pause menu. Its object is the panel: it listens from Awake on and then hides itself.
/// NotificationShowPausePanel {show} opens it and pauses, or closes it and resumes; while blocked
/// (world map or options open) or while the quit confirm is up, the pause input does nothing.
/// </summary>
public class PauseViewController : ViewController
{
	public const string NotificationShowPausePanel = "NotificationShowPausePanel";
	public const string NotificationBlockPausePanel = "NotificationBlockPausePanel";
	public const string NotificationUnlockPausePanel = "NotificationUnlockPausePanel";

	public GameSettingsViewController gameSettingsViewController;
	public ConfirmQuitViewController confirmQuitViewController;

	private bool isBlocked;

	public override void Awake()
	{
		base.Awake();
		NotificationCenter.AddObserver(this, NotificationShowPausePanel, OnShowPausePanel);
		NotificationCenter.AddObserver(this, NotificationBlockPausePanel, OnBlockPausePanel);
		NotificationCenter.AddObserver(this, NotificationUnlockPausePanel, OnUnlockPausePanel);
		gameObject.SetActive(false);
	}

	public override void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, NotificationShowPausePanel, OnShowPausePanel);
		NotificationCenter.RemoveObserver(this, NotificationBlockPausePanel, OnBlockPausePanel);
		NotificationCenter.RemoveObserver(this, NotificationUnlockPausePanel, OnUnlockPausePanel);
		base.OnDestroy();
	}

	private void OnShowPausePanel(Notification notification)
	{
		if (isBlocked || confirmQuitViewController.gameObject.activeSelf || notification.Data.Count < 1)
		{
			return;
		}

		if ((bool)notification.Data["show"])
		{
			GameController.Instance.PauseGame();
			gameObject.SetActive(true);
			StartCoroutine(TransitionInRoutine());
		}
		else
		{
			GameController.Instance.Unpause();
			if (gameObject.activeSelf)
			{
				TransitionToViewController(null);
			}
		}
	}

	private void OnBlockPausePanel(Notification notification)
	{
		isBlocked = true;
	}

	private void OnUnlockPausePanel(Notification notification)
	{
		isBlocked = false;
	}

	/// <summary>
	/// Options come back here; GameSettingsViewController frees the panel on its way back.
	/// </summary>
	private void btn_options_OnClick()
	{
		AudioController.Play("ButtonPress");
		isBlocked = true;
		gameSettingsViewController.backViewController = this;
		TransitionToViewController(gameSettingsViewController);
	}

	/// <summary>
	/// The confirm takes over: its Yes returns to the main menu, its No resumes the game.
	/// </summary>
	private void btn_quit_OnClick()
	{
		AudioController.Play("ButtonPress");
		TransitionToViewController(confirmQuitViewController);
	}
}
