/*
 * Scales a shield's recharge by how many linked shield modules are still undestroyed, recounting
 * them every Update. GetRechargeRate and GetRechargeRateNormalised both use that fraction, e.g. 3
 * of 4 modules gives 0.75 of m_rechargeRate, and the shield is unpowered once none remain.
 */
using UnityEngine;

public class ShipShieldRechargeMothership : ShipShieldRechargeSettingBase
{
    [SerializeField]
    private DamageableHierarchy[] m_shieldModule;

    [SerializeField]
    private float m_rechargeRate;
    [SerializeField]
    private float m_rechargeDelay;
    [SerializeField]
    private float m_rechargeDelayFromBroken;

    private int m_currentShieldModules;

    /// <summary>
    /// Every module counts as intact until the first Update recounts them.
    /// </summary>
    void Start()
    {
        m_currentShieldModules = m_shieldModule.Length;
    }

    public override float GetRechargeRate()
    {
        return m_rechargeRate * ((float)m_currentShieldModules / (float)m_shieldModule.Length);
    }

    public override float GetDelayAfterHit()
    {
        return m_rechargeDelay;
    }

    public override float GetDelayAfterZeroHealth()
    {
        return m_rechargeDelayFromBroken;
    }

    public override float GetRechargeRateNormalised()
    {
        return (float)m_currentShieldModules / (float)m_shieldModule.Length;
    }

    public override bool IsPowered()
    {
        return (m_currentShieldModules > 0);
    }

    void Update()
    {
        int c = 0;
        foreach(DamageableHierarchy module in m_shieldModule)
        {
            if(!module.IsDestroyed())
            {
                c++;
            }
        }

        m_currentShieldModules = c;
    }
}
