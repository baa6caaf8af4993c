/*
 * Callers build requests through the factory methods, keep them, and register or remove them. Each
 * Update ticks every queued request with whether it is the one on screen, drops those that report
 * done, and picks the highest priority request that wants to show. The shown request is changed
 * only through SetShown, which stops the old one, starts the new one and redraws. The text is
 * drawn again when the input mode switches between controller and mouse, and the continue button
 * is shown only while the shown request waits for it.
 */
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

/// <summary>
/// The message bar at the top of the screen. Requests are registered and removed by their owners;
/// each frame the highest priority request that wants to show is displayed. Prompts can cycle on a
/// timer, speech runs for a time worked out from its length, and requests can wait for the continue
/// button.
/// </summary>
public class TopBarInfoQueue : JalreFen.Singleton<TopBarInfoQueue>
{
    public class TopBarRequest
    {
        /// <summary>
        /// Compared in Update with a strict greater-than; Standard defaults to 0 and Speech uses
        /// c_speechPriority.
        /// </summary>
        public int m_priority;
        /// <summary>
        /// Seconds a request may wait in the queue without ever showing before it is dropped. Zero
        /// means it never expires.
        /// </summary>
        public float m_expiryTime;
        /// <summary>
        /// When set, the request is removed from the queue as soon as the bar moves off it while it
        /// is still queued, which includes a cycling prompt reaching its hidden phase.
        /// </summary>
        public bool m_dontReshowIfInterrupted;

        private ProcessedLanguageData.ProcessedString m_textMouse;
        /// <summary>
        /// Optional; GetText falls back to the mouse text when this is null, and Speech never sets
        /// it.
        /// </summary>
        private ProcessedLanguageData.ProcessedString m_textController;
        private TopBarSpeaker m_speaker;
        /// <summary>
        /// All three times are seconds counted from when the request was registered.
        /// </summary>
        private float m_initialDelay;
        private float m_showTime;
        private float m_repeatDelay;

        private bool m_isSpeech;
        private string m_speechStartEvent;
        private string m_jabberEvent;
        private string m_speechStopEvent;
        private JabberSpeechSetting m_jabberSetting;
        /// <summary>
        /// Keeps a speech request up after its speaking time; it then ends only through the
        /// continue button or RemoveRequest.
        /// </summary>
        private bool m_holdUntilRemoved;

        private bool m_waitForButton;
        private bool m_buttonPressed;

        /// <summary>
        /// Handed out through GetPointerHints; nothing in this class reads them.
        /// </summary>
        private List<HintArrowPointerManager.PointerHint> m_pointerHints = new List<HintArrowPointerManager.PointerHint>();

        // Queue state, reset each time the request is registered.
        private float m_timeQueued;
        /// <summary>
        /// Grows only on frames where this request is the one on screen, and is not cleared when it
        /// is interrupted, so a speech that returns keeps its earlier count.
        /// </summary>
        private float m_timeShown;
        /// <summary>
        /// Once set, the expiry time no longer applies.
        /// </summary>
        private bool m_hasShown;
        private bool m_isDone;

        /// <summary>
        /// Private, so requests can only come from Standard, Alert or Speech.
        /// </summary>
        private TopBarRequest()
        {
        }

        /// <summary>
        /// A prompt shown after initialDelay for showTime seconds, then hidden for repeatDelay
        /// seconds, over and over. A showTime of zero shows it for as long as it is queued.
        /// </summary>
        public static TopBarRequest Standard(ProcessedLanguageData.ProcessedString textMouse, ProcessedLanguageData.ProcessedString textController, TopBarSpeaker speaker, float initialDelay, float showTime, float repeatDelay, int priority = 0)
        {
            TopBarRequest request = new TopBarRequest();
            request.m_textMouse = textMouse;
            request.m_textController = textController;
            request.m_speaker = speaker;
            request.m_initialDelay = initialDelay;
            request.m_showTime = showTime;
            request.m_repeatDelay = repeatDelay;
            request.m_priority = priority;
            return request;
        }

