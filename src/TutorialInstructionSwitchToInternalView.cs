/*
 * Runs a one-shot tutorial step that switches the player ship's camera controller to interior mode
 * and finishes on its first Run. Only the camera mode changes: no block settings are pushed, and
 * DoFinish does nothing, so the mode stays interior until something else changes it.
 */
using UnityEngine;

public class TutorialInstructionSwitchToInternalView : TutorialInstructionBase
{
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField] private TutorialInstructionBase[] m_removeObjectives = null;

    private float m_waitTime = 0.0f;
    private int m_numZooms = 0;
    private ShipCamera m_previousCamera;

    public override void DoBegin()
    {
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController().SetCameraMode(ShipCameraController.CameraMode.Interior);
    }

    public override void DoFinish()
    {
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
