/*
 * Pushes a feature-block mask when it begins and finishes on its first Run. DoFinish pops nothing,
 * so the mask stays pushed after this step.
 */
using UnityEngine;

public class TutorialInstructionLockDontUnlock : TutorialInstructionBase
{
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    public override void DoBegin()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
