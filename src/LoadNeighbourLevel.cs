/*
 * Loads loadSceneName when an object named triggerObjectName enters this collider, and can first
 * walk the player out toward a spawn point. The trigger detaches itself so it survives the load,
 * fades to fadeTexture and keeps that texture drawn while loading. It then posts SpawnPoint with
 * the player and camera numbers, walks the player in, restores controls and destroys itself.
 */
using System.Collections;
using UnityEngine;

public class LoadNeighbourLevel : MonoBehaviour
{
    /*Class to load a new level when the player enters a trigger
     Require:
     An object in a scene with LoadNeighbourLevel Script attached where loadSceneName is name of the scene to load*/

    public string loadSceneName;

    public AnimationCurve fadeOutCurve;
    public AnimationCurve fadeInCurve;
    public Texture fadeTexture;
    public int moveOutSpawnPointNumber = 1;
    public int pierSpawnPointNumber = 1;
    public int cameraSpawnPointNumber = 1;
    public string triggerObjectName = "Pier";

    private GameState gameStates;
    /// <summary>
    /// Stays zero when no spawn point matches, and zero is then read as having no move-out target,
    /// so a spawn point at the origin counts as none.
    /// </summary>
    private Vector3 moveOutTowards = Vector3.zero;

	private FullScreenTexture fullScreenTexture;

    private void Awake()
    {
        // Without a collider Awake returns early, which leaves fullScreenTexture and gameStates
        // unset.
        if (!base.collider)
        {
            Debug.LogError("The LoadNeighbourLevel script need's a collider object to work properly.");
            return;
        }

		this.fullScreenTexture = base.gameObject.AddComponent<FullScreenTexture>();
        this.gameStates = Singleton<GameState>.Instance;
        SpawnPoint[] spawnPoints = FindObjectsOfType<SpawnPoint>();
        if (spawnPoints != null && spawnPoints.Length > 0)
        {
            foreach (SpawnPoint spawnPoint in spawnPoints)
            {
                if (spawnPoint.SpawnPointNumber == this.moveOutSpawnPointNumber)
                {
                    moveOutTowards = spawnPoint.transform.position;
                    break;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name != this.triggerObjectName)
        {
            return;
        }

        PlayerMotionScript pms = other.GetComponent<PlayerMotionScript>();
        if(pms != null)
        {
            // Returns if the player is already walking out, so a second entry during the walk
            // starts no second load.
            if(pms.IsMovingOutOfScreen)
            {
                return;
            }
            
            if(other.name == "Pier" && moveOutTowards != Vector3.zero)
            {
                pms.MoveOutOfScreen(moveOutTowards);
            }
        }
        
        // DontDestroyOnLoad works only on root objects, so the trigger is detached first.
        transform.parent = null;
        GameObject.DontDestroyOnLoad(gameObject);

        this.gameStates.EnableControls = false;
        // No more trigger events while this load runs, so entering again starts no second load.
        base.collider.enabled = false;

        base.StartCoroutine(LoadScene());
    }

    private IEnumerator LoadScene()
    {
        NotificationCenter.PostNotification("NotificationShowLoadingSpinner", this);
        NotificationCenter.PostNotification("NotificationOnFadeOutSFX", this);
        if (moveOutTowards != Vector3.zero)
        {
            // Gives the player one second to walk out before the fade starts.
            yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(1.0f));
        }
        Hashtable fadeOutTable = new Hashtable();
        fadeOutTable[0] = NGUIFade.FadeDirection.FadeToTexture;
        fadeOutTable[1] = this.fadeTexture;
        NotificationCenter.PostNotification("FadeScreen", this, fadeOutTable);
        yield return StartCoroutine(CoroutineUtil.WaitForUnscaledTimeSeconds(NGUIFade.FadeDuration));
		
		yield return new WaitForEndOfFrame();
		this.fullScreenTexture.ScreenTexture = this.fadeTexture;
		
        PlayerMotionScript playerMotion = Singleton<CharactersController>.Instance.player.GetComponent<PlayerMotionScript>();  
        AsyncOperation async = Singleton<LevelLoader>.Instance.LoadLevelASync(loadSceneName);
        while (!async.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

		//place both the Pier and Camera
		Hashtable spawnNumberObj = new Hashtable ();
		// Key 0 holds the player's spawn number and key 1 the camera's; CDRespawn sends key 0
		// only.
		spawnNumberObj [0] = this.pierSpawnPointNumber;
		spawnNumberObj [1] = this.cameraSpawnPointNumber;
		NotificationCenter.PostNotification ("SpawnPoint", this, spawnNumberObj);
		
		yield return new WaitForEndOfFrame();
		// Read again after the load and the spawn placement, because the earlier value was taken
		// before the scene changed.
		playerMotion = Singleton<CharactersController>.Instance.player.GetComponent<PlayerMotionScript>();

		if (playerMotion  != null)    playerMotion.MoveIntoScreen();
		yield return new WaitForEndOfFrame();
		
        NotificationCenter.PostNotification("NotificationOnStartPlayingSounds", this, null);   
yield return new WaitForSeconds(SOGameSettings.Instance.LoadingFadeWaitingTime);
		
	// Controls come back only after LoadingFadeWaitingTime has passed following the walk in.
	this.gameStates.EnableControls = true;

		fadeOutTable.Clear ();
		// The cleared table is sent empty with the area-title notification.
		NotificationCenter.PostNotification ("NotificationShowAreaTitle", this, fadeOutTable);
		Destroy(this.gameObject);		
	}
}
