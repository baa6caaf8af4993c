/*
 * Runs a one-shot tutorial step that spawns a fire at the set x and y in the player ship and
 * pushes block settings, then finishes on its first Run.
 */
using UnityEngine;

public class TutorialInstructionStartFire : TutorialInstructionBase
{
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField] private int m_fireX = 0;
    [SerializeField] private int m_fireY = 0;

    public override void DoBegin()
    {
        // The fire is spawned before the settings are pushed, and DoFinish does not remove it.
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().SpawnFire(m_fireX, m_fireY, -1);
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
