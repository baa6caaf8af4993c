/*
 * Hands out formation slots around a ship to other ships: each slot is an offset tagged with a
 * hint type. Start fills the free list from the configured defaults; booking picks a random free
 * slot, removes it and counts it booked, and ReturnAlignment puts it back. Some calls can also
 * refuse once the booked count reaches the current difficulty's m_maxGroupAlign.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class ShipAlignmentSlotBooking : MonoBehaviour
{
	public enum ShipAlignmentHintType
	{
		CargoBayDock,
		Above,
		Below,
		Right,
		Left,
		Behind,
		InFront,
		MineLayer
	}

	[Serializable]
	public class ShipAlignment
	{
		[SerializeField]
		public Vector3 m_offset;

		[SerializeField]
		public ShipAlignmentSlotBooking.ShipAlignmentHintType m_alignmentType;
	}

	[SerializeField]
	private ShipAlignmentSlotBooking.ShipAlignment[] m_defaultAlignments;

	/// <summary>
	/// Booked slots are not in this list; only ReturnAlignment adds them back.
	/// </summary>
	private List<ShipAlignmentSlotBooking.ShipAlignment> m_currentlyFreeAlignments = new List<ShipAlignmentSlotBooking.ShipAlignment>();

	/// <summary>
	/// Goes up on each booking and down on each return that actually adds a slot; it is compared
	/// with the difficulty's group-align limit.
	/// </summary>
	private int m_currentlyBookedAligns;

	private void Start()
	{
		this.m_currentlyFreeAlignments.AddRange(this.m_defaultAlignments);
	}

	public bool IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType sht, bool alignmentLimit)
	{
		// With a limit of 3 and 3 slots booked, this answers false even if matching free slots
		// exist.
		if (alignmentLimit && this.m_currentlyBookedAligns >= Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_maxGroupAlign)
		{
			return false;
		}
		foreach (ShipAlignmentSlotBooking.ShipAlignment shipAlignment in this.m_currentlyFreeAlignments)
		{
			if (sht == shipAlignment.m_alignmentType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Answers true if any free slot's type is in the given list; an empty list always gives false.
	/// </summary>
	public bool IsAlignmentAvailable(List<ShipAlignmentSlotBooking.ShipAlignmentHintType> sht, bool alignmentLimit)
	{
		if (alignmentLimit && this.m_currentlyBookedAligns >= Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_maxGroupAlign)
		{
			return false;
		}
		foreach (ShipAlignmentSlotBooking.ShipAlignment shipAlignment in this.m_currentlyFreeAlignments)
		{
			if (sht.Contains(shipAlignment.m_alignmentType))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Ignores the group-align limit and any hint type, picking uniformly among all free slots;
	/// returns null when none are free.
	/// </summary>
	public ShipAlignmentSlotBooking.ShipAlignment BookShipAlignment()
	{
		List<ShipAlignmentSlotBooking.ShipAlignment> list = new List<ShipAlignmentSlotBooking.ShipAlignment>();
		list.AddRange(this.m_currentlyFreeAlignments);
		if (list.Count > 0)
		{
			// Random.Range with integers excludes the upper bound, so the index is always from 0
			// to Count minus 1.
			ShipAlignmentSlotBooking.ShipAlignment shipAlignment = list[UnityEngine.Random.Range(0, list.Count)];
			this.m_currentlyFreeAlignments.Remove(shipAlignment);
			this.m_currentlyBookedAligns++;
			return shipAlignment;
		}
		return null;
	}

	/// <summary>
	/// Ignores the group-align limit; only slots of the given type are candidates, and null means
	/// none of that type is free.
	/// </summary>
	public ShipAlignmentSlotBooking.ShipAlignment BookShipAlignment(ShipAlignmentSlotBooking.ShipAlignmentHintType sht)
	{
		List<ShipAlignmentSlotBooking.ShipAlignment> list = new List<ShipAlignmentSlotBooking.ShipAlignment>();
		foreach (ShipAlignmentSlotBooking.ShipAlignment shipAlignment in this.m_currentlyFreeAlignments)
		{
			if (sht == shipAlignment.m_alignmentType)
			{
				list.Add(shipAlignment);
			}
		}
		if (list.Count > 0)
		{
			ShipAlignmentSlotBooking.ShipAlignment shipAlignment2 = list[UnityEngine.Random.Range(0, list.Count)];
			this.m_currentlyFreeAlignments.Remove(shipAlignment2);
			this.m_currentlyBookedAligns++;
			return shipAlignment2;
		}
		return null;
	}

	/// <summary>
	/// The only booking call that can apply the group-align limit; it returns null when the limit
	/// is reached or no free slot has a type in the list.
	/// </summary>
	public ShipAlignmentSlotBooking.ShipAlignment BookShipAlignment(List<ShipAlignmentSlotBooking.ShipAlignmentHintType> sht, bool useAlignmentLimit)
	{
		if (useAlignmentLimit && this.m_currentlyBookedAligns >= Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_maxGroupAlign)
		{
			return null;
		}
		List<ShipAlignmentSlotBooking.ShipAlignment> list = new List<ShipAlignmentSlotBooking.ShipAlignment>();
		foreach (ShipAlignmentSlotBooking.ShipAlignment shipAlignment in this.m_currentlyFreeAlignments)
		{
			if (sht.Contains(shipAlignment.m_alignmentType))
			{
				list.Add(shipAlignment);
			}
		}
		if (list.Count > 0)
		{
			ShipAlignmentSlotBooking.ShipAlignment shipAlignment2 = list[UnityEngine.Random.Range(0, list.Count)];
			this.m_currentlyFreeAlignments.Remove(shipAlignment2);
			this.m_currentlyBookedAligns++;
			return shipAlignment2;
		}
		return null;
	}

	public void ReturnAlignment(ShipAlignmentSlotBooking.ShipAlignment sht)
	{
		// A slot already free is not added twice, so returning it again leaves the booked count
		// unchanged.
		if (!this.m_currentlyFreeAlignments.Contains(sht))
		{
			this.m_currentlyFreeAlignments.Add(sht);
			this.m_currentlyBookedAligns--;
		}
	}
}