        public static TopBarRequest Alert(ProcessedLanguageData.ProcessedString textMouse, ProcessedLanguageData.ProcessedString textController, TopBarSpeaker speaker, float initialDelay, float showTime, float repeatDelay, int priority)
        {
            // The same as Standard, except that the priority must be given.
            return Standard(textMouse, textController, speaker, initialDelay, showTime, repeatDelay, priority);
        }

        /// <summary>
        /// Spoken text from a speaker with jabber audio. It shows after delay, and finishes on its
        /// own once spoken unless holdUntilRemoved is set; with useContinueButton it finishes when
        /// the continue button is pressed.
        /// </summary>
        public static TopBarRequest Speech(ProcessedLanguageData.ProcessedString text, TopBarSpeaker speaker, string speechStartEvent, string jabberEvent, string speechStopEvent, JabberSpeechSetting jabberSetting, float delay, bool holdUntilRemoved = false, bool useContinueButton = false)
        {
            TopBarRequest request = new TopBarRequest();
            request.m_textMouse = text;
            request.m_speaker = speaker;
            request.m_initialDelay = delay;
            request.m_isSpeech = true;
            request.m_speechStartEvent = speechStartEvent;
            request.m_jabberEvent = jabberEvent;
            request.m_speechStopEvent = speechStopEvent;
            request.m_jabberSetting = jabberSetting;
            request.m_holdUntilRemoved = holdUntilRemoved;
            request.m_waitForButton = useContinueButton;
            // 100, so speech outranks prompts left at the default priority 0.
            request.m_priority = c_speechPriority;
            return request;
        }

        public void AddPointerHint(HintArrowPointerManager.PointerHint hint)
        {
            m_pointerHints.Add(hint);
        }

        public List<HintArrowPointerManager.PointerHint> GetPointerHints()
        {
            return m_pointerHints;
        }

        public void SetIsWaitForButton()
        {
            m_waitForButton = true;
        }

        public bool IsButtonPressed()
        {
            return m_buttonPressed;
        }

        public ProcessedLanguageData.ProcessedString GetText(bool isController)
        {
            if (isController && m_textController != null)
            {
                return m_textController;
            }
            return m_textMouse;
        }

        public TopBarSpeaker GetSpeaker()
        {
            return m_speaker;
        }

        public bool IsWaitingForButton()
        {
            return m_waitForButton && !m_buttonPressed;
        }

        public void ResetForQueue()
        {
            // Also clears a past continue press, so a reused request waits for a new one.
            m_timeQueued = 0f;
            m_timeShown = 0f;
            m_hasShown = false;
            m_isDone = false;
            m_buttonPressed = false;
        }

        public void PressButton()
        {
            m_buttonPressed = true;
        }

        public void Tick(float deltaTime, bool isShown, float speechTime)
        {
            m_timeQueued += deltaTime;
            if (isShown)
            {
                m_timeShown += deltaTime;
                m_hasShown = true;
            }

            // A request waiting for the button ignores the speaking time and holdUntilRemoved;
            // only the press finishes it.
            if (m_waitForButton)
            {
                if (m_buttonPressed)
                {
                    m_isDone = true;
                }
            }
            else if (m_isSpeech && !m_holdUntilRemoved && m_timeShown >= speechTime)
            {
                m_isDone = true;
            }

            // For example, with expiry 5 a request queued for 5.1 s that has never been on screen
            // is finished; once it has shown it never expires.
            if (!m_hasShown && m_expiryTime > 0f && m_timeQueued > m_expiryTime)
            {
                m_isDone = true;
            }
        }

        public bool IsDone()
        {
            return m_isDone;
        }

