/*
 * Starts the named mission through MissionManager and continues with FireNext. The manager is
 * stored once it exists.
 */
using System.Collections;
using UnityEngine;

public class TSStartMissionInTree : TSBaseScript
{
    public string missionName;

    // to init
    private MissionManager missionMang;

    private IEnumerator Start()
    {
        // Unity's bool check on Instance stays false until a MissionManager is present, so this
        // waits frame by frame.
        while (!MissionManager.Instance)
        {
            yield return new WaitForEndOfFrame();
        }

        missionMang = MissionManager.Instance;
    }

    public override void FireAction()
    {
        missionMang.StartMission(missionName);
        FireNext();
    }
}
