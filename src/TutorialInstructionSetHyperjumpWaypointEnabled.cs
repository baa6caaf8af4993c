/*
 * Runs a one-shot tutorial step that forces the hyperjump waypoint from one area to another on or
 * off, then finishes on its first Run.
 */
using UnityEngine;

public class TutorialInstructionSetHyperjumpWaypointEnabled : TutorialInstructionBase
{
    [SerializeField] private AreaData m_areaSource;
    [SerializeField] private AreaData m_areaTarget;
    [SerializeField] private bool m_enabled;
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    public override void DoBegin()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
        // The waypoint is found in the source area's information by its target area. The override
        // stays set after DoFinish pops the block settings.
        JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_areaSource).FindWaypoint(m_areaTarget).SetOverrideEnabled(m_enabled);
    }
    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }
    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
