/*
 * Runs a countdown shown as a red event alert. Awake builds the alert from localized named text.
 * OnEnable registers it while the countdown is unfinished, and OnDisable removes it. Update writes
 * the remaining seconds and a progress fraction, falling from 1 to 0, into the alert each frame.
 * After the countdown passes m_timer it fires once, then holds the alert at zero for m_postShow
 * seconds before removing it.
 */
using UnityEngine;

public class MissionEventTimerWithBar : MissionEvent
{
    [SerializeField]
    private float m_timer;

    [NamedText]
    [SerializeField]
    private string m_text;

    [SerializeField]
    private float m_postShow;

    private float m_counter;
    private float m_postCounter;
    private bool m_hasDoneInitialTime;

    private EventAlertController.ActiveEventAlert m_activeAlert;

    private void Awake()
    {
        m_activeAlert = new EventAlertController.ActiveEventAlert(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_text).GetProcessed(), EventAlertDisplay.BackgroundType.Red, true);
        m_activeAlert.m_timer = m_timer;
        m_activeAlert.m_progress = 1f;
    }

    private void OnEnable()
    {
        // Once the event has fired, re-enabling does not bring the alert back.
        if (!m_hasDoneInitialTime)
        {
            JalreFen.Singleton<EventAlertController>.Instance.RegisterActiveAlert(m_activeAlert);
        }
    }

    private void OnDisable()
    {
        JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_activeAlert);
    }

    private void Update()
    {
        if (!m_hasDoneInitialTime)
        {
            // These values are written before deltaTime is added, so they trail the counter by one
            // frame; with m_timer 20 and 5 seconds counted, the alert shows 15 and 0.75.
            m_activeAlert.m_timer = m_timer - m_counter;
            m_activeAlert.m_progress = (m_timer - m_counter) / m_timer;
            m_counter += Time.deltaTime;
            if (m_counter > m_timer)
            {
                m_hasDoneInitialTime = true;
                m_counter = 0f;
                TriggerEvent();
            }
        }
        else
        {
            m_activeAlert.m_timer = 0f;
            m_activeAlert.m_progress = 0f;
            m_postCounter += Time.deltaTime;
            if (m_postCounter > m_postShow)
            {
                // This removal runs on every frame after m_postShow has passed, not just the
                // first.
                JalreFen.Singleton<EventAlertController>.Instance.RemoveActiveAlert(m_activeAlert);
            }
        }
    }
}
