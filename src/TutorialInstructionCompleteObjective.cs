/*
 * Marks the simple objective owned by another tutorial step, m_forInstruction, as complete, and
 * holds a feature-block mask for its own duration. Run finishes at once, so the mask is pushed in
 * DoBegin and popped in DoFinish around this single step.
 */
using UnityEngine;

public class TutorialInstructionCompleteObjective : TutorialInstructionBase
{
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    private TutorialInstructionBase m_forInstruction;

    public override void DoBegin()
    {
        // The objective completed belongs to m_forInstruction, not to this step, so that reference
        // must be assigned.
        m_forInstruction.CompleteSimpleObjective();
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);        
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;        
    }
}
