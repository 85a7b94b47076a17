/*
 * Stays alive across scene loads and, on quit, reports whether the exit button flag was set.
 */
using UnityEngine;

public class ApplicationQuitTracker : MonoBehaviour {

    public static bool isExitButtonClicked = false;

    public void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnApplicationQuit()
    {
        AnalyticsWrapper.OnGameExited(isExitButtonClicked);
    }
}
