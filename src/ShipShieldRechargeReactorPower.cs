/*
 * Derives shield recharge from a reactor's functional power units, with backup power adding one
 * unit capped at the reactor's maximum. Each getter recomputes the unit count itself, and the rate
 * and both delays interpolate between their min-power and max-power values by
 * GetRechargeRateNormalised. With no units the shield is unpowered and the rate, normalised speed
 * and both delays return zero. Destruction of the linked system health also triggers a ship
 * computer speech line.
 */
using JalreFen;
using UnityEngine;

public class ShipShieldRechargeReactorPower : ShipShieldRechargeSettingBase
{
    [SerializeField]
    private float m_rechargeRateMinPower = 0.05f;
    [SerializeField]
    private float m_rechargeRateMaxPower = 0.2f;
    [SerializeField]
    private float m_noHitRechargeTimeMinPower = 3.0f;
    [SerializeField]
    private float m_noHitRechargeTimeMaxPower = 3.0f;
    [SerializeField]
    private float m_zeroHealthRechargeTimeMinPower = 10.0f;
    [SerializeField]
    private float m_zeroHealthRechargeTimeMaxPower = 10.0f;

    [SerializeField]
    private ReactorDrivenSystem m_reactorSystem;
    [SerializeField]
    private ShipSystemHealth m_systemHealth;

    private bool m_backupPowerIsOn;

    public void SetBackupPowerOn(bool backupPower)
    {
        m_backupPowerIsOn = backupPower;
    }

    public bool IsBackupPowerOn()
    {
        return m_backupPowerIsOn;
    }

    public ShipSystemHealth GetSystemHealth()
    {
        return m_systemHealth;
    }

    void Start()
    {
        // Subscribes at start, so the speech line plays whenever this system health raises
        // OnDestroy.
        m_systemHealth.OnDestroy += DoShipComputerSpeech;
    }

    void DoShipComputerSpeech()
    {
        JalreFen.Singleton<ShipComputerSpeechHooks>.Instance.DoShieldSystem();
    }

    public override float GetRechargeRate()
    {
        int powerCount = m_reactorSystem.GetCurrentFunctionalPowerUnits();
        if(m_backupPowerIsOn)
        {
            // Backup power adds one unit without exceeding the maximum, e.g. 0 of 5 units become
            // 1, while 5 of 5 stay 5.
            powerCount = Mathf.Min(powerCount + 1, m_reactorSystem.GetMaxUnits());
        }

        if(powerCount == 0)
        {
            return 0.0f;
        }

        float f = GetRechargeRateNormalised();
        // With f = 0.5 the default rates give 0.05 + 0.5 × 0.15 = 0.125 of maximum health per
        // second.
        return Mathf.Lerp(m_rechargeRateMinPower, m_rechargeRateMaxPower, f);
    }

    public override float GetRechargeRateNormalised()
    {
        int powerCount = m_reactorSystem.GetCurrentFunctionalPowerUnits();
        if (m_backupPowerIsOn)
        {
            powerCount = Mathf.Min(powerCount + 1, m_reactorSystem.GetMaxUnits());
        }

        if (powerCount == 0)
        {
            return 0.0f;
        }

        // One unit maps to the min value and max units to the max, e.g. 3 of 5 units gives f = 2/4
        // = 0.5. A reactor with one max unit uses the max value.
        float f = m_reactorSystem.GetMaxUnits() > 1 ? (float)(powerCount - 1) / (float)(m_reactorSystem.GetMaxUnits() - 1) : 1.0f;
        return f;
    }


    public override float GetDelayAfterHit()
    {
        int powerCount = m_reactorSystem.GetCurrentFunctionalPowerUnits();
        if (m_backupPowerIsOn)
        {
            powerCount = Mathf.Min(powerCount + 1, m_reactorSystem.GetMaxUnits());
        }

        if (powerCount == 0)
        {
            return 0.0f;
        }

        // With the default min and max both 3 s, the delay stays 3 s at any power level unless the
        // two fields are set to different values.
        float f = GetRechargeRateNormalised();
        return Mathf.Lerp(m_noHitRechargeTimeMinPower, m_noHitRechargeTimeMaxPower, f);
    }

    public override bool IsPowered()
    {
        int powerCount = m_reactorSystem.GetCurrentFunctionalPowerUnits();
        if (m_backupPowerIsOn)
        {
            powerCount = Mathf.Min(powerCount + 1, m_reactorSystem.GetMaxUnits());
        }

        return (powerCount > 0);
    }

    public override float GetDelayAfterZeroHealth()
    {
        int powerCount = m_reactorSystem.GetCurrentFunctionalPowerUnits();
        if (m_backupPowerIsOn)
        {
            powerCount = Mathf.Min(powerCount + 1, m_reactorSystem.GetMaxUnits());
        }

        if (powerCount == 0)
        {
            return 0.0f;
        }

        float f = GetRechargeRateNormalised();
        return Mathf.Lerp(m_zeroHealthRechargeTimeMinPower, m_zeroHealthRechargeTimeMaxPower, f);
    }
}