        public bool WantsToShow()
        {
            if (m_isDone || m_timeQueued < m_initialDelay)
            {
                return false;
            }
            // These requests show without a break once the initial delay has passed.
            if (m_isSpeech || m_waitForButton || m_showTime <= 0f)
            {
                return true;
            }
            // For example with showTime 10 and repeatDelay 20, it shows for 10 s out of every 30.
            float sinceStart = m_timeQueued - m_initialDelay;
            // Traced with initialDelay 2, showTime 10, repeatDelay 20 at 35 s queued: sinceStart
            // is 33, Repeat(33, 30) is 3, below 10, so it shows. Max stops a negative repeat delay
            // from shortening the cycle.
            return Mathf.Repeat(sinceStart, m_showTime + Mathf.Max(0f, m_repeatDelay)) < m_showTime;
        }

        public void StartShowing(GameObject jabberFrom)
        {
            if (m_speaker != null)
            {
                m_speaker.SetSpeechStart();
            }
            if (m_isSpeech)
            {
                // Jabber starts each time the request takes the bar, so an interrupted speech that
                // comes back jabbers again.
                JalreFen.Singleton<Jabberer>.Instance.StartJabber(m_jabberEvent, m_speechStartEvent, m_speechStopEvent, jabberFrom, m_jabberSetting);
            }
        }

        public void StopShowing()
        {
            if (m_speaker != null)
            {
                m_speaker.SetSpeechFinish();
            }
        }

        public bool IsSpeech()
        {
            return m_isSpeech;
        }

        public bool DontReshowIfInterrupted()
        {
            return m_dontReshowIfInterrupted;
        }
    }

    private const int c_speechPriority = 100;

    [SerializeField]
    private TopBarSpeaker m_commandSpeaker;
    [SerializeField]
    [AudioEventName]
    private string m_commandJabberText;
    [SerializeField]
    private GameObject m_displayHierarchy;
    [SerializeField]
    private TextSetter m_text;
    [SerializeField]
    private TextSetter m_speakerName;
    [SerializeField]
    private Renderer m_speakerPortrait;
    [SerializeField]
    private GameObject m_continueButtonHierarchy;
    [SerializeField]
    private StandardButton m_continueButton;
    [SerializeField]
    private float m_minSpeechTime = 2.5f;
    [SerializeField]
    private float m_speechTimePerCharacter = 0.06f;

    private List<TopBarRequest> m_requests = new List<TopBarRequest>();
    /// <summary>
    /// Changed only through SetShown, so every StartShowing is paired with a StopShowing.
    /// </summary>
    private TopBarRequest m_currentlyShown;
    /// <summary>
    /// The input mode the text was last drawn for; Update compares against it to redraw only on a
    /// switch.
    /// </summary>
    private bool m_shownAsController;

    private void Start()
    {
        if (m_continueButton != null)
        {
            m_continueButton.OnClick += OnContinuePressed;
        }
        // Nothing is shown yet, so this hides the display hierarchy.
        RefreshDisplay();
    }

    public TopBarSpeaker GetCommandSpeaker()
    {
        return m_commandSpeaker;
    }

    public string GetCommandJabberText()
    {
        return m_commandJabberText;
    }

    /// <summary>
    /// Registering a request already queued does nothing; registering one that finished or was
    /// removed queues it afresh.
    /// </summary>
    public void RegisterRequest(TopBarRequest request)
    {
        if (request == null || m_requests.Contains(request))
        {
            return;
        }
        // Clears timers and flags left from an earlier run in the queue, so delay, expiry and
        // speaking time count from now.
        request.ResetForQueue();
        m_requests.Add(request);
    }

    public void RemoveRequest(TopBarRequest request)
    {
        if (request == null)
        {
            return;
        }
        m_requests.Remove(request);
        // Removing the request on screen clears the bar at once, so its speaker is told it has
        // stopped.
        if (m_currentlyShown == request)
        {
            SetShown(null);
        }
    }

    public TopBarRequest GetCurrentlyShownRequest()
    {
        return m_currentlyShown;
    }

    private void OnContinuePressed()
    {
        // A press is ignored unless the shown request is still waiting for one.
        if (m_currentlyShown != null && m_currentlyShown.IsWaitingForButton())
        {
            m_currentlyShown.PressButton();
        }
    }

