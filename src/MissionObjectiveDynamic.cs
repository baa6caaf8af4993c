/*
 * Base for objectives set up at runtime through SetUp, which does nothing by default.
 */
using UnityEngine;

public abstract class MissionObjectiveDynamic : MissionObjectiveBase
{
    public virtual void SetUp(MissionDataDynamic missionData, MissionPrefab missionPrefab)
	{

	}
}
