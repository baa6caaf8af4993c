/*
 * Carries a held object out of the ship in two phases and then drops it, either near the beam's
 * eject point or into a deposit. DoBegin grabs the object, opens the outer door, locks the inner
 * door, and optionally hands the view to the CCTV with controls and UI blocked. Run moves the
 * object and drives the beam visual each frame. DoFinish releases the object outside the ship,
 * clears the blocking item, fills the deposit if there is one, and restores the CCTV state.
 */
using UnityEngine;

using WingroveAudio;

public class TractorBeamInstructionEjectTarget : TractorBeamInstructionBase
{
	private TractorBeamDeposit m_depositTarget;

	private float m_startDelay;

	public TractorBeamInstructionEjectTarget(InstructionRunner runner, TractorBeam tractorBeam, TractorBeamGrabbableObject grabbable, TractorBeamDeposit depositTarget) : base(runner, tractorBeam, grabbable)
	{
		m_depositTarget = depositTarget;
	}

    #region InstructionBase implementation
    public override bool CanCancel()
    {
        return false;
    }

    public override void DoCancel()
	{
	}

	public override void DoBegin()
    {
		WingroveRoot.Instance.PostEventGO("TRACTORBEAM_START", GetTractorBeam().GetVoice().GetAudioVoiceTarget());

		GetGrabbableObject().SetGrabbed(GetTractorBeam().GetShipHierarchyTransform());
		GetTractorBeam().GetExternalDoor().RequestOpen();
		GetTractorBeam().GetInternalDoor().SetLocked(true);

		if (GetGrabbableObject().FocusEjection())
        {
			ShipSystems ss = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
			ss.GetCCTV().SetManuallyEnabled(true, 4);
			ss.GetCCTV().SetLocked(true);

			JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(true);
			JalreFen.Singleton<ContextControl>.Instance.SetHideUI(true);
		}
    }

    public override void DoFinish()
    {
		WingroveRoot.Instance.PostEventGO("TRACTORBEAM_END", GetTractorBeam().GetVoice().GetAudioVoiceTarget());

		GetTractorBeam().HideBeam();
		GetGrabbableObject().SetGrabbable(true, false);
		GetGrabbableObject().SetCurrentAreaData(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData());
		// Grabbable is set true before releasing. A deposit that accepts the object then makes it
		// ungrabbable again and listens for its next grab.
		GetGrabbableObject().SetReleased(null, false);

		GetTractorBeam().SetBlockingItem(null);

		if (m_depositTarget != null)
		{
			m_depositTarget.SetEngaged(false);
			m_depositTarget.SetDepositedItem(GetGrabbableObject());
		}

		if (GetGrabbableObject().FocusEjection())
		{
			ShipSystems ss = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
			ss.GetCCTV().SetLocked(false);
			ss.GetCCTV().SetManuallyEnabled(false, 4);

			JalreFen.Singleton<ContextControl>.Instance.SetBlockControls(false);
			JalreFen.Singleton<ContextControl>.Instance.SetHideUI(false);
		}
	}

    public override InstructionBaseRunResult Run()
	{
		// For the first 0.75 seconds the object is eased toward a point 0.25 units above the
		// beam's target transform, moving clamp01(5·dt) of the remaining gap each frame (0.1 of it
		// at dt 0.02). After that it moves at 5 units per second toward the eject point or the
		// deposit, capped at one unit per frame.
		if (m_startDelay > 0.75f)
		{
			Vector3 directionTo = GetTractorBeam().GetEjectPosition().position - GetGrabbableObject().transform.position;

			if (m_depositTarget != null)
			{
				m_depositTarget.SetEngaged(true);
				directionTo = m_depositTarget.GetReparentTransform().position - GetGrabbableObject().transform.position;
			}

			GetGrabbableObject().GetBaseTransform().position += (directionTo.normalized * Mathf.Clamp01(5f * Time.deltaTime));

			Vector3 diff = GetGrabbableObject().transform.position;
			GetTractorBeam().SetTractorBeamWorldSpace(diff);
			GetTractorBeam().ShowBeam();

			// The distance is measured before this frame's step, so the instruction finishes on
			// the first frame that starts within 0.5 units of the destination.
			if (directionTo.magnitude < 0.5f)
			{
				GetTractorBeam().GetExternalDoor().EndOpenRequest();
				GetTractorBeam().GetInternalDoor().SetLocked(false);
				return InstructionBaseRunResult.IsFinished;
			}
		}
		else
		{
			Transform target = GetTractorBeam().GetTargetTransform(true);

			Vector3 directionTo = target.position + (target.up * 0.25f) - GetGrabbableObject().transform.position;
			GetGrabbableObject().GetBaseTransform().position += (directionTo * Mathf.Clamp01(5f * Time.deltaTime));

			m_startDelay += Time.deltaTime;
			
			Vector3 diff = GetGrabbableObject().transform.position;
			GetTractorBeam().SetTractorBeamWorldSpace(diff);
			GetTractorBeam().ShowBeam();
		}

		return InstructionBaseRunResult.IsStillRunning;
    }

    #endregion
}
