/*
 * Drives an engine exhaust animation toward a target amount using a damped spring, stepped in the
 * fixed-update list once SetUp has been called, and samples the animation clip at the current
 * spring value.
 */
using UnityEngine;

public class EffectEngineExhaustController : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private Animation m_engineScaleAnim;

    [SerializeField]
    private float m_acceleration;

    [SerializeField]
    private float m_damping;

    /// <summary>
    /// Starts at -1, outside the clamped range, so the first tick after setup always samples the
    /// clip.
    /// </summary>
    private float m_last = -1f;

    private float m_follow;

    private float m_target;

    private float m_velocity;

    private ShipEngineNacelle m_nacelle;

    private bool m_isSetUp;

    public void SetAmount(float amt)
    {
        m_target = Mathf.Clamp01(amt);
    }

    public void SetUp(ShipEngineNacelle nac)
    {
        m_nacelle = nac;
        m_isSetUp = true;
    }

    private void OnEnable()
    {
        UpdateList.RegisterFixedUpdateSyncOnly(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterFixedUpdateSyncOnly(this);
    }

    /// <summary>
    /// Semi-implicit spring: velocity grows with the gap, position follows, then damping reduces
    /// velocity.
    /// </summary>
    public void Tick()
    {
        if (m_isSetUp)
        {
            float gap = m_target - m_follow;
            m_velocity += gap * m_acceleration * Time.deltaTime;
            m_follow += m_velocity * Time.deltaTime;
            m_velocity -= m_damping * Time.deltaTime * m_velocity;

            // Any tick whose speed falls below 0.1 snaps to the target. For example, a gap of 0.3
            // with acceleration 10 and a step of 0.02 gives velocity 0.06, so the value snaps to
            // 0.3 on the first tick.
            if (Mathf.Abs(m_velocity) < 0.1f)
            {
                m_velocity = 0f;
                m_follow = m_target;
            }

            // The clip is sampled only when the value changes, so a settled exhaust costs no
            // sampling.
            if (m_last != m_follow)
            {
                m_engineScaleAnim.clip.SampleAnimation(base.gameObject, m_follow);
                m_last = m_follow;
            }
        }
    }
}
