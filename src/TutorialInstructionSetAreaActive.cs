/*
 * Runs a one-shot tutorial step that pushes block settings, jumps to a set area and activates or
 * deactivates the player ship's systems object, then finishes on its first Run.
 */
using UnityEngine;

public class TutorialInstructionSetAreaActive : TutorialInstructionBase
{
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField] private AreaData m_targetArea = null;
    [SerializeField] private bool m_playerShipShouldBeActive;

    public override void DoBegin()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
        JalreFen.Singleton<AreaManager>.Instance.JumpToArea(m_targetArea);
        // DoFinish leaves the ship object's active state as it is set here.
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().gameObject.SetActive(m_playerShipShouldBeActive);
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
