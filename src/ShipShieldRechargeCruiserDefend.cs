/*
 * Supplies fixed recharge values, by default 0.05 of maximum health per second with delays of 3 s
 * after a hit and 10 s after reaching zero, at full normalised speed, but reports power only once
 * the linked mission objective is Complete, so the shield cannot recharge before then.
 */
using UnityEngine;

public class ShipShieldRechargeCruiserDefend : ShipShieldRechargeSettingBase
{
    [SerializeField]
    private float m_rechargeRate = 0.05f;
    [SerializeField]
    private float m_noHitRechargeTime = 3.0f;
    [SerializeField]
    private float m_zeroHealthRechargeTime = 10.0f;
    [SerializeField]
    private MissionObjectiveBase m_linkedObjective;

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
        if (m_linkedObjective.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
        {
            return true;
        }

        return false;
    }
}
