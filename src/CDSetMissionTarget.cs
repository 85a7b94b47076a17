using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds or removes the mission's map targets; an empty list clears them all.
/// </summary>
public class CDSetMissionTarget : TSBaseScript
{
	[System.Serializable]
	public class SetTargetData
	{
		public string targetName;
		public bool toRemove;
		/// <summary>
		/// The marker icon; empty takes the default target icon.
		/// </summary>
		public string imageName;
	}

	public List<SetTargetData> targets = new List<SetTargetData>();

	public override void FireAction()
	{
		Singleton<MissionObjectsDataContainer>.Instance.SetCurrentTargets(targets);
		FireNext();
	}
}
