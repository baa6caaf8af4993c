using UnityEngine;

/// <summary>
/// The controller's rumble: the named rumblers that game events kick, plus an ambient level, on
/// top of the RumbleMixer's mix. The motor level is limited to 0..1 after m_intensityScale.
/// </summary>
public class ControllerRumble : JalreFen.Singleton<ControllerRumble>
{
    [SerializeField]
    private Rumbler m_rumbleMixerHit;
    [SerializeField]
    private Rumbler m_rumbleMixerShock;
    [SerializeField]
    private Rumbler m_rumbleMixerShockLong;
    [SerializeField]
    private Rumbler m_rumbleMixerStamp;
    [SerializeField]
    private float m_intensityScale = 0.25f;

    private float m_ambientRumble;
    private float m_motorLevel;

    public Rumbler GetRumbleMixerHit()
    {
        return m_rumbleMixerHit;
    }

    public Rumbler GetRumbleMixerShock()
    {
        return m_rumbleMixerShock;
    }

    public Rumbler GetRumbleMixerShockLong()
    {
        return m_rumbleMixerShockLong;
    }

    public Rumbler GetRumbleMixerStamp()
    {
        return m_rumbleMixerStamp;
    }

    public void SetAmbientRumble(float amount)
    {
        m_ambientRumble = amount;
    }

    private void LateUpdate()
    {
        float mixed = JalreFen.Singleton<RumbleMixer>.Instance != null ? JalreFen.Singleton<RumbleMixer>.Instance.GetCurrentIntensity() : 0f;
        m_motorLevel = Mathf.Clamp01(Mathf.Max(m_ambientRumble, mixed) * m_intensityScale);

        // Both motors of every pad player 0 holds run at the mixed level.
        foreach (Rewired.Joystick joystick in Rewired.ReInput.players.GetPlayer(0).controllers.Joysticks)
        {
            joystick.SetVibration(0, m_motorLevel);
            joystick.SetVibration(1, m_motorLevel);
        }
    }
}
