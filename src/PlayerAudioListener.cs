/*
 * Unparents this object at start, then each frame sets its position 1.8 units above the player and
 * its rotation to the camera's yaw, skipping either step while player or camera is null.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Character/Player/PlayerAudioListener")]
public class PlayerAudioListener : MonoBehaviour {
	
	private Transform _myTrans;
	
	public void Start () {
		_myTrans = transform;
		_myTrans.parent = null;
	}
	
	public void Update () {
		// Update Camera
		PlayerCamera playerCamera = Singleton<CharactersController>.Instance.playerCamera;
		if (playerCamera != null) {
			// Only the camera's Y Euler angle is kept, so camera pitch and roll never tilt this
			// object.
			_myTrans.localRotation = Quaternion.Euler(new Vector3(0, playerCamera.transform.rotation.eulerAngles.y, 0));
		}
		
		// Update Position
		Player player = Singleton<CharactersController>.Instance.player;
		if (player != null) {
			_myTrans.position = player.transform.position + new Vector3(0, 1.8f, 0);
		}
	}
}
