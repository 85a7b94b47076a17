using UnityEngine;

/// <summary>
/// A numbered place in a level. On "SpawnPoint" it puts the player here when key 0 holds its
/// number, and the player's camera target here when key 1 does.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
	public int SpawnPointNumber = 1;

	private void Awake()
	{
		NotificationCenter.AddObserver(this, "SpawnPoint", OnSpawnPoint);
	}

	private void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "SpawnPoint", OnSpawnPoint);
	}

	private void OnSpawnPoint(Notification notification)
	{
		if (SpawnPointNumber.Equals(notification.Data[0]))
		{
			Transform player = Singleton<CharactersController>.Instance.player.transform;
			player.position = transform.position;
			player.rotation = transform.rotation;
			// Warps the agent and snaps the camera to the new place.
			player.SendMessage("OnTeleport");
		}

		if (SpawnPointNumber.Equals(notification.Data[1]))
		{
			// Detached so that placing the player afterwards doesn't drag it along; MoveIntoScreen
			// walks the player in towards it and StartCamera attaches it again.
			Transform cameraTarget = Singleton<CharactersController>.Instance.playerCameraTarget;
			cameraTarget.parent = null;
			cameraTarget.position = transform.position;
		}
	}
}
