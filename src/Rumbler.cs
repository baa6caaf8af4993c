using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One rumble channel: a steady rumble scaled by SetExternalScale plus a kick that jumps to full
/// and dies away. Enabled rumblers are mixed by the RumbleMixer.
/// </summary>
public class Rumbler : MonoBehaviour
{
    private static List<Rumbler> s_allEnabled = new List<Rumbler>();

    [SerializeField]
    private float m_steadyIntensity = 0f;
    [SerializeField]
    private float m_kickIntensity = 1f;
    [SerializeField]
    private float m_kickDuration = 0.25f;

    private float m_externalScale = 1f;
    private float m_kickTimeLeft;

    public static List<Rumbler> GetAllEnabled()
    {
        return s_allEnabled;
    }

    public void SetExternalScale(float scale)
    {
        m_externalScale = scale;
    }

    public void Kick()
    {
        m_kickTimeLeft = m_kickDuration;
    }

    /// <summary>
    /// For example a kick of 1 over 0.25 s reads 0.5 after 0.125 s.
    /// </summary>
    public float GetCurrentIntensity()
    {
        float kick = m_kickDuration > 0f ? m_kickIntensity * Mathf.Clamp01(m_kickTimeLeft / m_kickDuration) : 0f;
        return Mathf.Max(m_steadyIntensity * m_externalScale, kick);
    }

    private void Update()
    {
        m_kickTimeLeft = Mathf.Max(0f, m_kickTimeLeft - Time.unscaledDeltaTime);
    }

    private void OnEnable()
    {
        s_allEnabled.Add(this);
    }

    private void OnDisable()
    {
        s_allEnabled.Remove(this);
    }
}
