/*
 * Runs a sequence of fighter waves, each waiting on a condition or timer before firing its
 * FighterSpawner actions. Update strips gone entries from the previous wave's list, counts
 * previous-wave fighters not fleeing at mid distance, and checks the current wave's wait state.
 * When a wave fires, it replaces the tracked list with the newly spawned fighters, advances, and
 * resets the timer. It stays registered as an active spawner with TargetManager from enable until
 * the last wave fires or it is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class FighterWaveSpawner : MonoBehaviour
{
    /// <summary>
    /// Which condition lets the current wave fire; every mode except TimerOnly can also fire on
    /// m_maxWaitTime when the wave's m_useTimer is set.
    /// </summary>
    public enum WaveWaitState
    {
        TimerOnly,
        WaitForNoFightersPresent,
        WaitForPreviousWaveGone,
        WaitForHalfPreviousWaveGone,
        WaitForXFightersOrFewerTotal,
        WaitForXFightersOrFewerPreviousWave,
    }

    [System.Serializable]
    public class FighterWave
    {
        [SerializeField] public WaveWaitState m_waitState;
        /// <summary>
        /// Serves both as the TimerOnly delay and as the fallback timeout when m_useTimer is set.
        /// </summary>
        [SerializeField] public float m_maxWaitTime;
        [SerializeField] public bool m_useTimer;
        [SerializeField] public int m_xOrFewerCount;
        [SerializeField] public FighterSpawner[] m_fighterSpawnActions;
    }

    [SerializeField] private FighterWave[] m_wavesToSpawn;
    [SerializeField] private bool m_resetOnAreaReset;
    /// <summary>
    /// Holds only the fighters from the most recently fired wave; the previous-wave conditions read
    /// it.
    /// </summary>
    private List<TargetIdentifier> m_previousWaveSpawnedFighters = new List<TargetIdentifier>();
    [SerializeField] private bool m_countTowardsIncomingEnemies = true;

    private int m_currentWave;
    private float m_currentTimer;
    private int m_lastSpawnedWaveCount;
    /// <summary>
    /// Guards TargetManager registration so RemoveActiveSpawner runs once per
    /// RegisterActiveSpawner, whether the spawner finishes or is disabled.
    /// </summary>
    private bool m_isRegisteredSpawning;

    private void OnEnable()
    {
        // Without this flag, progress survives disable and enable, so a finished spawner does not
        // register again.
        if (m_resetOnAreaReset)
        {
            m_currentWave = 0;
            m_currentTimer = 0;
            m_lastSpawnedWaveCount = 0;
            m_previousWaveSpawnedFighters.Clear();
        }

        if (m_currentWave < m_wavesToSpawn.Length)
        {
            m_isRegisteredSpawning = true;
            JalreFen.Singleton<TargetManager>.Instance.RegisterActiveSpawner();
        }
    }

    private void OnDisable()
    {
        if (m_isRegisteredSpawning)
        {
            m_isRegisteredSpawning = false;
            JalreFen.Singleton<TargetManager>.Instance.RemoveActiveSpawner();
        }
    }

    private void Update()
    {
        if (m_currentWave >= m_wavesToSpawn.Length)
        {
            // Finished with the spawner
            return;
        }

        // Drops entries that compare equal to null, which is how Unity reports destroyed objects,
        // so counts below cover only fighters that still exist.
        while (m_previousWaveSpawnedFighters.Contains(null))
        {
            m_previousWaveSpawnedFighters.Remove(null);
        }

        int numEnemiesInPlay = JalreFen.Singleton<TargetManager>.Instance.GetNumActiveEnemies();
        int numPreviousWaveInPlay = 0;

        foreach (TargetIdentifier ti in m_previousWaveSpawnedFighters)
        {
            // Fighters fleeing at mid distance are not counted as in play, though they stay in the
            // list that WaitForPreviousWaveGone checks.
            if (!ti.IsFleeingMidDistance())
            {
                numPreviousWaveInPlay++;
            }
        }

        m_currentTimer += Time.deltaTime;
        bool allowSpawn = false;
        FighterWave currentWave = m_wavesToSpawn[m_currentWave];
        switch (currentWave.m_waitState)
        {
            case WaveWaitState.TimerOnly:
                if (m_countTowardsIncomingEnemies)
                {
                    // Reports a countdown that is negative until the wave is due: with a 30 s wait
                    // and 10 s elapsed it reports -20.
                    JalreFen.Singleton<TargetManager>.Instance.SetIncomingTime(m_currentTimer - currentWave.m_maxWaitTime);
                }
                if (m_currentTimer > currentWave.m_maxWaitTime)
                {
                    allowSpawn = true;
                }
                break;
            case WaveWaitState.WaitForHalfPreviousWaveGone:
                // Integer halving: after a 5-fighter wave the threshold is 2, so the next wave
                // fires once 2 or fewer remain in play.
                if (numPreviousWaveInPlay <= (m_lastSpawnedWaveCount / 2))
                {
                    allowSpawn = true;
                }
                break;
            case WaveWaitState.WaitForNoFightersPresent:
                if (numEnemiesInPlay == 0)
                {
                    allowSpawn = true;
                }
                break;
            case WaveWaitState.WaitForXFightersOrFewerTotal:
                {
                    // Strictly fewer than m_xOrFewerCount: with 3 it fires once 2 or fewer enemies
                    // remain.
                    if (numEnemiesInPlay < currentWave.m_xOrFewerCount)
                    {
                        allowSpawn = true;
                    }
                }
                break;
            case WaveWaitState.WaitForXFightersOrFewerPreviousWave:
                {
                    if (numPreviousWaveInPlay < currentWave.m_xOrFewerCount)
                    {
                        allowSpawn = true;
                    }
                }
                break;
            case WaveWaitState.WaitForPreviousWaveGone:
                if (m_previousWaveSpawnedFighters.Count == 0)
                {
                    allowSpawn = true;
                }
                break;
        }

        if (m_countTowardsIncomingEnemies)
        {
            if (allowSpawn && currentWave.m_useTimer)
            {
                JalreFen.Singleton<TargetManager>.Instance.SetIncomingTime(m_currentTimer - currentWave.m_maxWaitTime);
            }
        }

        // The timer fallback fires the wave even when its condition is unmet, provided m_useTimer
        // is set.
        if (allowSpawn || (m_currentTimer > currentWave.m_maxWaitTime && currentWave.m_useTimer))
        {
            // The tracked list is replaced, not appended to, so the next wave's conditions refer
            // only to this wave's fighters.
            m_previousWaveSpawnedFighters.Clear();
            foreach (FighterSpawner a in currentWave.m_fighterSpawnActions)
            {
                a.PerformAction();
                m_previousWaveSpawnedFighters.AddRange(a.GetLastActionSpawnedFighters());
            }
            m_lastSpawnedWaveCount = m_previousWaveSpawnedFighters.Count;

            m_currentWave++;
            // Each wave's timer starts from zero when the previous wave fires.
            m_currentTimer = 0.0f;

            if (m_currentWave >= m_wavesToSpawn.Length)
            {
                if (m_isRegisteredSpawning)
                {
                    m_isRegisteredSpawning = false;
                    JalreFen.Singleton<TargetManager>.Instance.RemoveActiveSpawner();
                }
            }
        }
    }
}
