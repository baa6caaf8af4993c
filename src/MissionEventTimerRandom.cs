/*
 * Picks a delay between m_timerMin and m_timerMax in Awake and fires its event once, after that
 * many seconds of Update time.
 */
using UnityEngine;

public class MissionEventTimerRandom : MissionEvent
{
    [SerializeField]
    private float m_timerMin;

    [SerializeField]
    private float m_timerMax;

    private bool m_hasDoneInitialTime;
    private float m_timer;
    private float m_counter;

    private void Awake()
    {
        // The float overload of Random.Range includes both ends, so equal min and max give a fixed
        // delay.
        m_timer = UnityEngine.Random.Range(m_timerMin, m_timerMax);
    }

    private void Update()
    {
        if (!m_hasDoneInitialTime)
        {
            m_counter += Time.deltaTime;

            if (m_counter > m_timer)
            {
                m_hasDoneInitialTime = true;
                m_counter = 0f;
                TriggerEvent();
            }
        }
    }
}
