/*
 * When fired, it posts NotificationShowSavingSpinner carrying showSpinner. It then saves game data
 * under the parent object's name as level and this object's name as save point, and passes control
 * on through FireNext.
 */
using UnityEngine;
using System.Collections;

public class CDSavepoint : TSBaseScript 
{
    #region MemberFields

    public bool showSpinner = true;

    #endregion MemberFields

    #region Methods

    public override void FireAction()
	{
		SaveProgress();

		FireNext();
	}

	private void SaveProgress()
	{
        string levelName = this.transform.parent.name;
        string savePointName = this.transform.name;

        Hashtable notificationValues = new Hashtable();
        notificationValues["showSpinner"] = this.showSpinner;
        NotificationCenter.PostNotification("NotificationShowSavingSpinner", this, notificationValues);

        Singleton<GameState>.Instance.SaveGameData(levelName, savePointName);
	}

    /// <summary>
    /// Continues the chain without saving.
    /// </summary>
    public void LoadPoint()
    {
        FireNext();
    }

    #endregion Methods
}
