/*
 * Starts a jabber through the Jabberer singleton every m_jabberDelay seconds, using the
 * singleton's standard setting.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class TestJabbering : MonoBehaviour
{
    [SerializeField]
    [AudioEventName]
    private string m_jabberEventName;

    [SerializeField]
    private float m_jabberDelay;

    private float m_time;

    private void Start()
    {
        // Starting the timer at the delay makes the first jabber fire on the first Update instead
        // of after one full delay.
        m_time = m_jabberDelay;
    }

    private void Update()
    {
        m_time += Time.deltaTime;
        if (m_time >= m_jabberDelay)
        {
            Jabberer.Instance.StartJabber(m_jabberEventName, null, null, null, Jabberer.Instance.GetStandardSetting());
            // The timer is reset to zero rather than reduced by the delay, so any time past the
            // threshold is dropped.
            m_time = 0f;
        }
    }
}
