/*
 * Keeps a singleton list of game-balance flags that are active during a mission. Each flag can
 * optionally expire after a countdown. IsFlagActive scans the list, and Update ticks the
 * countdowns and drops expired entries.
 */
using System.Collections.Generic;

public class InMissionGameBalanceFlags : JalreFen.Singleton<InMissionGameBalanceFlags>
{
    private List<ActiveFlag> m_activeFlags = new List<ActiveFlag>();

    public class ActiveFlag
    {
        /// <summary>
        /// When false, the entry has no expiry and Update never removes it.
        /// </summary>
        public bool m_useCountdown;
        public float m_countdown;
        public Flag m_flag;
    }

    public enum Flag
    {
        BuffReactor,
        BuffSystems,
        NoUnreliableSystems,
        NoConduitFires,
        BuffEngines,
        BuffCharacterDefense,
        PlayerEvasivenessIncrease,
    }

    public bool IsFlagActive(Flag f)
    {
        foreach(ActiveFlag af in m_activeFlags)
        {
            if(af.m_flag == f)
            {
                // Any matching entry counts, so duplicate entries keep a flag active until the
                // last one is removed.
                return true;
            }
        }

        return false;
    }

    private void Update()
    {
        // Expired entries are collected first and removed after the loop, because removing from a
        // List while a foreach runs over it throws.
        List<ActiveFlag> removingFlags = new List<ActiveFlag>();

        foreach (ActiveFlag af in m_activeFlags)
        {
            if(af.m_useCountdown)
            {
                af.m_countdown -= UnityEngine.Time.deltaTime;
                if(af.m_countdown < 0)
                {
                    removingFlags.Add(af);
                }
            }
        }

        foreach(ActiveFlag af in removingFlags)
        {
            m_activeFlags.Remove(af);
        }
    }
}
