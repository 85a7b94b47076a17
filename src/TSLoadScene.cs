/*
 * Posts a fade-out-sound notification, loads the named scene asynchronously and continues the
 * chain after loading completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TSLoadScene : TSBaseScript
{
    public string loadSceneName;

    public override void FireAction()
    {
        StartCoroutine(LoadScene(loadSceneName));
    }

    public IEnumerator LoadScene(string sceneName)
    {
        NotificationCenter.PostNotification("NotificationOnFadeOutSFX", this);

        AsyncOperation async = LevelLoader.Instance.LoadLevelASync(sceneName);
        // Yielding the AsyncOperation resumes the coroutine only when the load is done.
        yield return async;
        FireNext();
    }
}
