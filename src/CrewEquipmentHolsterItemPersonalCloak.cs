/*
 * Describes the personal cloak holster item by reporting its holster type and exposing serialized
 * float values for cloak duration and cloak recharge time.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Equipment/Holster Item Details/Personal Cloak")]
public class CrewEquipmentHolsterItemPersonalCloak : CrewEquipmentHolsterItemDetails
{
    public override HolsterType GetHolsterItemType()
    {
        return HolsterType.PersonalCloak;
    }

    public float GetCloakDuration()
    {
        return m_cloakDuration;
    }

    public float GetCloakRechargeTime()
    {
        return m_cloakRechargeTime;
    }

    [SerializeField]
    float m_cloakDuration;
    [SerializeField]
    float m_cloakRechargeTime;
}
