/*
 * Declares a label prefab, a list of active objective labels and an on-screen flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionObjectivesScreen : MonoBehaviour
{
    public MissionObjectiveLabel objectiveLabelPrefab;
    private List<MissionObjectiveLabel> activeObjectivesLabels;
    private bool isOnScreen = false;
}
