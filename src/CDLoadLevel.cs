/*
 * Fades the screen out, loads another scene asynchronously, places the player at a spawn point and
 * then continues the action chain. LoadScene runs as a coroutine and reaches the rest of the game
 * through NotificationCenter posts in a fixed order: fade, loading spinner and sound fade, scene
 * load, SpawnPoint, player entry, then the cue to start sounds. FireNext is called only at the end
 * of the coroutine, so following actions wait for the whole transition.
 */
using System.Collections;
using UnityEngine;

public class CDLoadLevel : TSBaseScript
{
    public Texture fadeTexture;
    public string loadSceneName = "Main_Menu";
    public bool moveInScreen = true;
    /// <summary>
    /// Sent as the first entry of the SpawnPoint notification.
    /// </summary>
    public int spawnpoint = 1;
    /// <summary>
    /// -1 means "use spawnpoint"; any other value is sent as the second entry instead.
    /// </summary>
    public int moveIntoSpawnPoint = -1;

    public override void FireAction()
    {
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        Hashtable table = new Hashtable();
        // FadeScreen reads the direction under key 0 and the texture under key 1.
        table[0] = NGUIFade.FadeDirection.FadeToTexture;
        table[1] = fadeTexture;
        NotificationCenter.PostNotification("FadeScreen", this, table);

        NotificationCenter.PostNotification("NotificationShowLoadingSpinner", this);
        NotificationCenter.PostNotification("NotificationOnFadeOutSFX", this);

        // Wait for fade
        yield return new WaitForSeconds(NGUIFade.FadeDuration + 0.5f);

        // Wait for scene to be loaded
        AsyncOperation async = Singleton<LevelLoader>.Instance.LoadLevelASync(loadSceneName);
        // Polls once per frame until the load completes, so the notifications below are posted
        // after the new scene is in place.
        while (!async.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        // Each single-frame wait separates a stage, so spawning, player entry and sound start
        // happen on successive frames.
        yield return new WaitForEndOfFrame();

        // Send notification to spawn at given spawnpoint
        Hashtable spawnNumberObj = new Hashtable();
        spawnNumberObj[0] = spawnpoint;
        if (moveIntoSpawnPoint == -1)
        {
            spawnNumberObj[1] = spawnpoint;
        }
        else
        {
            spawnNumberObj[1] = moveIntoSpawnPoint;
        }
        NotificationCenter.PostNotification("SpawnPoint", this, spawnNumberObj);

        yield return new WaitForEndOfFrame();

        // Now make the character move into the screen
        if (Singleton<CharactersController>.Instance.player != null)
        {
            // Without a player or a PlayerMotionScript the entry step is skipped and the chain
            // still continues.
            var playerMotion =
                Singleton<CharactersController>
                .Instance
                .player
                .GetComponent<PlayerMotionScript>();

            if (playerMotion != null)
            {
                // moveInScreen chooses between walking the player into view and only starting the
                // camera.
                if (moveInScreen)
                {
                    playerMotion.MoveIntoScreen();
                }
                else
                {
                    playerMotion.StartCamera();
                }
            }
        }

        yield return new WaitForEndOfFrame();

        NotificationCenter.PostNotification("NotificationOnStartPlayingSounds", this);
        
        FireNext();
    }
}
