/*
 * Plays a sound, picked by the passed id, at this object's current world position.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Character/Player/PlayerAudioController")]
public class PlayerAudioController : MonoBehaviour {
	public void OnEnemyHit (string audioID) {
		AudioController.Play(audioID, transform.position);
	}
}
