/*
 * Tracks one slot that a tractor-beamed object can be put into: m_targetGrabbable names the only
 * object the slot will accept, and m_occupiedBy holds whatever currently sits in it. Filling the
 * slot makes the item ungrabbable and subscribes to its grab event, so the slot empties itself
 * when the beam later grabs that item. When the beam aligns with the slot, an empty slot is
 * offered to the beam as a deposit target, while a full slot passes the beam on to its occupant.
 */
using UnityEngine;
using UnityEngine.AI;

public class TractorBeamDeposit : ITractorBeamAlignmentTarget
{
	[SerializeField]
	private TractorBeamGrabbableObject m_initialOccupant;

	[SerializeField]
	private Transform m_parkingNodeOptional;

	[SerializeField]
	private bool m_isExtractable;

	private bool m_isLocked;
	private bool m_isEngaged;

	// SHARED DATA
	private TractorBeamGrabbableObject m_targetGrabbable;
	private TractorBeamGrabbableObject m_occupiedBy;

	public void SetTargetGrabbable(TractorBeamGrabbableObject grabbable)
	{
		m_targetGrabbable = grabbable;
	}

	public TractorBeamGrabbableObject GetOccupiedBy()
	{
		return m_occupiedBy;
	}

	public bool RequiresDeposit()
	{
		return m_targetGrabbable != null;
	}

	public bool IsOccupiedByTargetGrabbable()
	{
		return m_targetGrabbable != null && m_targetGrabbable == m_occupiedBy;
	}

	/// <remarks>
	/// i.e., for parenting a moving object to this deposit
	/// </remarks>
	public virtual Transform GetReparentTransform()
	{
		return transform;
	}

	/// <summary>
	/// True only when the slot is empty and withItem is the designated target. With no target set,
	/// no item is accepted.
	/// </summary>
	public bool IsAvailableForDeposit(TractorBeamGrabbableObject withItem)
	{
		return m_occupiedBy == null && m_targetGrabbable != null && m_targetGrabbable == withItem;
	}

	public void SetEngaged(bool isEngaged)
	{
		m_isEngaged = isEngaged;
	}

	public void SetExtractable(bool isExtractable)
	{
		m_isExtractable = isExtractable;
	}

	public bool IsExtractable()
	{
		return m_isExtractable;
	}

	public void SetDepositedItem(TractorBeamGrabbableObject item)
	{
		// A slot that is already filled ignores the call, and passing null leaves the slot empty.
		if (m_occupiedBy == null)
		{
			m_occupiedBy = item;
			if (m_occupiedBy != null)
			{
				m_occupiedBy.SetGrabbable(false, false);
				m_occupiedBy.OnTractorBeamGrab += OnItemGrabbed;
			}
		}
	}

	private void Start()
	{
		SetDepositedItem(m_initialOccupant);
	}

	public override SoftCollider GetSoftCollider()
	{
		return null;
	}

	public override void SetAligned(bool isAligned, TractorBeam tb)
	{
		if (m_occupiedBy == null)
		{
			if (isAligned)
			{
				tb.SetDepositTarget(this);
			}
			else
			{
				tb.SetDepositTarget(null);
			}
		}
		else
		{
			if (isAligned)
			{
				tb.SetTarget(m_occupiedBy);
			}
			else
			{
				tb.SetNoLongerTarget(m_occupiedBy);
			}
		}
	}

	public override bool IsEngaged()
	{
		return m_isEngaged;
	}

	private void OnItemGrabbed()
	{
		m_occupiedBy.OnTractorBeamGrab -= OnItemGrabbed;
		m_occupiedBy = null;
	}

	public Transform GetParkingNode()
	{
		return m_parkingNodeOptional;
	}
}
