/*
 * A one-shot decision instruction that picks what the ship does next. On its only Run, it queues
 * m_instructionIfCanAlign when a slot in m_slotsToLookFor is free, the player is not stealthed,
 * and the ship does not lead its wing. Otherwise it queues m_instructionIfNoAlign. It finishes on
 * that same Run, so its begin, cancel and finish hooks have nothing to set up or undo.
 */
using UnityEngine;
using System.Collections.Generic;

public class NonPlayerShipInstructionAlignmentDecision : NonPlayerShipInstructionBase
{
	[SerializeField]
	private InstructionRunner m_instructionRunner;

	[SerializeField]
	private List<ShipAlignmentSlotBooking.ShipAlignmentHintType> m_slotsToLookFor;

	[SerializeField]
	private NonPlayerShipInstructionBase m_instructionIfCanAlign;

	[SerializeField]
	private NonPlayerShipInstructionBase m_instructionIfNoAlign;

	[SerializeField]
	private FighterWingMember m_wingMember;

	[SerializeField]
	private bool m_useAlignmentLimit;

	public override bool CanCancel()
	{
		return true;
	}

	public override void DoBegin()
	{
	}

	public override void DoCancel()
	{
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		bool isWingLead = false;
		// A ship with no wing member is never treated as the lead, so it may still align.
		if (m_wingMember != null && m_wingMember.GetFighterWing().GetLeadMember() == m_wingMember)
		{
			isWingLead = true;
		}
		TargetIdentifier playerShip = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking().IsAlignmentAvailable(m_slotsToLookFor, m_useAlignmentLimit) && !playerShip.IsStealthed() && !isWingLead)
		{
			m_instructionRunner.QueueAction(m_instructionIfCanAlign, true);
		}
		else
		{
			m_instructionRunner.QueueAction(m_instructionIfNoAlign, true);
		}
		return InstructionBaseRunResult.IsFinished;
	}
}
