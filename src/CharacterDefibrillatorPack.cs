/*
 * Records at Start whether the avatar's equipped holster item has defibrillator details. It checks
 * only once, so HasDefibrilator returns false before Start runs and does not follow later
 * equipment changes.
 */
using UnityEngine;

public class CharacterDefibrillatorPack : MonoBehaviour
{
	[SerializeField]
	private CharacterAvatar m_avatar;

	private CrewEquipmentHolsterItemDefibrillator m_details;

	private bool m_hasDefibrilator;

	private void Start()
	{
		CrewEquipmentCatalogueItem item = m_avatar.GetCrewMemberData().GetEquipment().GetItem(CrewEquipmentCatalogueItem.CrewEquipmentType.HolsterItem);
		// Each step is checked in turn: there is an item, it has holster details, and their type
		// is Defibrillator. Only then is the cast made.
		if (item != null && item.GetHolsterItemDetails() != null && item.GetHolsterItemDetails().GetHolsterItemType() == CrewEquipmentHolsterItemDetails.HolsterType.Defibrillator)
		{
			m_details = (CrewEquipmentHolsterItemDefibrillator)item.GetHolsterItemDetails();
		}
		if (m_details != null)
		{
			m_hasDefibrilator = true;
		}
	}

	public bool HasDefibrilator()
	{
		return m_hasDefibrilator;
	}
}
