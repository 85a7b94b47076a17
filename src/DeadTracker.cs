using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the ragdolls of the dead. Past maxDead the oldest is removed with its blood decal and the
/// weapons it dropped. A new level starts with none.
/// </summary>
public class DeadTracker : Singleton<DeadTracker>
{
	private class Dead
	{
		public Transform hips;
		public int groundBloodDrawIndex;
		public List<Transform> droppedWeapons;
	}

	public int maxDead = 10;

	private List<Dead> deads = new List<Dead>();

	public void AddDead(Transform hips, int groundBloodDrawIndex, List<Transform> droppedWeapons)
	{
		deads.Add(new Dead { hips = hips, groundBloodDrawIndex = groundBloodDrawIndex, droppedWeapons = droppedWeapons });

		while(deads.Count > maxDead)
		{
			Dead oldest = deads[0];
			deads.RemoveAt(0);

			// The hips' root is the model that Character.Die left behind.
			Destroy(oldest.hips.root.gameObject);

			// The drawer Character.OnDead found or created by this name.
			GameObject.Find("GroundBloodDrawer").GetComponent<GroundBloodDrawer>().IndexedRemove(oldest.groundBloodDrawIndex);

			foreach(Transform weapon in oldest.droppedWeapons)
			{
				Destroy(weapon.gameObject);
			}
		}
	}

	/// <summary>
	/// The dead and the blood drawer of the last level are gone with it.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		deads.Clear();
	}
}
