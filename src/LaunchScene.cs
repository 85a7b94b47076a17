/*
 * Boots the game: initialises settings, starts menu music, creates the platform service and then
 * loads the main menu once the logo sequence ends. In the editor, unless overrideEditorService is
 * set, a default platform service is created; otherwise a Steam manager object is built and the
 * coroutine waits for Steam to initialise before creating the Steam-backed service.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaunchScene : MonoBehaviour
{
    public LogoViewcontroller logoViewController;
    public bool overrideEditorService = false;

    public string musicTrack = "Main_Theme_Menu";

    private IEnumerator Start()
    {
        Singleton<GameSettings>.Instance.InitSettings();
        AudioController.PlayMusic(musicTrack);

        Debug.Log(">>> Launching");

        if (Application.isEditor && !overrideEditorService)
        {
            ZENTAVIO.PSI.Instance.CreateService<ZENTAVIO.DefaultPlatformService, CotDGameData>();
        }
        else
        {
            GameObject steamWorksObject = new GameObject("SteamWorks");
            steamWorksObject.AddComponent<SteamManager>();
            steamWorksObject.AddComponent<SteamCallbackHandler>();

            // Polls once per frame; the Steam service is created only after Steam reports it has
            // initialised.
            while (!SteamManager.Initialized)
                yield return 0;

            ZENTAVIO.PSI.Instance.CreateService<SteamPlatformService, CotDGameData>();
        }

        bool goToMainMenu = true;

        Debug.Log(">>> Platform: " + Application.platform + ", time: " + Time.timeScale);
        Debug.Log(">>> Loading menu: " + goToMainMenu);

        // Load the title / menu scene
        if (goToMainMenu) yield return StartCoroutine(LoadMainMenu());
    }


    private IEnumerator LoadMainMenu()
    {
        // The menu load waits for the logo view to report it has finished showing.
        while (!logoViewController.isDoneShowing)
        {
            yield return 0;
        }
        Debug.Log(">>> Loading now!");
        Application.LoadLevelAsync("Main_Menu");
    }
}
