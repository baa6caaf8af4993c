/*
 * Describes the engineering tool holster item, which only reports its holster type and carries no
 * other settings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Crew Equipment/Holster Item Details/Engineering Tool")]
public class CrewEquipmentHolsterItemEngineeringTool : CrewEquipmentHolsterItemDetails
{
    public override HolsterType GetHolsterItemType()
    {
        return HolsterType.EngineeringTool;
    }
}
