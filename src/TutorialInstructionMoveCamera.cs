/*
 * Teaches camera control with two objectives, zoom out and rotate. DoBegin resets the timer,
 * creates and registers both objectives, queues paired mouse and controller prompts and pushes a
 * feature-block mask that DoFinish pops. Each Run adds the frame time and, while the camera is
 * exterior, adds its motion magnitude to a progress bar. The step finishes only once both the
 * elapsed time and the accumulated motion exceed their minimums.
 */
using UnityEngine;

public class TutorialInstructionMoveCamera : TutorialInstructionBase
{
    [SerializeField]
    private float m_minTime;
    [SerializeField]
    private float m_minCameraMovement;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;
    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;
    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    private float m_waitTime;

    /// <summary>
    /// Running sum of exterior camera motion magnitudes, compared against m_minCameraMovement.
    /// </summary>
    private float m_cameraMovement;

    private ShipCamera m_previousCamera;

    private MissionObjectiveTutorial m_zoomOutObjective;
    private MissionObjectiveTutorial m_rotateCameraObjective;

    public override void DoBegin()
    {
        m_waitTime = 0f;
        m_zoomOutObjective = new MissionObjectiveTutorial(ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank, 1, JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_zoom_out").GetProcessed());
        m_rotateCameraObjective = new MissionObjectiveTutorial(ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar, 1, JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_rotate_camera").GetProcessed());

        RegisterObjective(m_zoomOutObjective);
        RegisterObjective(m_rotateCameraObjective);

        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++)
        {
            string promptMouse = m_promptNamedTextsMouse[i];
            string promptController = m_promptNamedTextsController[i];

            TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptMouse).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(promptController).GetProcessed(), null, i * 10f, m_promptNamedTextsMouse.Length == 1 ? 0f : 10f, (m_promptNamedTextsMouse.Length - 1) * 10f);
            RegisterRequest(request);
        }

        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        m_waitTime += Time.deltaTime;

        ShipCamera currentCamera = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController().GetCurrentCamera();

        // Motion counts only when the camera is the same one recorded on the previous Run. A Run
        // where the camera has just switched, or where no camera has been recorded yet, adds
        // nothing.
        if (currentCamera == m_previousCamera)
        {
            ShipCameraController cameraController = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController();

            if (cameraController.IsExterior())
            {
                m_cameraMovement += cameraController.GetCurrentMotion().magnitude;
                m_zoomOutObjective.SetValue(1);
                // The bar fill is the ratio of accumulated to required motion, so 25 of 50 gives
                // 0.5. It is not clamped here and can pass 1.
                m_rotateCameraObjective.SetHealthBar(m_cameraMovement / m_minCameraMovement);
                if (m_cameraMovement > m_minCameraMovement)
                {
                    m_rotateCameraObjective.SetValue(1);
                }
            } 
            else
            {
                // Zoom-out progress drops back to 0 whenever the camera goes interior. Rotate
                // progress is never reset here once it has been set to 1.
                m_zoomOutObjective.SetValue(0);
            }
        }

        m_previousCamera = currentCamera;

        // Both comparisons are strict, and neither depends on the zoom-out objective.
        if (m_waitTime > m_minTime && m_cameraMovement > m_minCameraMovement)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