    private float GetSpeechTime(TopBarRequest request)
    {
        ProcessedLanguageData.ProcessedString text = request.GetText(false);
        int length = text != null ? text.GetLength() : 0;
        // For example, 100 characters at 0.06 s give 6 s, while 20 characters give 1.2 s and the
        // minimum of 2.5 s is used instead. The mouse text is measured because it is the only text
        // Speech sets.
        return Mathf.Max(m_minSpeechTime, length * m_speechTimePerCharacter);
    }

    private void Update()
    {
        float dt = Time.deltaTime;

        // Iterates over a copy, since finished requests are taken out as it goes.
        List<TopBarRequest> requests = new List<TopBarRequest>(m_requests);
        foreach (TopBarRequest request in requests)
        {
            // Whether a request counts as shown comes from the previous frame's choice; the
            // speaking time is worked out for speech requests only.
            request.Tick(dt, request == m_currentlyShown, request.IsSpeech() ? GetSpeechTime(request) : 0f);
            if (request.IsDone())
            {
                // RemoveRequest also clears the bar when this was the shown request, so the choice
                // below starts from nothing.
                RemoveRequest(request);
            }
        }

        // Highest priority wins; on a tie the one queued first keeps its place.
        TopBarRequest best = null;
        foreach (TopBarRequest request in m_requests)
        {
            if (request.WantsToShow() && (best == null || request.m_priority > best.m_priority))
            {
                best = request;
            }
        }

        if (best != m_currentlyShown)
        {
            TopBarRequest interrupted = m_currentlyShown;
            SetShown(best);
            // The Contains check covers a request that is no longer queued; otherwise the one that
            // lost the bar is dropped, even when nothing replaced it.
            if (interrupted != null && interrupted.DontReshowIfInterrupted() && m_requests.Contains(interrupted))
            {
                m_requests.Remove(interrupted);
            }
        }

        // With no interaction stack the bar counts as mouse mode.
        bool isController = JalreFen.Singleton<UIInteractionStack>.Instance != null && JalreFen.Singleton<UIInteractionStack>.Instance.IsControllerStack();
        if (isController != m_shownAsController)
        {
            m_shownAsController = isController;
            RefreshDisplay();
        }
        if (m_continueButtonHierarchy != null)
        {
            // Requests that never use the button keep it hidden.
            m_continueButtonHierarchy.SetActive(m_currentlyShown != null && m_currentlyShown.IsWaitingForButton());
        }
    }

    private void SetShown(TopBarRequest request)
    {
        if (m_currentlyShown != null)
        {
            // The old request is stopped before the new one starts, so its speaker finishes first.
            m_currentlyShown.StopShowing();
        }
        m_currentlyShown = request;
        if (m_currentlyShown != null)
        {
            m_currentlyShown.StartShowing(gameObject);
        }
        RefreshDisplay();
    }

    private void RefreshDisplay()
    {
        if (m_displayHierarchy != null)
        {
            // With nothing shown the whole display is hidden and the text and speaker fields keep
            // their old contents.
            m_displayHierarchy.SetActive(m_currentlyShown != null);
        }
        if (m_currentlyShown == null)
        {
            return;
        }

        if (m_text != null)
        {
            // The controller text is used only in controller mode and when the request has one.
            m_text.SetText(m_currentlyShown.GetText(m_shownAsController));
        }

        TopBarSpeaker speaker = m_currentlyShown.GetSpeaker();
        if (m_speakerName != null)
        {
            // A request without a speaker hides both the name and the portrait.
            m_speakerName.gameObject.SetActive(speaker != null);
            if (speaker != null)
            {
                m_speakerName.SetText(speaker.GetName());
            }
        }
        if (m_speakerPortrait != null)
        {
            m_speakerPortrait.gameObject.SetActive(speaker != null);
            if (speaker != null)
            {
                m_speakerPortrait.material.mainTexture = speaker.GetTexture();
            }
        }
    }
}
