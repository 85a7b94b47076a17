/*
 * A UILabel, active in edit mode, that carries a MissionObjective reference.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MissionObjectiveLabel : UILabel 
{
    public MissionObjective Objective { get; set; }
}
