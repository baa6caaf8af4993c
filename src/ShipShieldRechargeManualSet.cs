/*
 * Holds a serialized recharge rate and delays that other code can change at runtime:
 * SetRechargeRate replaces the rate read by later GetRechargeRate calls, and SetPowered switches
 * recharge off or on. It starts powered and reports full normalised speed.
 */
using UnityEngine;

public class ShipShieldRechargeManualSet : ShipShieldRechargeSettingBase
{
    [SerializeField]
    private float m_rechargeRate = 0.05f;
    [SerializeField]
    private float m_noHitRechargeTime = 3.0f;
    [SerializeField]
    private float m_zeroHealthRechargeTime = 10.0f;

    private bool m_powered = true;

    public override float GetRechargeRate()
    {
        return m_rechargeRate;
    }

    public override float GetDelayAfterHit()
    {
        return m_noHitRechargeTime;
    }

    public override float GetDelayAfterZeroHealth()
    {
        return m_zeroHealthRechargeTime;
    }

    public override float GetRechargeRateNormalised()
    {
        return 1.0f;
    }

    public override bool IsPowered()
    {
        return m_powered;
    }

    public void SetRechargeRate(float rate)
    {
        m_rechargeRate = rate;
    }

    public void SetPowered(bool powered)
    {
        m_powered = powered;
    }
}
