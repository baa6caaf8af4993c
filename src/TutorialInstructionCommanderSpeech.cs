/*
 * Plays a commander speech line in the top bar as a tutorial step while a feature-block mask is in
 * force, and finishes on a continue-button press or after a minimum time. DoBegin cancels any
 * pending hyperjump speech, builds and registers the speech request with optional pointer hints,
 * then pushes the mask. DoFinish removes that request and pops the same mask, so DoBegin must have
 * run first.
 */
using System;
using UnityEngine;

public class TutorialInstructionCommanderSpeech : TutorialInstructionBase
{
    [SerializeField]
    private float m_minTime;

    [SerializeField]
    [NamedText]
    private string m_promptNamedText;

    [SerializeField]
    private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    [SerializeField]
    private string m_pointAt;

    [SerializeField]
    private bool m_useContinueButton;

    private float m_waitTime;
    private int m_numZooms;
    private ShipCamera m_previousCamera;
    private TopBarInfoQueue.TopBarRequest m_thisRequest;

    public override void DoBegin()
    {
        m_waitTime = 0f;
        // Cancelled before the new request is registered, so the hyperjump speech is stopped
        // before this line is queued.
        JalreFen.Singleton<ShipComputerSpeechHooks>.Instance.CancelHyperjumpSpeech();
        m_thisRequest = TopBarInfoQueue.TopBarRequest.Speech
            (JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_promptNamedText).GetProcessed(),
             JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandSpeaker(),
             "SPEECH_SHIP_EXTERNAL_START",
             JalreFen.Singleton<TopBarInfoQueue>.Instance.GetCommandJabberText(),
             "SPEECH_SHIP_EXTERNAL_STOP",
             JalreFen.Singleton<Jabberer>.Instance.GetStandardExternalSetting(),
             0.0f,
             true, m_useContinueButton);

        if (!string.IsNullOrEmpty(m_pointAt))
        {
            // Each comma-separated name becomes one pointer hint, so "A,B" gives two.
            foreach (string pointAt in m_pointAt.Split(",".ToCharArray()))
            {
                m_thisRequest.AddPointerHint(new HintArrowPointerManager.PointerHint(pointAt));
            }
        }

        RegisterRequest(m_thisRequest);

        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
    }

    public override void DoFinish()
    {
        RemoveRequest(m_thisRequest);
        // Pops the same mask that DoBegin pushed, which keeps the push and pop calls paired.
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        // With the continue button, only the press ends the step; otherwise Time.deltaTime
        // accumulates until the total strictly exceeds m_minTime.
        if (m_useContinueButton)
        {
            if (m_thisRequest.IsButtonPressed())
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        else
        {
            m_waitTime += Time.deltaTime;
            if (m_waitTime > m_minTime)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
