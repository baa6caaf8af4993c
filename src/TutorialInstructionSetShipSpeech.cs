/*
 * Runs a one-shot tutorial step that pushes block settings and turns the ship computer's speech on
 * or off, then finishes on its first Run.
 */
using UnityEngine;

public class TutorialInstructionSetShipSpeech : TutorialInstructionBase
{
    [SerializeField] private bool m_blockSpeech = false;
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    public override void DoBegin()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
        // The flag is inverted: m_blockSpeech true makes speech inactive, and it stays that way
        // after DoFinish.
        JalreFen.Singleton<ShipComputerSpeechHooks>.Instance.SetComputerSpeechActive(!m_blockSpeech);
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
