/*
 * Performs each configured mission event action once, in array order, at the start of the step,
 * and pushes a feature-block mask that DoFinish pops. Run finishes immediately, so the actions'
 * effects outlive the step while the mask lasts only as long as the step.
 */
using UnityEngine;

public class TutorialInstructionFireEvents : TutorialInstructionBase
{
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    private MissionEventAction[] m_actionsToFire;

    public override void DoBegin()
    {
        foreach (MissionEventAction action in m_actionsToFire)
        {
            action.PerformAction();
        }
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
