using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mixes the rumble from every enabled Rumbler and from short rumbles at world positions. A
/// positional rumble fades over its duration and with distance from the camera, and is dropped when
/// it ends. While not running the mix is silent.
/// </summary>
public class RumbleMixer : JalreFen.Singleton<RumbleMixer>
{
    private class PositionalRumble
    {
        public Transform m_at;
        public Vector3 m_lastPosition;
        public float m_range;
        public float m_duration;
        public float m_intensity;
        public float m_decayPower;
        public float m_timeLeft;
    }

    private List<PositionalRumble> m_positionalRumbles = new List<PositionalRumble>();
    private bool m_isRunning = true;
    private float m_currentIntensity;

    public void SetRunning(bool running)
    {
        m_isRunning = running;
    }

    /// <summary>
    /// Full strength within the source, falling to nothing at range; over the duration it falls as
    /// (time left / duration) to the power decayPower.
    /// </summary>
    public void RegisterAutoRemove(Transform at, float range, float duration, float intensity, float decayPower = 1f)
    {
        PositionalRumble rumble = new PositionalRumble();
        rumble.m_at = at;
        rumble.m_lastPosition = at != null ? at.position : Vector3.zero;
        rumble.m_range = range;
        rumble.m_duration = duration;
        rumble.m_intensity = intensity;
        rumble.m_decayPower = decayPower;
        rumble.m_timeLeft = duration;
        m_positionalRumbles.Add(rumble);
    }

    public float GetCurrentIntensity()
    {
        return m_currentIntensity;
    }

    private void LateUpdate()
    {
        float dt = Time.unscaledDeltaTime;
        Camera cam = Camera.main;
        float mix = 0f;

        for (int i = m_positionalRumbles.Count - 1; i >= 0; i--)
        {
            PositionalRumble rumble = m_positionalRumbles[i];
            rumble.m_timeLeft -= dt;
            if (rumble.m_timeLeft <= 0f || rumble.m_duration <= 0f)
            {
                m_positionalRumbles.RemoveAt(i);
                continue;
            }

            // The source may be destroyed (an exploding system); its last position is used then.
            if (rumble.m_at != null)
            {
                rumble.m_lastPosition = rumble.m_at.position;
            }

            float distanceScale = 1f;
            if (cam != null && rumble.m_range > 0f)
            {
                distanceScale = 1f - Mathf.Clamp01(Vector3.Distance(cam.transform.position, rumble.m_lastPosition) / rumble.m_range);
            }
            float timeScale = Mathf.Pow(rumble.m_timeLeft / rumble.m_duration, rumble.m_decayPower);
            mix = Mathf.Max(mix, rumble.m_intensity * distanceScale * timeScale);
        }

        foreach (Rumbler rumbler in Rumbler.GetAllEnabled())
        {
            mix = Mathf.Max(mix, rumbler.GetCurrentIntensity());
        }

        m_currentIntensity = m_isRunning ? mix : 0f;
    }
}
