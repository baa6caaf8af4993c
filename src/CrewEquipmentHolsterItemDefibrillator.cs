/*
 * Describes the defibrillator holster item by reporting its holster type and a serialized number
 * of charges.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Equipment/Holster Item Details/Defibrillator")]
public class CrewEquipmentHolsterItemDefibrillator : CrewEquipmentHolsterItemDetails
{
    public override HolsterType GetHolsterItemType()
    {
        return HolsterType.Defibrillator;
    }

    public int GetNumCharges()
    {
        return m_charges;
    }

    [SerializeField]
    private int m_charges;
}
