/*
 * Describes the personal shield holster item by reporting its holster type and exposing four
 * serialized floats: starting health, recharge rate, a recharge start delay, and a second delay
 * named for starting to recharge from zero health.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Equipment/Holster Item Details/Personal Shield")]
public class CrewEquipmentHolsterItemPersonalShield : CrewEquipmentHolsterItemDetails
{
    public override HolsterType GetHolsterItemType()
    {
        return HolsterType.PersonalShield;
    }

    public float GetStartingHealth()
    {
        return m_startingHealth;
    }

    public float GetRechargeRate()
    {
        return m_rechargeRate;
    }

    public float GetRechargeStartDelay()
    {
        return m_rechargeStartDelay;
    }

    public float GetRechargeStartFromZeroHealthDelay()
    {
        return m_rechargeStartFromZeroHealthDelay;
    }

    [SerializeField]
    float m_startingHealth;
    [SerializeField]
    float m_rechargeRate;
    [SerializeField]
    float m_rechargeStartDelay;
    [SerializeField]
    float m_rechargeStartFromZeroHealthDelay;
}
