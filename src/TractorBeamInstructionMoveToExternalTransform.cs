/// <summary>
/// Pulls the grabbed object toward the tractor beam's external target transform, drawing the beam
/// at the object's position each frame. Once the object is within 5 units, it clears the cargo bay
/// alert, locks the internal door and asks the external door to open. m_doorsSet records this, so
/// it happens once and so cancel knows which cleanup applies. When the object is close enough, the
/// runner is given the MoveToInternalTransform stage.
/// </summary>
public class TractorBeamInstructionMoveToExternalTransform : TractorBeamInstructionBase
{
    /// <summary>
    /// Set to true once the doors have been locked and opened. DoBegin resets it each time the
    /// stage starts.
    /// </summary>
    private bool m_doorsSet = false;

    public TractorBeamInstructionMoveToExternalTransform(InstructionRunner runner, TractorBeam tractorBeam, TractorBeamGrabbableObject grabbable) : base(runner, tractorBeam, grabbable)
    {
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        // After the doors are set, the alert has already been removed, so only the door changes
        // are undone. Before that, the alert raised by the grab stage is still up and must be
        // cleared.
        if(m_doorsSet)
        {
            GetTractorBeam().GetInternalDoor().SetLocked(false);
            GetTractorBeam().GetExternalDoor().EndOpenRequest();
        }
        else
        {
            GetTractorBeam().GetCargoBayRoom().RemoveAlert();
        }

        WingroveAudio.WingroveRoot.Instance.PostEventGO("TRACTORBEAM_END", GetTractorBeam().GetVoice().GetAudioVoiceTarget());

        GetGrabbableObject().SetGrabbable(true);
        GetGrabbableObject().SetReleased(null);

        GetTractorBeam().HideBeam();
    }

    public override void DoBegin()
    {
        m_doorsSet = false;
    }

    public override void DoFinish()
    {

    }

    public override InstructionBaseRunResult Run()
    {
        // Move item towards nearby spot
        UnityEngine.Vector3 itemTargetDiff = GetTractorBeam().GetTargetExternalTransform().position - GetGrabbableObject().transform.position;
        {
            float m = itemTargetDiff.magnitude;
            // The 10-units-per-second step is clamped to the remaining distance m, so the object
            // lands on the target rather than passing it. For example, with m = 0.05 and a 0.16
            // step, it moves 0.05.
            GetGrabbableObject().GetBaseTransform().position += itemTargetDiff.normalized * UnityEngine.Mathf.Clamp(10f * UnityEngine.Time.deltaTime, 0f, m);
        }

        UnityEngine.Vector3 visualClampedItemPos = GetGrabbableObject().transform.position;
        
        GetTractorBeam().SetTractorBeamWorldSpace(visualClampedItemPos);
        GetTractorBeam().ShowBeam();

        if(itemTargetDiff.magnitude < 5f && !m_doorsSet)
        {
            GetTractorBeam().GetCargoBayRoom().RemoveAlert();
            GetTractorBeam().GetInternalDoor().SetLocked(true);

            GetTractorBeam().GetExternalDoor().RequestOpen();

            m_doorsSet = true;
        }

        {
            UnityEngine.Transform tt = GetTractorBeam().GetTargetTransform(GetGrabbableObject().IsBlockingItem());
            // dd is not normalized, so the dot test below checks distance, not angle. It passes
            // only when the internal target lies more than 0.9 units ahead of the object along the
            // target's forward axis.
            UnityEngine.Vector3 dd = tt.position - GetGrabbableObject().transform.position;

            // Every distance test here uses itemTargetDiff from before this frame's move.
            if(itemTargetDiff.magnitude < 1.5f && m_doorsSet && UnityEngine.Vector3.Dot(dd, tt.forward) > 0.9f)
            {
                GetInstructionRunner().QueueAction(new TractorBeamInstructionMoveToInternalTransform(GetInstructionRunner(), GetTractorBeam(), GetGrabbableObject()), false);
                return InstructionBaseRunResult.IsFinished;
            }
        }

        // If we're _really_ close then just move now
        if (itemTargetDiff.magnitude < 0.25f && m_doorsSet)
        {
            GetInstructionRunner().QueueAction(new TractorBeamInstructionMoveToInternalTransform(GetInstructionRunner(), GetTractorBeam(), GetGrabbableObject()), false);
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
