/*
 * Runs a one-shot tutorial step that pushes block settings and turns the generic top-bar mission
 * tips off or on for the mission, then finishes on its first Run.
 */
using UnityEngine;

public class TutorialInstructionSetGenericTopBarHints : TutorialInstructionBase 
{
    [SerializeField] private bool m_blockHints;
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    public override void DoBegin()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
        // True disables the tips, and the flag stays set after DoFinish.
        JalreFen.Singleton<TopBarMissionTipsConstant>.Instance.SetDisabledForMission(m_blockHints);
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
