/// <summary>
/// Moves the object from the external spot to the internal target transform, which the beam chooses
/// by whether the item is blocking. The external door's breach stays blocked throughout. When the
/// object is within 0.1 units, DoFinish unlocks the internal door, ends the external door's open
/// request and releases the object into the ship hierarchy. It then snaps the object onto the
/// target with identity local rotation and registers blocking items with the beam.
/// </summary>
public class TractorBeamInstructionMoveToInternalTransform : TractorBeamInstructionBase
{
    public TractorBeamInstructionMoveToInternalTransform(InstructionRunner runner, TractorBeam tractorBeam, TractorBeamGrabbableObject grabbable) : base(runner, tractorBeam, grabbable)
    {
    }

    public override bool CanCancel()
    {
        // Because this stage cannot be cancelled, DoCancel has no cleanup. The door lock and
        // breach block are released only in DoFinish.
        return false;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoBegin()
    {
        GetTractorBeam().GetExternalDoor().SetBreachBlocked(true);
    }

    public override void DoFinish()
    {
        WingroveAudio.WingroveRoot.Instance.PostEventGO("TRACTORBEAM_END", GetTractorBeam().GetVoice().GetAudioVoiceTarget());

        GetTractorBeam().GetInternalDoor().SetLocked(false);

        GetTractorBeam().GetExternalDoor().SetBreachBlocked(false);
        GetTractorBeam().GetExternalDoor().EndOpenRequest();

        UnityEngine.Transform tTrans = GetTractorBeam().GetTargetTransform(GetGrabbableObject().IsBlockingItem());

        GetTractorBeam().HideBeam();

        GetGrabbableObject().SetReleased(GetTractorBeam().GetShipHierarchyTransform(), true);
        GetGrabbableObject().GetBaseTransform().localRotation = UnityEngine.Quaternion.identity;

        // Snapping to the target removes whatever gap, under 0.1 units, Run left behind.
        GetGrabbableObject().GetBaseTransform().position = tTrans.position;

        if(GetGrabbableObject().IsBlockingItem())
        {
            GetTractorBeam().SetBlockingItem(GetGrabbableObject());
        }
    }

    public override InstructionBaseRunResult Run()
    {
        // Move item towards target
        UnityEngine.Transform tTrans = GetTractorBeam().GetTargetTransform(GetGrabbableObject().IsBlockingItem());

        UnityEngine.Vector3 itemTargetDiff = tTrans.position - GetGrabbableObject().transform.position;
        float m = itemTargetDiff.magnitude;

        // It's behind some railings or something, nudge it up slightly
        if(m > 0.5f)
        {
            // Above 0.5 units, the aim point is raised 0.25 along the target's up axis. Within 0.5
            // of the true target, the raise drops away, so the final approach is to the real
            // position.
            itemTargetDiff = (tTrans.position + tTrans.up * 0.25f) - GetGrabbableObject().transform.position;
            m = itemTargetDiff.magnitude;
        }

        {
            // The step is 5 units per second, clamped to the remaining distance so the object does
            // not overshoot.
            GetGrabbableObject().GetBaseTransform().position += itemTargetDiff.normalized * UnityEngine.Mathf.Clamp(5f * UnityEngine.Time.deltaTime, 0f, m);
            // Rotation eases toward identity at a rate of 5 per second. The factor is clamped to
            // 1, so a very long frame snaps the rotation straight to identity.
            GetGrabbableObject().GetBaseTransform().localRotation = UnityEngine.Quaternion.Lerp(GetGrabbableObject().GetBaseTransform().localRotation, UnityEngine.Quaternion.identity, UnityEngine.Mathf.Clamp01(UnityEngine.Time.deltaTime * 5f));
        }

        UnityEngine.Vector3 visualClampedItemPos = GetGrabbableObject().transform.position;

        GetTractorBeam().SetTractorBeamWorldSpace(visualClampedItemPos);
        GetTractorBeam().ShowBeam();

        // This compares the vector from before this frame's move, so it is measured against the
        // aim point in use, raised or not.
        if(itemTargetDiff.magnitude < 0.1f)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
