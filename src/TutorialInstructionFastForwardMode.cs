/*
 * Teaches the fast-forward toggle: waits until the fast-forward state equals
 * m_aimingForFastForward and has stayed so for longer than m_minTime, hiding the prompts once that
 * holds and showing them again if the player switches back. With m_waitForHyperspace set, meeting
 * the time does not finish the step. Instead the step finishes once a hyperspace charge can start
 * or hyperspace is no longer off, and that check runs on every Run regardless of the fast-forward
 * state.
 */
using UnityEngine;

public class TutorialInstructionFastForwardMode : TutorialInstructionBase
{

    [SerializeField]
    private float m_minTime;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsMouse;

    [SerializeField]
    [NamedText]
    private string[] m_promptNamedTextsController;

    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    private bool m_aimingForFastForward;

    [SerializeField]
    private bool m_waitForHyperspace;

    private float m_waitTime;
    /// <summary>
    /// Tracks whether prompts are registered, so repeated ShowText and ClearText calls from Run
    /// register or clear them only once per change.
    /// </summary>
    private bool m_isShowingText;

    public override void DoBegin()
    {
        m_waitTime = 0f;
        ShowText();
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);   
    }

    private void ShowText()
    {
        if (!m_isShowingText)
        {
            // Start offsets are i * 10 per prompt, with controller texts read at the same index.
            for (int i = 0; i < m_promptNamedTextsMouse.Length; i++) {
                TopBarInfoQueue.TopBarRequest request = TopBarInfoQueue.TopBarRequest.Standard(
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsMouse[i]).GetProcessed(),
                    JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedTextsController[i]).GetProcessed(),
                    null, i * 10.0f, (m_promptNamedTextsMouse.Length == 1 ? 0.0f : 10.0f), (m_promptNamedTextsMouse.Length - 1) * 10.0f, 1);
                RegisterRequest(request);
            }
            m_isShowingText = true;
        }
    }

    private void ClearText()
    {
        if (m_isShowingText)
        {
            m_isShowingText = false;
            ClearAllRequests();
        }
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        bool isOk = false;
        if (JalreFen.Singleton<GameSpeedControls>.Instance.IsFastForwarding() == m_aimingForFastForward)
        {
            isOk = true;
        }

        if (isOk)
        {
            m_waitTime += Time.deltaTime;
            if (m_waitTime > m_minTime)
            {
                // Prompts are cleared once the time is met, even when the step keeps running to
                // wait for hyperspace.
                ClearText();
                if (!m_waitForHyperspace)
                {
                    return InstructionBaseRunResult.IsFinished;
                }
            }
        }
        else
        {
            ShowText();
            // Any call in the wrong state resets the timer, so the time must be continuous; with
            // m_minTime 2, switching away at 1.5 s restarts from zero.
            m_waitTime = 0;
        }


        if (m_waitForHyperspace)
        {
            if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().CanStartHyperspaceCharge() ||
                JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceState() != PlayerShipMotionControl.HyperspaceState.Off)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
