/*
 * Turns one CCTV camera on or off for the tutorial and blocks or unblocks controls to match.
 * DoBegin applies m_isOn to control blocking, to the camera at m_cctvCameraIndex and to the CCTV
 * lock, then pushes the feature-block mask that DoFinish pops. Run finishes immediately, so the
 * camera and lock state outlive the step.
 */
using UnityEngine;

public class TutorialInstructionCCTVCamera : TutorialInstructionBase
{
    [SerializeField]
    private int m_cctvCameraIndex;

    [SerializeField]
    private bool m_isOn;

    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    public override void DoBegin()
    {
        JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(m_isOn);
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetManuallyEnabled(m_isOn, m_cctvCameraIndex);
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetLocked(m_isOn);
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures); 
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
