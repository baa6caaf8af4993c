/*
 * Central component of an AI ship. It exposes the ship's movement, targeting, collision and hull
 * parts, and keeps its target registered with the TargetManager only while enabled. Each manual
 * tick, it feeds a difficulty value to the balance influencer. With area expiry on, a ship that is
 * re-enabled after being disabled for longer than the expiry time is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NonPlayerShip : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField] private NonPlayerShipMovementBehaviour m_movement = null;
    [SerializeField] private TargetFinderBase m_targetFinder = null;
    [SerializeField] private TargetIdentifier m_targetIdentifier = null;
    [SerializeField] private SoftCollider m_softCollider = null;
    [SerializeField] private DamageableFighterShipHull m_shipHull = null;
    [SerializeField] private BalanceReactionInfluencer m_balanaceInfluencer = null;

    [SerializeField] private bool m_doAreaExpiry;
    [SerializeField] private float m_areaExpiryTime = 30f;

    private float m_currentDifficultyModifier;

    /// <summary>
    /// Set on every disable, so the first re-enable after any disable is checked against expiry.
    /// </summary>
    private bool m_hasExitedArea;
    private float m_exitTime;

    private void OnEnable()
    {
        if (m_targetIdentifier != null)
        {
            JalreFen.Singleton<TargetManager>.Instance.RegisterTarget(m_targetIdentifier);
        }

        if (m_hasExitedArea && m_doAreaExpiry)
        {
            // Example: a ship disabled at time 100 with expiry 30 is destroyed if re-enabled at
            // 131, and stays if re-enabled at 129.
            if (Time.time > m_areaExpiryTime + m_exitTime)
            {
                Destroy(gameObject);
            }
        }

        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        if (m_targetIdentifier != null)
        {
            JalreFen.Singleton<TargetManager>.Instance.RemoveTarget(m_targetIdentifier);
        }

        m_hasExitedArea = true;
        m_exitTime = Time.time;

        UpdateList.DeregisterUpdate(this);
    }

    public DamageableFighterShipHull GetShipHull()
    {
        return m_shipHull;
    }

    public NonPlayerShipMovementBehaviour GetMovementBehaviour()
    {
        return m_movement;
    }

    public TargetFinderBase GetTargetFinder()
    {
        return m_targetFinder;
    }

    public SoftCollider GetSoftCollider()
    {
        return m_softCollider;
    }

    public TargetIdentifier GetTargetIdentifier()
    {
        return m_targetIdentifier;
    }

    public void SetDifficultyModifier(float amt)
    {
        m_currentDifficultyModifier = amt;
    }

    /// <summary>
    /// Runs through UpdateList, which registers the ship in OnEnable and removes it in OnDisable,
    /// so ticks stop while the ship is disabled.
    /// </summary>
    public void Tick()
    {
        if (m_targetIdentifier != null)
        {
            if (m_targetIdentifier.GetTargetType() == TargetManager.TargetType.EnemyTeam)
            {
                // For enemies, the value is health plus the modifier, plus 0.5 when untagged,
                // clamped to the range 0 to 1. Example: health 0.3, modifier 0 and untagged gives
                // 0.8.
                m_balanaceInfluencer.SetDifficultyValue(
                    Mathf.Clamp01(m_shipHull.GetHealthNormalised() + m_currentDifficultyModifier + (m_targetIdentifier.IsTagged() ? -0.0f : +0.5f))
                );
            }
            else
            {
                // For other ships, the value rises as the hull loses health; half health gives
                // 0.5.
                m_balanaceInfluencer.SetDifficultyValue(1.0f - m_shipHull.GetHealthNormalised());
            }
        }
    }
}
