/*
 * Tutorial step that counts camera switches and shows progress in a tutorial objective. It
 * finishes once enough switches have happened and a minimum time has passed. It pushes a feature
 * block mask on begin and pops it on finish.
 */
using UnityEngine;
using JalreFen;

public class TutorialInstructionZoomCamera : TutorialInstructionBase
{
    [SerializeField]
    float m_minTime;
    [SerializeField]
    int m_minZooms;
    [SerializeField]
    [NamedText]
    string[] m_promptNamedTextsMouse;
    [SerializeField]
    [NamedText]
    string[] m_promptNamedTextsController;
    [SerializeField]
    GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    float m_waitTime;

    int m_numZooms;

    ShipCamera m_previousCamera;

    MissionObjectiveTutorial m_objective;

    public override void DoBegin()
    {
        m_waitTime = 0f;
        // The objective target is m_minZooms - 1 because the first Run counts the initial camera
        // as a change from the null starting value.
        m_objective = new MissionObjectiveTutorial(ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount, m_minZooms-1, Singleton<LanguageCatalogue>.Instance.GetNamedText("tutorial_objective_zoom_camera").GetProcessed());
        RegisterObjective(m_objective);

        for (int i = 0; i < m_promptNamedTextsMouse.Length; i++)
        {
            var infoRequest = TopBarInfoQueue.TopBarRequest.Standard(Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(), Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(), null, i * 10, m_promptNamedTextsMouse.Length == 1 ? 0 : 10, (m_promptNamedTextsMouse.Length - 1) * 10);
            RegisterRequest(infoRequest);
        }

        Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);

    }

    public override void DoFinish()
    {
        Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);

        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        m_waitTime += Time.deltaTime;

        var currentCamera = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController().GetCurrentCamera();
        // With m_minZooms 3, the first frame sets the count to 1 and the objective to 0; two more
        // switches give 3 and show 2 of 2, and the value is capped there.
        if (currentCamera != m_previousCamera)
        {
            m_numZooms += 1;

            m_objective.SetValue(Mathf.Min(m_numZooms - 1, m_minZooms - 1));

            m_previousCamera = currentCamera;
        }

        // Both conditions are required, so switching quickly still waits out m_minTime, which must
        // be strictly exceeded.
        if (m_waitTime > m_minTime && m_numZooms >= m_minZooms)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
