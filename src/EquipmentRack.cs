/*
 * Lets a character who is carrying an item store it in the first empty slot of a rack. Awake
 * builds one slot record per configured position. GetInteraction offers the store option only when
 * a slot remains after subtracting contracts already in progress. StartContractInternal rechecks
 * the carried item, the free slots and a tutorial block before storing. After each store,
 * UpdateRackSlots resizes and shifts the selectable area according to which of the first two slots
 * are filled.
 */
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class EquipmentRack : InteractiveItem
{
	/// <summary>
	/// Per-slot state; a null m_currentlyStoredItem is the only thing that marks a slot as free.
	/// </summary>
	public class EquipmentRackSlot
	{
		public CarryableItem m_currentlyStoredItem;

		public Transform m_position;

		public bool m_contractToPlace;

		public EquipmentRack m_parentRack;
	}

	[SerializeField]
	private Transform[] m_equipmentPositions;

	[SerializeField]
	private HintArrowNamedPointable m_namedPointable;

	[SerializeField]
	private float m_moveBy = 0.375f;

	[SerializeField]
	private Transform m_selectableTransformMove;

	[SerializeField]
	private float m_yOffset;

	private List<EquipmentRackSlot> m_equipmentSlots = new List<EquipmentRackSlot>();

	private InteractionOption m_storeItem = new InteractionOption(useSecondaryTransform: true);

	public void SetNamedPointable(int index)
	{
		m_namedPointable.SetName("RACK" + index);
	}

	public int GetNumSlots()
	{
		return m_equipmentSlots.Count;
	}

	public int GetFreeSlots()
	{
		int freeSlots = 0;
		foreach (EquipmentRackSlot equipmentSlot in m_equipmentSlots)
		{
			if (equipmentSlot.m_currentlyStoredItem == null)
			{
				freeSlots++;
			}
		}
		return freeSlots;
	}

	public override void Awake()
	{
		base.Awake();
		Transform[] equipmentPositions = m_equipmentPositions;
		foreach (Transform slotPosition in equipmentPositions)
		{
			EquipmentRackSlot equipmentRackSlot = new EquipmentRackSlot();
			equipmentRackSlot.m_position = slotPosition;
			equipmentRackSlot.m_parentRack = this;
			m_equipmentSlots.Add(equipmentRackSlot);
		}
	}

	/// <summary>
	/// A contract stays valid as long as any slot is empty.
	/// </summary>
	public override bool IsContractStillValid(InteractionContract ic)
	{
		return GetFreeSlots() > 0;
	}

	public override InteractionOption GetInteraction(CharacterAvatar forCharacter)
	{
		if (forCharacter.GetInMissionController().GetCurrentCarriedItem() != null && GetFreeSlots() != 0 && !forCharacter.GetInMissionController().GetShouldEvacuate())
		{
			// Reserves slots for contracts already underway: with 2 free slots and 2 current
			// contracts this returns null, so no further character is offered a rack that will be
			// full.
			if (GetFreeSlots() - GetNumCurrentContracts() <= 0)
			{
				return null;
			}
			return m_storeItem;
		}
		return null;
	}

	public override void StartContractInternal(InteractionContract ic, InteractionPosition ip)
	{
		if (ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem() != null && GetFreeSlots() != 0 && !Singleton<GameFeatureBlockSettings>.Instance.GetTutorialBlockSettingDetails().m_blockEquipmentRacks)
		{
			StoreItemOnRack(ic.m_forCharacter.GetInMissionController().GetCurrentCarriedItem(), ic.m_forCharacter);
		}
	}

	public void StoreItemOnRack(CarryableItem ci, CharacterAvatar ca)
	{
		EquipmentRackSlot equipmentRackSlot = null;
		// Takes the first empty slot in position order; if none is free, nothing happens and the
		// item stays with the character.
		foreach (EquipmentRackSlot equipmentSlot in m_equipmentSlots)
		{
			if (equipmentSlot.m_currentlyStoredItem == null)
			{
				equipmentRackSlot = equipmentSlot;
				break;
			}
		}
		if (equipmentRackSlot != null)
		{
			// ca may be null, which lets an item be placed without anyone dropping it.
			if (ca != null)
			{
				ca.GetInMissionController().DropItem();
			}
			// The slot is marked filled before PutOnRack and before the selectable area is
			// recalculated, so the layout sees the new item.
			equipmentRackSlot.m_currentlyStoredItem = ci;
			ci.PutOnRack(equipmentRackSlot);
			UpdateRackSlots();
		}
	}

	public void UpdateRackSlots()
	{
		// Reads slots 0 and 1 directly, so the rack needs at least two positions; any further
		// slots do not affect the layout.
		bool firstSlotFilled = m_equipmentSlots[0].m_currentlyStoredItem != null;
		bool secondSlotFilled = m_equipmentSlots[1].m_currentlyStoredItem != null;
		// Both empty or both full gives a full-width area at the rack centre. Only the first
		// filled gives a half-width area moved to local x = -m_moveBy (-0.375 by default). Only
		// the second filled moves it to +m_moveBy.
		if (firstSlotFilled == secondSlotFilled)
		{
			m_selectableTransformMove.transform.localScale = Vector3.one;
			m_selectableTransformMove.transform.position = base.transform.localToWorldMatrix.MultiplyPoint(new Vector3(0f, m_yOffset, 0f));
		}
		else if (!secondSlotFilled)
		{
			m_selectableTransformMove.transform.localScale = new Vector3(0.5f, 1f, 1f);
			m_selectableTransformMove.transform.position = base.transform.localToWorldMatrix.MultiplyPoint(new Vector3(0f - m_moveBy, m_yOffset, 0f));
		}
		else if (!firstSlotFilled)
		{
			m_selectableTransformMove.transform.localScale = new Vector3(0.5f, 1f, 1f);
			m_selectableTransformMove.transform.position = base.transform.localToWorldMatrix.MultiplyPoint(new Vector3(m_moveBy, m_yOffset, 0f));
		}
	}
}
