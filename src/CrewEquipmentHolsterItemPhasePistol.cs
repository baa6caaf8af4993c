/*
 * Describes the phase pistol holster item by reporting its holster type and holding a serialized
 * OnBoardProjectileType that callers read through GetProjectileType.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Equipment/Holster Item Details/Phase Pistol")]
public class CrewEquipmentHolsterItemPhasePistol : CrewEquipmentHolsterItemDetails
{
    public override HolsterType GetHolsterItemType()
    {
        return HolsterType.PhasePistol;
    }

    public OnBoardProjectileType GetProjectileType()
    {
        return m_projectileType;
    }

    [SerializeField]
    private OnBoardProjectileType m_projectileType;
}
