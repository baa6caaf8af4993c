/// <summary>
/// Runs the first stage of a tractor beam pickup. The beam point starts at its reset position and
/// moves toward the grabbable object each frame. Once it is within 5 units, the runner is handed
/// the next stage, which moves the object to the external transform. DoBegin plays the start sound,
/// marks the object grabbed against the ship hierarchy transform and raises the cargo bay alert.
/// </summary>
public class TractorBeamInstructionGrabTarget : TractorBeamInstructionBase
{
    public TractorBeamInstructionGrabTarget(InstructionRunner runner, TractorBeam tractorBeam, TractorBeamGrabbableObject grabbable) : base(runner, tractorBeam, grabbable)
    {

    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        // Cancel undoes DoBegin: it plays the end sound, makes the object grabbable again,
        // releases it with a null argument, clears the cargo bay alert and hides the beam.
        WingroveAudio.WingroveRoot.Instance.PostEventGO("TRACTORBEAM_END", GetTractorBeam().GetVoice().GetAudioVoiceTarget());

        GetGrabbableObject().SetGrabbable(true);
        GetGrabbableObject().SetReleased(null);

        GetTractorBeam().GetCargoBayRoom().RemoveAlert();

        GetTractorBeam().HideBeam();
    }

    public override void DoBegin()
    {
        WingroveAudio.WingroveRoot.Instance.PostEventGO("TRACTORBEAM_START", GetTractorBeam().GetVoice().GetAudioVoiceTarget());
        GetGrabbableObject().SetGrabbed(GetTractorBeam().GetShipHierarchyTransform());

        GetTractorBeam().GetCargoBayRoom().SetAlert();

        GetTractorBeam().ResetTractorBeamPosition();
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        UnityEngine.Vector3 newTBWorldPos = GetTractorBeam().GetTractorBeamWorldSpace();

        UnityEngine.Vector3 targetDiff = GetGrabbableObject().transform.position - newTBWorldPos;

        // Move tractor beam towards target
        {
            // The step is 10 units per second, capped at 1 unit per frame by Clamp01, so at 60 fps
            // it is about 0.17 units. The step is not limited to the remaining distance.
            newTBWorldPos += targetDiff.normalized * UnityEngine.Mathf.Clamp01(10f * UnityEngine.Time.deltaTime);
        }
        GetTractorBeam().SetTractorBeamWorldSpace(newTBWorldPos);
        GetTractorBeam().ShowBeam();

        {
            // targetDiff was measured before this frame's step, so the stage ends on the first
            // frame that begins with the beam within 5 units of the object.
            if (targetDiff.magnitude < 5f)
            {
                GetInstructionRunner().QueueAction(new TractorBeamInstructionMoveToExternalTransform(GetInstructionRunner(), GetTractorBeam(), GetGrabbableObject()), false);

                return InstructionBaseRunResult.IsFinished;
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
