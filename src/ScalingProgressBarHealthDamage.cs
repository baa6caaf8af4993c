/*
 * Drives two bars from one value: the primary bar jumps straight to each new value, while the
 * delayed bar trails it. SetValue records the target and arms a short pre-delay on drops. Tick
 * runs every frame through UpdateList while enabled, counts that delay down, and then moves the
 * trailing value toward the target with accelerating speed. Rises skip the lag and snap both bars
 * up.
 */
using GarvoFen;
using UnityEngine;

public class ScalingProgressBarHealthDamage : IProgressBar, UpdateList.ManualUpdateable
{
    [SerializeField]
    private ScalingProgressBar m_primaryBar;
    [SerializeField]
    private ScalingProgressBar m_delayedBar;
    [SerializeField]
    private float m_preDelay = 0.1f;
    [SerializeField]
    private float m_movementSpeed = 2.0f;
    [SerializeField]
    private float m_acceleration = 0.5f;
    [SerializeField]
    private float m_maxTime = 3.0f;

    private float m_value = 0.0f;
    private float m_target = 0.0f;
    private float m_targetAllowed = 0.0f;
    /// <summary>
    /// Starts at -1 so the first Tick always pushes the trailing value, which starts at 0, to the
    /// delayed bar.
    /// </summary>
    private float m_lastSetValue = -1.0f;

    private float m_currentSpeed = 0.0f;
    private float m_currentDelay = 0.0f;
    /// <summary>
    /// Grows only while a delay is pending; once it passes m_maxTime the delay is cut short.
    /// </summary>
    private float m_timeSinceAbleToUpdate = 0.0f;

    public override void SetValue(float targ)
    {
        m_primaryBar.SetValue(targ);

        // A rise above the last target or the trailing value snaps the delayed bar up and clears
        // any delay and speed.
        if (targ > m_target || targ > m_value)
        {
            m_targetAllowed = targ;
            m_value = targ;

            m_currentDelay = 0.0f;
            m_currentSpeed = 0.0f;
            m_timeSinceAbleToUpdate = 0.0f;
        }
        if (targ < m_target)
        {
            // With m_preDelay 0.1: a drop with no delay pending sets 0.1. A drop while 0.05 or
            // less remains resets it to 0.05. A drop while more than 0.05 remains leaves it alone.
            if (m_currentDelay <= (m_preDelay * 0.5f))
            {
                if (m_currentDelay <= 0.0f)
                {
                    m_currentDelay = m_preDelay;
                }
                else
                {
                    m_currentDelay = m_preDelay * 0.5f;
                }
            }

            // Reaching zero skips the delay and starts at full speed.
            if (targ <= 0.0f)
            {
                m_targetAllowed = 0.0f;
                m_currentSpeed = m_movementSpeed;
                m_currentDelay = 0.0f;
            }
        }


        m_target = targ;
    }

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }
    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick()
    {
        // While the delay runs, m_targetAllowed keeps its old value, so the delayed bar holds
        // still.
        if (m_currentDelay > 0.0f)
        {
            m_timeSinceAbleToUpdate += Time.deltaTime;
            if (m_timeSinceAbleToUpdate > m_maxTime)
            {
                m_timeSinceAbleToUpdate = 0.0f;
                m_currentDelay = 0.0f;
                m_targetAllowed = m_target;
            }


            m_currentDelay -= Time.deltaTime;
        }
        else
        {
            m_timeSinceAbleToUpdate = 0.0f;
            m_currentDelay = 0.0f;
            m_targetAllowed = m_target;
        }

        float dif = m_targetAllowed - m_value;
        if (Mathf.Abs(dif) > 0.0f)
        {
            // Speed grows by m_acceleration per second up to m_movementSpeed. With 0.5 and 2.0 it
            // reaches the cap after 4 seconds.
            m_currentSpeed += (Time.deltaTime * m_acceleration);
            if (m_currentSpeed > m_movementSpeed)
            {
                m_currentSpeed = m_movementSpeed;
            }
            
            // If this frame's step would overshoot, the value lands exactly on the target and
            // speed resets.
            if (Mathf.Abs(dif) < (Time.deltaTime * m_currentSpeed))
            {
                m_currentSpeed = 0.0f;
                m_value = m_targetAllowed;
            }
            else
            {
                m_value += Time.deltaTime * m_currentSpeed * Mathf.Sign(dif);
            }
        }
        else
        {
            m_currentSpeed = 0.0f;
        }

        // The delayed bar is only updated when the value changed.
        if (m_value != m_lastSetValue)
        {
            m_delayedBar.SetValue(m_value);
            m_lastSetValue = m_value;
        }
    }
}
