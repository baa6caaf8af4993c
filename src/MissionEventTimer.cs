/*
 * Fires an initial event after m_timer seconds. When m_repeat is on, it fires again every
 * m_repeatTimer seconds, up to m_maxRepeats more times, where -1 means no limit. Time only builds
 * up while the enemy-wait settings allow it, and a frame blocked by enemies resets the counter. An
 * optional overall minimum time holds back every firing until it has passed.
 */
using UnityEngine;

public class MissionEventTimer : MissionEvent
{
    [SerializeField]
    private float m_timer;

    [SerializeField]
    private float m_repeatTimer;

    [SerializeField]
    private bool m_repeat;

    [SerializeField]
    private bool m_waitForNoFightersFirst;

    [SerializeField]
    private bool m_waitForNoFightersAll;

    [SerializeField]
    private bool m_useOverallMinimumTimer;

    [SerializeField]
    private float m_overallMinimumTimer;

    [SerializeField]
    private int m_maxRepeats = -1;

    private float m_counter;
    private float m_overallCounter;
    private bool m_hasDoneInitialTime;
    private int m_numRepeats;

    private void Update()
    {
        bool shouldTick = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count > 0;

        bool noIncomingEnemies = true;
        if (shouldTick)
        {
            // m_waitForNoFightersFirst only gates on enemies when m_repeat is off; with repeats
            // on, only m_waitForNoFightersAll blocks on enemies.
            if(m_waitForNoFightersFirst && !m_repeat){
                noIncomingEnemies = false;
            }

            if (m_waitForNoFightersAll)
            {
                noIncomingEnemies = false;
            }
        }

        bool overallTimer = true;
        // The overall counter advances whether or not enemies are present.
        if (m_useOverallMinimumTimer)
        {
            if (m_overallCounter < m_overallMinimumTimer)
            {
                m_overallCounter += Time.deltaTime;
                overallTimer = false;
            }
        }

        if (noIncomingEnemies)
        {
            if (!m_hasDoneInitialTime)
            {
                m_counter += Time.deltaTime;

                // Resetting the counter after the first firing starts repeat timing from zero;
                // with a timer of 10 and a repeat timer of 5, events come at about 10, 15 and 20
                // seconds.
                if (m_counter > m_timer && overallTimer)
                {
                    m_hasDoneInitialTime = true;
                    m_counter = 0f;
                    TriggerEvent();
                }
            }
            else
            {
                if (m_repeat)
                {
                    // m_numRepeats is checked before being incremented, so m_maxRepeats 3 gives
                    // three repeats after the initial event, four events in all.
                    if(m_maxRepeats == -1 || m_numRepeats < m_maxRepeats){
                        m_counter += Time.deltaTime;

                        if (m_counter > m_repeatTimer && overallTimer)
                        {
                            m_counter = 0f;
                            m_numRepeats++;
                            TriggerEvent();
                        }
                    }
                }
            }
        }
        else
        {
            // A blocked frame restarts whichever wait is in progress, so only unbroken enemy-free
            // time counts.
            m_counter = 0f;
        }
    }
}
