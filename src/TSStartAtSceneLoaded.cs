/*
 * On its first Update, starts the tree if the loaded level matches levelName.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tree Util/Start Tree/TSStartAtSceneLoaded")]
public class TSStartAtSceneLoaded : MonoBehaviour
{
    public TSBaseScript startTreeScript;
    public string levelName;
    bool levelLoaded;

    void Update()
    {
        if (levelLoaded == true) return;
        // The flag is set before the check, so a non-matching level never gets a second try.
        levelLoaded = true;

        if (LevelLoader.LoadedLevelName == levelName && startTreeScript)
        {
            startTreeScript.FireAction();
        }
    }
}
