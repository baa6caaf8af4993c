/*
 * Shows a commander speech line in the top bar as one tutorial step, optionally with hint arrows
 * pointing at named targets, and ends either when its continue button is pressed or after a
 * minimum time. DoBegin builds and registers the request, Run polls it on each call, and DoFinish
 * removes it. When m_controllerOnly is set and the interaction stack is not a controller stack, no
 * request is made and Run finishes on its first call.
 */
using System;
using UnityEngine;

public class TutorialInstructionBaseCommanderSpeech : TutorialInstructionBase
{
   
    [SerializeField]
    private float m_minTime;

    [SerializeField]
    [NamedText]
    private string m_promptNamedText;

    [SerializeField]
    private string m_pointAt;

    [SerializeField]
    private bool m_useContinueButton;

    [SerializeField]
    private bool m_controllerOnly;

    /// <summary>
    /// Seconds accumulated by Run in timed mode; DoBegin resets it, so a replayed step starts
    /// counting from zero.
    /// </summary>
    private float m_waitTime;
    private int m_numZooms;
    private ShipCamera m_previousCamera;
    private TopBarInfoQueue.TopBarRequest m_thisRequest;

    public override void DoBegin()
    {
        m_waitTime = 0f;
        if (m_controllerOnly && !JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
        {
            // Returns before any request is built; Run makes the same check and reports finished
            // at once.
            return;
        }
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
            // m_pointAt is a comma-separated list, so "A,B" adds two pointer hints, one for each
            // name exactly as split.
            foreach(string pointAt in m_pointAt.Split(",".ToCharArray()))
            {
                m_thisRequest.AddPointerHint(new HintArrowPointerManager.PointerHint(pointAt));
            }
        }

        RegisterRequest(m_thisRequest);
    }

    public override void DoFinish()
    {
        if (m_thisRequest != null)
        {
            RemoveRequest(m_thisRequest);
        }
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        if (m_controllerOnly && !JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        // In button mode m_minTime plays no part, and the step waits only for the press.
        if (m_useContinueButton)
        {
            if (m_thisRequest.IsButtonPressed())
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        else
        {
            // With m_minTime 3 at a steady 60 fps, the total first exceeds 3 after about 181
            // calls, because the comparison is strict.
            m_waitTime += Time.deltaTime;
            if (m_waitTime > m_minTime)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
