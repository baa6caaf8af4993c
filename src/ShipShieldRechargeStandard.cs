/*
 * Supplies constant serialized recharge values, by default 0.05 of maximum health per second with
 * delays of 3 s after a hit and 10 s after reaching zero, and reports itself powered at full
 * normalised speed.
 */
using JalreFen;
using UnityEngine;

public class ShipShieldRechargeStandard : ShipShieldRechargeSettingBase
{
    [SerializeField]
    private float m_rechargeRate = 0.05f;
    [SerializeField]
    private float m_noHitRechargeTime = 3.0f;
    [SerializeField]
    private float m_zeroHealthRechargeTime = 10.0f;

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
        return true;
    }
}
