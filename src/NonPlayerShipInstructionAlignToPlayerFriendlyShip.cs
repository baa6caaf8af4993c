/*
 * Keeps a friendly ship in a booked slot around the player, without weapons. While the navigation
 * object the player has tagged is being orbited, the ship orbits that object instead. Otherwise it
 * aligns to the slot as the player rotates. It finishes when no slot can be booked, the slot has
 * been lost over 10 s or, if enabled, a target is found. Every exit path hands the booking back.
 */
using UnityEngine;
using System.Collections.Generic;

public class NonPlayerShipInstructionAlignToPlayerFriendlyShip : NonPlayerShipInstructionBase
{
	[SerializeField]
	private NonPlayerShip m_ship;

	[SerializeField]
	private List<ShipAlignmentSlotBooking.ShipAlignmentHintType> m_alignmentTypePreferences;

	[SerializeField]
	private bool m_overrideDistance;

	[SerializeField]
	private float m_distance;

	[SerializeField]
	private bool m_finishIfHasTarget;

	[SerializeField]
	private float m_getNearDistance = 125f;

	[SerializeField]
	private TargetFinderBase m_targetFinder;

	private bool m_hadAlign;

	private float m_alignLostFor;

	private float m_timeClose;

	private ShipAlignmentSlotBooking.ShipAlignment m_currentBooking;

	public override bool CanCancel()
	{
		return true;
	}

	public override void DoBegin()
	{
		m_hadAlign = false;
		m_alignLostFor = 0f;
		m_timeClose = 0f;
	}

	private void OnDestroy()
	{
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
	}

	private void OnDisable()
	{
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
	}

	public override void DoCancel()
	{
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
	}

	public override void DoFinish()
	{
		if (m_currentBooking != null)
		{
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking()
				.ReturnAlignment(m_currentBooking);
			m_currentBooking = null;
		}
	}

	public override InstructionBaseRunResult Run()
	{
		ShipAlignmentSlotBooking alignmentBooking = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking();
		if (m_currentBooking == null)
		{
			// The alignment limit is always off here, unlike the attacking variants where it is
			// configurable.
			m_currentBooking = alignmentBooking.BookShipAlignment(m_alignmentTypePreferences, useAlignmentLimit: false);
		}
		if (m_currentBooking == null)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		NavigationObject taggedNavigationObject = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem()
			.GetCurrentlyTaggedNavigationOption();
		if (taggedNavigationObject != null && taggedNavigationObject.IsBeingOrbited())
		{
			// While orbiting, the closeness and lost-alignment timers are left untouched, so they
			// resume from their old values once the orbit ends.
			m_ship.GetMovementBehaviour().DoOrbit(taggedNavigationObject.transform.position, Vector3.zero, 200f, 350f, 1f);
		}
		else
		{
			TargetIdentifier playerShip = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
			Vector3 slotOffset = m_currentBooking.m_offset;
			if (m_overrideDistance)
			{
				slotOffset = slotOffset.normalized * m_distance;
			}
			Vector3 playerPosition = playerShip.GetPosition();
			Vector3 alignPoint = playerPosition + playerShip.transform.localToWorldMatrix.MultiplyVector(slotOffset);
			m_ship.GetMovementBehaviour().DoAlign(alignPoint, playerShip.GetVelocity(), 15f, 0f, m_getNearDistance, playerShip.transform.forward, playerShip, pushToPlayerAtTheEnd: false, 1f + m_timeClose);
			Vector3 toAlignPoint = alignPoint - base.transform.position;
			// Within 5 units counts as aligned. Regaining the slot clears the lost timer, so only
			// a continuous 10 s absence ends the instruction.
			if (toAlignPoint.magnitude < 5f)
			{
				m_hadAlign = true;
				m_timeClose += Time.deltaTime;
				m_alignLostFor = 0f;
			}
			else
			{
				m_timeClose = 0f;
				if (m_hadAlign)
				{
					m_alignLostFor += Time.deltaTime;
					if (m_alignLostFor > 10f)
					{
						return InstructionBaseRunResult.IsFinished;
					}
				}
			}
		}
		if (m_finishIfHasTarget && m_targetFinder.GetBestTarget() != null)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
