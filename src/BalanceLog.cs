/*
 * Keeps a rolling editor-only log of balance messages, each stamped with the time and the current
 * difficulty adjustment, and reports the range of those adjustments.
 */
using System.Collections.Generic;
using System.Diagnostics;
using JalreFen;
using UnityEngine;

public class BalanceLog : JalreFen.Singleton<BalanceLog>
{
    public class BalanceLogEntry
    {
        public float m_time;
        public string m_message;
        public float m_balanceCurrent;
        
        public BalanceLogEntry(float time, string message, float bc)
        {
            this.m_time = time;
            this.m_message = message;
            this.m_balanceCurrent = bc;
        }
    }

    private List<BalanceLogEntry> m_logs = new List<BalanceLogEntry>();

    /// <summary>
    /// Conditional removes calls to this method from builds without UNITY_EDITOR; only the newest
    /// 50 entries are kept, oldest dropped first.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void LogMessage(string message)
    {
        float balance = JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust();

        m_logs.Add(new BalanceLogEntry(Time.time, message, balance));

        while (m_logs.Count > 50)
        {
            m_logs.RemoveAt(0);
        }
    }

    public List<BalanceLogEntry> GetAllMessages()
    {
        return m_logs;
    }

    public float GetDynamicMaximum()
    {
        // Starts at -1, so an empty log, or one with all values below -1, yields -1.
        float max = -1.0f;

        foreach (BalanceLogEntry entry in m_logs)
        {
            max = Mathf.Max(max, entry.m_balanceCurrent);
        }

        return max;
    }

    public float GetDynamicMinimum()
    {
        // Skips the two oldest entries and caps the result at 1; with fewer than three entries it
        // returns -1. For 0.2, 0.4, 0.6, 1.5 it returns 0.6.
        float min = 1.0f;

        int countToWait = 2;
        bool success = false;

        foreach (BalanceLogEntry entry in m_logs)
        {
            if (countToWait == 0)
            {
                min = Mathf.Min(min, entry.m_balanceCurrent);
                success = true;
            }
            else
            {
                countToWait--;
            }
        }

        if (!success)
        {
            return -1;
        }

        return min;
    }
}
