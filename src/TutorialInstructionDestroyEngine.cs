/*
 * Depending on m_setInteractive, either breaks the first engine and blocks its repair interaction,
 * or unblocks that interaction again, while holding a feature-block mask for the step. With
 * m_setInteractive false, DoBegin force-destroys engine 0 and blocks interaction with it. With
 * true it only unblocks the interaction, and the engine itself is left as it is.
 */
using UnityEngine;

public class TutorialInstructionDestroyEngine : TutorialInstructionBase
{
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    private bool m_setInteractive;

    public override void DoBegin()
    {
        if (m_setInteractive)
        {
            // Only the engine at index 0 is affected, so the engine list must contain at least one
            // entry.
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEngines()[0].GetComponent<RepairableInteractiveItem>().SetBlockInteractive(false);
        }
        else
        {
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEngines()[0].ForceDestroy();
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetEngines()[0].GetComponent<RepairableInteractiveItem>().SetBlockInteractive(true);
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
