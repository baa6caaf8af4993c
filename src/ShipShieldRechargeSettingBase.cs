/*
 * Defines what a shield asks of a recharge source: rate, normalised speed, both delays, and power.
 */
using UnityEngine;

public abstract class ShipShieldRechargeSettingBase : MonoBehaviour
{
    public abstract float GetRechargeRate();
    public abstract float GetRechargeRateNormalised();
    public abstract float GetDelayAfterHit();
    public abstract float GetDelayAfterZeroHealth();

    public abstract bool IsPowered();
}
