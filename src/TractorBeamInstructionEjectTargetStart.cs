/*
 * Raises the cargo bay alert for four seconds before an ejection. Cancelling removes the alert.
 * When the timer runs out, it queues a TractorBeamInstructionEjectTarget with the same runner,
 * beam, object and deposit, then finishes and removes the alert.
 */
using UnityEngine;

public class TractorBeamInstructionEjectTargetStart : TractorBeamInstructionBase
{
	private TractorBeamDeposit m_depositTarget;

	private float m_timer;

	public TractorBeamInstructionEjectTargetStart(InstructionRunner runner, TractorBeam tractorBeam, TractorBeamGrabbableObject grabbable, TractorBeamDeposit depositTarget) : base(runner, tractorBeam, grabbable)
    {
		m_depositTarget = depositTarget;
    }

	#region InstructionBase implementation

	public override bool CanCancel()
	{
		return true;
	}

	public override void DoCancel()
    {
		GetTractorBeam().GetCargoBayRoom().RemoveAlert();
    }

	public override void DoBegin()
	{
		m_timer = 4f;
		GetTractorBeam().GetCargoBayRoom().SetAlert();
	}

	public override void DoFinish()
	{
		GetTractorBeam().GetCargoBayRoom().RemoveAlert();
	}

	public override InstructionBaseRunResult Run()
	{
		m_timer -= Time.deltaTime;

		// The timer is set only in DoBegin, so the countdown starts again from four seconds each
		// time the instruction begins.
		if (m_timer < 0f)
        {
			GetInstructionRunner().QueueAction(new TractorBeamInstructionEjectTarget(GetInstructionRunner(), GetTractorBeam(), GetGrabbableObject(), m_depositTarget), false);
			return InstructionBaseRunResult.IsFinished;
        }

		return InstructionBaseRunResult.IsStillRunning;
	}

	#endregion
}
