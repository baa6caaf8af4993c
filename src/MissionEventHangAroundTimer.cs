/*
 * Fires its event over and over, each time no enemy team target has existed for an unbroken,
 * randomly drawn number of seconds. Each repeat draws its wait from the min and max arrays at the
 * repeat's index. While counting, it also reports the time left to TargetManager. Both firing and
 * that report wait until an overall minimum time has passed. That minimum counter runs whether or
 * not enemies are present.
 */
using UnityEngine;

public class MissionEventHangAroundTimer : MissionEvent
{
    [SerializeField]
    private float[] m_timerMin;

    [SerializeField]
    private float[] m_timerMax;

    [SerializeField]
    private bool m_countTowardsIncomingEnemies = true;

    [SerializeField]
    private float m_overallMinimumTimer;

    private float m_counter;
    private float m_overallCounter;
    private int m_numRepeats;
    private float m_currentTimer;

    private void OnEnable()
    {
        GetTimer();
    }

    private void GetTimer()
    {
        // The index is clamped to each array's last element, so repeats past the array length
        // reuse the last range; with two entries, repeat 5 reads index 1.
        m_currentTimer = UnityEngine.Random.Range(m_timerMin[Mathf.Min(m_numRepeats, m_timerMin.Length-1)], m_timerMax[Mathf.Min(m_numRepeats, m_timerMax.Length - 1)]);
    }

    private void Update()
    {
        bool shouldTick = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count > 0;

        bool noIncomingEnemies = true;
        if (shouldTick)
        {
            noIncomingEnemies = false;
        }

        // Stays false until m_overallCounter has gathered m_overallMinimumTimer seconds, blocking
        // both firing and the incoming-time report.
        bool overallTimer = true;
        if (m_overallCounter < m_overallMinimumTimer)
        {
            m_overallCounter += Time.deltaTime;
            overallTimer = false;
        }

        if (noIncomingEnemies){
            if (m_countTowardsIncomingEnemies){
                if (overallTimer){
                    // Reports the remaining wait, e.g. a 30 second timer with 12 seconds counted
                    // sends 18.
                    JalreFen.Singleton<TargetManager>.Instance.SetIncomingTime(m_currentTimer - m_counter);
                }
            }

            m_counter += Time.deltaTime;

            // The counter can pass m_currentTimer while the overall minimum still blocks, in which
            // case the event fires on the first frame the minimum is met.
            if (m_counter > m_currentTimer && overallTimer)
            {
                m_counter = 0f;
                m_numRepeats++;
                GetTimer();
                TriggerEvent();
            }
        }
        else
        {
            // Any frame with an enemy present restarts the wait, so only continuous quiet time
            // counts.
            m_counter = 0f;
        }
    }
}
