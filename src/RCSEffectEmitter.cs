/*
 * Switches RCS thruster particles and sound on and off from ship motion, using the angular
 * velocity or the linear velocity and its change along a configured direction. Each fixed tick
 * computes a 0 to 1 amount and compares it with a start threshold that is higher than the stay-on
 * threshold. SetEmission then applies a minimum on-time before the effect is turned off. Particle
 * and audio changes happen only when the on state flips.
 */
using UnityEngine;
using WingroveAudio;

public class RCSEffectEmitter : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private float m_angularThreshold = 5f;

    [SerializeField]
    private bool m_angularEmit;

    [SerializeField]
    private float m_minimumTimeOn = 0.3f;

    [SerializeField]
    private Vector3 m_angularMultiplier;

    [SerializeField]
    private Vector3 m_directionMultiplier;

    [SerializeField]
    private ParticleSystem[] m_particleSystems;

    [SerializeField]
    private GenericShipMotionController m_shipMotion;

    [SerializeField]
    private int m_maxRate;

    [SerializeField]
    private WingroveAudioVoice m_audioVoice;

    private bool m_isOn;

    private Quaternion m_previousAngularVelocity;

    private Vector3 m_previousVelocity;

    private float m_countdownToOff;

    /// <summary>
    /// Once turned on, the state stays on until the countdown runs out. Each call with on true
    /// resets the countdown to m_minimumTimeOn, and Tick lowers it. Calls with on false during that
    /// time leave it on.
    /// </summary>
    private void SetEmission(bool on, float amt)
    {
        bool shouldStartEmit = on;

        if (m_countdownToOff > 0f)
        {
            shouldStartEmit = true;
            amt = Mathf.Max(m_countdownToOff, amt);
        }

        if (on)
        {
            m_countdownToOff = m_minimumTimeOn;
        }

        // Emission and rate are written only when the state flips, so the rate set at switch-on
        // stays while the effect remains on. For example, with a rate of 100 and amount 0.45 the
        // rate is 45.
        if (m_isOn != shouldStartEmit)
        {
            m_isOn = shouldStartEmit;

            ParticleSystem[] particleSystems = m_particleSystems;
            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem.EmissionModule em = particleSystems[i].emission;
                em.enabled = on;
                em.rateOverTime = (int)((float)m_maxRate * amt);
            }

            if (m_isOn)
            {
                WingroveRoot.Instance.PostEventGO("SHIP_RCS_START", m_audioVoice.GetAudioVoiceTarget());
            }
            else
            {
                WingroveRoot.Instance.PostEventGO("SHIP_RCS_STOP", m_audioVoice.GetAudioVoiceTarget());
            }
        }
    }

    /// <summary>
    /// Sends a stop event if the effect is still on when destroyed, so the start sound is not left
    /// playing; it checks first that the audio root still exists.
    /// </summary>
    private void OnDestroy()
    {
        if (m_isOn && WingroveRoot.Instance != null)
        {
            WingroveRoot.Instance.PostEventGO("SHIP_RCS_STOP", m_audioVoice.GetAudioVoiceTarget());
        }
    }

    /// <summary>
    /// Wraps each angle into -180 to 180 and then divides by the threshold. For example, y = 350
    /// becomes -10, and with threshold 5 it becomes -2.
    /// </summary>
    private Vector3 CleanEuler(Vector3 euler)
    {
        while (euler.x > 180f)
        {
            euler.x -= 360f;
        }
        while (euler.y > 180f)
        {
            euler.y -= 360f;
        }
        while (euler.z > 180f)
        {
            euler.z -= 360f;
        }
        while (euler.x < -180f)
        {
            euler.x += 360f;
        }
        while (euler.y < -180f)
        {
            euler.y += 360f;
        }
        while (euler.z < -180f)
        {
            euler.z += 360f;
        }

        return euler / m_angularThreshold;
    }

    private void OnEnable()
    {
        UpdateList.RegisterFixedUpdateSyncOnly(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterFixedUpdateSyncOnly(this);
    }

    public void Tick()
    {
        // The countdown runs every tick, whichever mode is used.
        this.m_countdownToOff -= Time.deltaTime;

        if (m_angularEmit)
        {
            Quaternion angularVelocity = m_shipMotion.GetAngularVelocity();
            Vector3 spinDirection = CleanEuler(angularVelocity.eulerAngles) * 0.25f;
            // The amount can start the effect only above 0.275 and keeps it on only above 0.175,
            // so small changes near one line do not make it flicker.
            float amt = Mathf.Clamp01((spinDirection.x * m_angularMultiplier.x) + (spinDirection.y * m_angularMultiplier.y) + (spinDirection.z * m_angularMultiplier.z));

            if (m_isOn)
            {
                if (amt > 0.175f)
                {
                    SetEmission(true, amt);
                }
                else
                {
                    SetEmission(false, 0f);
                }
            }
            else
            {
                if (amt > 0.275f)
                {
                    SetEmission(true, amt);
                }
                else
                {
                    SetEmission(false, 0f);
                }
            }

            m_previousAngularVelocity = angularVelocity;
        }
        else
        {
            Vector3 velocity = m_shipMotion.GetVelocity();
            Vector3 deltaVelocity = velocity - m_previousVelocity;
            // The Vector3 becomes a Vector4 with w 0, so only the ship's rotation and scale act on
            // it and its position does not.
            Vector3 dirVector = m_shipMotion.transform.localToWorldMatrix * m_directionMultiplier;
            // The first term uses speed along the direction and the second uses acceleration along
            // it. For example, moving at 4 along a unit direction with no change gives 1 × 4 ×
            // 0.15 = 0.6, which is above the 0.35 start threshold.
            float amtB = Mathf.Clamp01((Vector3.Dot(velocity.normalized, dirVector) * velocity.magnitude * 0.15f) + Vector3.Dot(deltaVelocity.normalized, dirVector) * (deltaVelocity.magnitude / Time.deltaTime) * 0.033333335f);
            
            if (m_isOn)
            {
                if (amtB > 0.3f)
                {
                    SetEmission(true, amtB);
                }
                else
                {
                    SetEmission(false, 0f);
                }
            }
            else
            {
                if (amtB > 0.35f)
                {
                    SetEmission(true, amtB);
                }
                else
                {
                    SetEmission(false, 0f);
                }
            }

            m_previousVelocity = velocity;
        }
    }
}
