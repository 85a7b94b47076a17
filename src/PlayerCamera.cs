/*
 * Drives a third-person camera rig that follows a trailing point pulled toward the player's camera
 * target, adds a vertical sine shake, and eases between normal and dialog framings. Awake finds
 * the level-specific camera child and, only if found, registers the rig with CharactersController;
 * Start waits for the player, creates the trailing point and subscribes to dialog notifications.
 * Each FixedUpdate moves the trailing point, smooths it, places the rig at that point plus the
 * currentCameraCoordinates offset and aims it. Dialog coroutines rewrite currentCameraCoordinates,
 * Camera.main's local pose and dialogFocusPosition, which FixedUpdate then reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Character/Player/PlayerCamera")]
public class PlayerCamera : MonoBehaviour
{
	/// <summary>
	/// Overwritten in Start with the player's camera target, so an inspector value only matters
	/// before then.
	/// </summary>
	public GameObject target;
	/// <summary>
	/// Inside minimumDistance the trailing point stays put, between the two distances it is pulled
	/// in, and beyond maximumDistance it snaps onto the target.
	/// </summary>
	public float minimumDistance = 0.5f;
	public float maximumDistance = 3.0f;
	
	/// <summary>
	/// Fraction of the excess gap closed per step: with 1.0 the point lands exactly minimumDistance
	/// from the target; with 0.5, a 2.0 gap and minimum 0.5, the gap becomes 2.0 - 0.5 * 1.5 =
	/// 1.25.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float cameraSpringConstant = 1.0f;
	/// <summary>
	/// Defaults only; each Shake call replaces both.
	/// </summary>
	private float shakeDuration = 0.3f;
	private int shakeOccurance = 4;
	/// <summary>
	/// Child whose name is "Camera" plus the current level type name; if several match, the last
	/// one found wins.
	/// </summary>
	private GameObject cameraObject;
	
	[HideInInspector]
	public bool isInDialog = false;
	/// <summary>
	/// Point the rig turns toward while isInDialog is true, moved by the focus coroutines.
	/// </summary>
	private Vector3 dialogFocusPosition = new Vector3();
	/// <summary>
	/// The last key's time sets each zoom's length, and the curve's value is the blend factor.
	/// </summary>
	public AnimationCurve zoomCurve;
	public AnimationCurve switchDialogTargetCurve;	
	
	private float shakeStartTime = 0.0f;
	/// <summary>
	/// Stays zero until Shake is called, so no shake is applied before then.
	/// </summary>
	private float shakeForce = 0.0f;
	public AnimationCurve shakeFalloffCurve;
	
	public SphericalCoordinates cameraCoordinates;
	public SphericalCoordinates cameraDialogCoordinates;
	/// <summary>
	/// Live offset that FixedUpdate adds to the trailing point; cameraCoordinates and
	/// cameraDialogCoordinates are only the endpoints the zoom coroutine blends between.
	/// </summary>
	public SphericalCoordinates currentCameraCoordinates;
	
	private GameObject pointOfInterest = null;
	
	public bool useLookAtPoint = false;
	public Vector3 lookAtPoint = Vector3.zero;
	
	/// <summary>
	/// When true, the next step places the rig on the trailing point without smoothing, then clears
	/// itself.
	/// </summary>
	public bool nextPosChangeInstant = true;
	private Vector3 prevTargetPos = Vector3.zero;
	
	void Awake()
	{
		Transform[] all = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < all.Length; ++i)
		{
			if(all[i].name == "Camera" + Util.GetCurrentLevelTypeName())
			{
				cameraObject = all[i].gameObject;
			}
		}
		
		// Without a camera child the rig neither registers itself nor initializes
		// currentCameraCoordinates.
		if(!cameraObject)
		{
			return;
		}
				
		cameraObject.transform.parent = transform;
		cameraObject.transform.localPosition = Vector3.zero;
		cameraObject.transform.localRotation = Quaternion.identity;
		
		CharactersController.Instance.playerCamera = this;

		currentCameraCoordinates = new SphericalCoordinates(cameraCoordinates);
	}
	
	IEnumerator Start ()
	{
		// Polls once per frame until a player has been registered.
		while(CharactersController.Instance.player == null)
		{
			yield return null;
		}
		
		Player player = CharactersController.Instance.player;
		
		pointOfInterest = new GameObject();
		pointOfInterest.name = "CameraPOI";
		pointOfInterest.layer = 6;
		pointOfInterest.transform.position = player.transform.position;
		
		target = CharactersController.Instance.player.GetCameraTarget();
		
		// The point starts on the player and moves to the camera target only if the two lie
		// farther apart than minimumDistance.
		float distanceToTarget = Vector3.Distance(pointOfInterest.transform.position, target.transform.position);
		
		if(distanceToTarget > minimumDistance)
		{
			pointOfInterest.transform.position = target.transform.position;	
		}
		
		// Seeds smoothing so the first step does not blend from the origin.
		prevTargetPos = pointOfInterest.transform.position;
		
		// Subscribed only now, so the handlers that read target never run before target is set.
		NotificationCenter.AddObserver(this, "NotificationShowDialog", OnShowDialog);
		NotificationCenter.AddObserver(this, "NotificationShowDialogEntry", OnShowDialogEntry);
		NotificationCenter.AddObserver(this, "NotificationDialogDone", OnExitDialog);
	}
	
	void OnDestroy()
	{
		NotificationCenter.RemoveObserver(this, "NotificationShowDialog", OnShowDialog);
		NotificationCenter.RemoveObserver(this, "NotificationShowDialogEntry", OnShowDialogEntry);
		NotificationCenter.RemoveObserver(this, "NotificationDialogDone", OnExitDialog);
		
		Destroy(pointOfInterest);
	}

	#region DialogHandling
	private void OnShowDialog(Notification notification)
	{
		Vector3 sourceCameraOffset = currentCameraCoordinates.ToCartesian();
		Vector3 dialogCameraOffset = cameraDialogCoordinates.ToCartesian();
		dialogFocusPosition = target.transform.position;
		
		ZoomForDialogRoutineData data = new ZoomForDialogRoutineData();
		data.startOffset = sourceCameraOffset;
        data.targetOffset = dialogCameraOffset;
        // The camera child drops 0.7 below the rig while its rotation is left alone.
        data.targetCameraPosition = new Vector3(0.0f, -0.7f, 0.0f);
        data.rotateCamera = false;
		
		// Stopping first lets a repeated notification restart the zoom from the current offset.
		StopCoroutine("ZoomForDialogRoutine");
		StartCoroutine("ZoomForDialogRoutine", data);
		
		isInDialog = true;
	}
	
	private void OnShowDialogEntry(Notification notification)
	{
		if(notification.Data != null)
		{
			// Only the first data item is used; it becomes null if it is not a CDDialogEntry.
			CDDialogEntry dialogEntry = notification.Data[0] as CDDialogEntry;
		
			StopCoroutine("FocusOnCharacterRoutine");
			StartCoroutine("FocusOnCharacterRoutine", dialogEntry);
		}
	}
	
	private void OnExitDialog(Notification notification)
	{
		StopCoroutine("FocusOnCharacterRoutine");
		StopCoroutine("ZoomForDialogRoutine");
		StartCoroutine(ExitDialogRoutine());
	}
	
	private IEnumerator ExitDialogRoutine()
	{
		Vector3 currentCamOffset = currentCameraCoordinates.ToCartesian();
		Vector3 cameraDialogOffset = cameraCoordinates.ToCartesian();
		
		// Runs alongside the zoom below, easing the dialog focus back onto the target.
		StartCoroutine(FocusOnTargetRoutine());
		
		ZoomForDialogRoutineData data = new ZoomForDialogRoutineData();
		data.startOffset = currentCamOffset;
        data.targetOffset = cameraDialogOffset;
        // rotateCamera keeps its default of true here, so the camera's rotation is eased back as
        // well.
        data.targetCameraPosition = Vector3.zero;
        data.targetCameraRotation = Quaternion.identity;
        
		yield return StartCoroutine("ZoomForDialogRoutine", data);

		// Cleared only after the zoom back has finished, so dialog aiming persists during it.
		isInDialog = false;
	}
	
    private IEnumerator ZoomForDialogRoutine(ZoomForDialogRoutineData data)
	{		
        // Whatever local pose the camera has now is the start of the blend.
        Vector3 sourceCameraPosition = Camera.main.transform.localPosition;
        Quaternion sourceCameraRotation = Camera.main.transform.localRotation;

        float time = 0.0f;
        float endTime = zoomCurve[zoomCurve.length - 1].time;

        while (time < endTime)
        {
            // Time advances before evaluating, so the first frame already samples past zero.
            time += Time.deltaTime;
            float t = zoomCurve.Evaluate(time);
            
            // Blending in Cartesian space and converting back moves the camera along a straight
            // line rather than around the sphere.
            Vector3 currentCameraOffset = Vector3.Lerp(data.startOffset, data.targetOffset, t);
			currentCameraCoordinates = SphericalCoordinates.CartesianToSpherical(currentCameraOffset);
         	
            Camera.main.transform.localPosition = Vector3.Lerp(sourceCameraPosition, data.targetCameraPosition, t);

            if (data.rotateCamera)
            {
                Camera.main.transform.localRotation = Quaternion.Lerp(sourceCameraRotation, data.targetCameraRotation, t);
            }

            yield return null;
        }
        
        // Snaps to the exact end values, since the last sampled time may fall past endTime.
        Camera.main.transform.localPosition = data.targetCameraPosition;
        
        if (data.rotateCamera)
        {
            Camera.main.transform.localRotation = Quaternion.identity;
        }

        currentCameraCoordinates = SphericalCoordinates.CartesianToSpherical(data.targetOffset);
	}
	
	private IEnumerator FocusOnCharacterRoutine(CDDialogEntry dialogEntry)
	{
		if(string.IsNullOrEmpty(dialogEntry.CameraLookAtTarget))
		{
			yield break;
		}
		
		GameObject cameraLookAtGO = GameObject.Find(dialogEntry.CameraLookAtTarget);
		// The focus only moves when a look-at name is given but no object of that name is found.
		if(cameraLookAtGO != null)
		{
			yield break;
		}
		
		string actorName = dialogEntry.Actor.Name;
		
		NPC npc = CharactersController.GetNPCByName(actorName);
		
		Vector3 startPosition = dialogFocusPosition;
		// Falls back to the player's target when no NPC has the actor's name.
		Vector3 targetPosition = (npc != null) ? npc.transform.position : target.transform.position;
		
		Vector3 lookDir = (targetPosition - startPosition);
		// Removes the component along the rig's up axis, so the focus slides level: start (0,1,0),
		// NPC (3,2,4) and up (0,1,0) give a goal of (3,1,4).
		lookDir -= Vector3.Project(lookDir, transform.up);
		
		targetPosition = startPosition + lookDir;

        float time = 0.0f;
        float endTime = switchDialogTargetCurve[switchDialogTargetCurve.length - 1].time;
        
        while(time < endTime)
		{
			time += Time.deltaTime;
			float t = switchDialogTargetCurve.Evaluate(time);
			dialogFocusPosition = Vector3.Lerp(startPosition, targetPosition, t);
			yield return null;
		}
		
		yield return null;
	}
	
	private IEnumerator FocusOnTargetRoutine()
	{
		Vector3 startPosition = dialogFocusPosition;
		
        float time = 0.0f;
        float endTime = switchDialogTargetCurve[switchDialogTargetCurve.length - 1].time;
        
        while(time < endTime)
		{
			time += Time.deltaTime;
			float t = switchDialogTargetCurve.Evaluate(time);
			// Reads the target each frame, so the focus tracks a moving player.
			dialogFocusPosition = Vector3.Lerp(startPosition, target.transform.position, t);
			yield return null;
		}
		
		yield return null;
	}
	#endregion
	
	void FixedUpdate ()
	{
		// The spring runs only while a player exists; placement below needs only target.
		Player player = CharactersController.Instance.player;
		
		if(player != null && pointOfInterest != null)
		{
			Vector3 targetPosition = target.transform.position;
		
			float distanceToTarget = Vector3.Distance(targetPosition, pointOfInterest.transform.position);
			
			if(distanceToTarget > maximumDistance)
			{
				pointOfInterest.transform.position = targetPosition;	
			}
			else if(distanceToTarget > minimumDistance)
			{
				Vector3 diff = pointOfInterest.transform.position - targetPosition;
				Vector3 goalPostion = diff.normalized * minimumDistance;
				
				// Shifts the point toward the target until it sits minimumDistance away, scaled by
				// the spring constant.
				pointOfInterest.transform.position = pointOfInterest.transform.position + cameraSpringConstant * (-diff + goalPostion);
			}
		}
		
		if(target != null && pointOfInterest != null)
		{
			// In FixedUpdate Time.deltaTime is the fixed step; at 0.02 the factor is 0.4, and Lerp
			// clamps it, so steps of 0.05 or more snap.
			Vector3 newPos = Vector3.Lerp (prevTargetPos, pointOfInterest.transform.position, 20.0f * Time.deltaTime);
		
			if(nextPosChangeInstant)
			{
				newPos = pointOfInterest.transform.position;
				nextPosChangeInstant = false;
			}
			
			prevTargetPos = newPos;
		
			Vector3 cameraPosition = newPos + currentCameraCoordinates.ToCartesian();
		
			// Real time keeps the shake unaffected by timeScale; elapsed is 0..1 over
			// shakeDuration.
			float elapsed = (Time.realtimeSinceStartup - shakeStartTime) / shakeDuration;
			elapsed = Mathf.Clamp(elapsed, 0.0f, 1.0f);			
			
			// shakeOccurance full sine cycles over the duration, e.g. 4 gives 8π, so the sine is
			// back at about zero once elapsed reaches 1.
			float angle = elapsed * (shakeOccurance * 2 * Mathf.PI);
			float rateOfDecay = shakeFalloffCurve.Evaluate(elapsed);
			
			float scalar = Mathf.Sin(angle) * shakeForce * rateOfDecay;
			
			Vector3 shakeOffset = scalar * transform.up;
		
			if(shakeOffset != Vector3.zero)
			{
				cameraPosition = cameraPosition + shakeOffset;
			}
			
			transform.position = cameraPosition;
			
			if(isInDialog)
			{
				// Only a 10·deltaTime step (0.2 at 0.02) from the trailing point toward the dialog
				// focus, so the view leans toward the speaker instead of centering on it.
				Vector3 cameraLookAtPoint = Vector3.Lerp(newPos, dialogFocusPosition, Time.deltaTime * 10.0f);
				transform.LookAt(cameraLookAtPoint);
			}
			else
			{
				// Shifting the look point by the same offset as the position moves the view
				// without tilting it.
				transform.LookAt(newPos + shakeOffset);
			}
		}
		
		if(useLookAtPoint)
		{
			// Eases the camera child, not the rig, toward lookAtPoint at 5·deltaTime per step.
			Quaternion newRotation = GetLookAtDirection(lookAtPoint);
			
			Camera.main.transform.localRotation = Quaternion.Lerp(Camera.main.transform.localRotation, 
				newRotation,
				5.0f * Time.deltaTime);			
		}
	}
	
	private Quaternion GetLookAtDirection(Vector3 position)
	{
		// Aims the camera, reads the resulting local rotation, then restores the old one, so
		// nothing visibly turns here.
		Quaternion prevRot = Camera.main.transform.localRotation;
		
		Camera.main.transform.LookAt(position);
		
		Quaternion returnValue = Camera.main.transform.localRotation;
		
		Camera.main.transform.localRotation = prevRot;
		
		return returnValue;
	}
	
	public void Shake(float shakeStrength, int shakePeriod = 4, float shakeLength = 0.3f)
	{
		shakeOccurance = shakePeriod;
		shakeDuration = shakeLength;
		shakeForce = shakeStrength;
		
		// Restarts the timer, so a new call cuts off any running shake.
		shakeStartTime = Time.realtimeSinceStartup;
	}
	
	public void Shake(float[] shakeValues)
	{
		if(shakeValues.Length != 3)
		{
			Debug.LogError("ShakeValues are incorrect!");
			return;
		}
		
		// Order is strength, period truncated to int, length.
		Shake(shakeValues[0], (int)shakeValues[1], shakeValues[2]);
	}

	public void TransferCameraToObject(Transform objTrans)
	{
		// The camera child follows objTrans instead of the rig until TransferCameraFromObject
		// reparents it back with a zero local pose.
		cameraObject.transform.parent = objTrans;
		cameraObject.transform.localPosition = Vector3.zero;
		cameraObject.transform.localRotation = Quaternion.identity;
	}
	
	public void TransferCameraFromObject()
	{
		cameraObject.transform.parent = transform;
		cameraObject.transform.localPosition = Vector3.zero;
		cameraObject.transform.localRotation = Quaternion.identity;
	}

    /// <summary>
    /// Carries a zoom's parameters into ZoomForDialogRoutine; rotateCamera defaults to true and
    /// OnShowDialog sets it false.
    /// </summary>
    private class ZoomForDialogRoutineData
    {
        public Vector3 startOffset = Vector3.zero;
        public Vector3 targetOffset = Vector3.zero;

        public Vector3 targetCameraPosition = Vector3.zero;
        public Quaternion targetCameraRotation = Quaternion.identity;
        public bool rotateCamera = true;
    }
}
