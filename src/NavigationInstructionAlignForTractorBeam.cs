/*
 * Steers the player ship up to a grabbable item and then turns it so its forward points away from
 * the item, reporting the alignment to the tractor beam and the item until the beam raises its
 * finish event. DoBegin sets up a two-way soft-collider truce, subscribes to that event and makes
 * the item the tractor beam station's align target. DoFinish and DoCancel undo those three steps
 * and clear the aligned state on both beam and item. Run works in two phases held in
 * m_isFacingAway: approach until inside m_targetDistance, then stop and turn away. It leaves the
 * second phase only past 1.2 times that distance, so the ship does not flip between phases at the
 * boundary.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionAlignForTractorBeam : NavigationInstructionBase
{
    private float m_targetDistance;
    /// <summary>
    /// Set once the ship comes inside m_targetDistance; cleared only when it drifts beyond 1.2
    /// times that distance.
    /// </summary>
    private bool m_isFacingAway;
    private bool m_isAligned;
    private TractorBeamGrabbableObject m_relatedItem;
    /// <summary>
    /// Set by the beam's finish event; the next Run call then returns IsFinished.
    /// </summary>
    private bool m_tractorBeamFinished;

    public NavigationInstructionAlignForTractorBeam(ShipSystems shipSystems,NavigationObject relatedObject, float targetDistance,TractorBeamGrabbableObject targetItem) : base(shipSystems,relatedObject)
    {
        m_relatedItem = targetItem;
        m_targetDistance = targetDistance;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        // The truce is only set up or ended when the item has a soft collider, and each side ends
        // its truce with the other.
        if(m_relatedItem.GetSoftCollider() != null)
        {
            m_relatedItem.GetSoftCollider().EndTruce(GetPlayerShip().GetSoftCollider());
            GetPlayerShip().GetSoftCollider().EndTruce(m_relatedItem.GetSoftCollider());
        }
        GetPlayerShip().GetTractorBeam().SetIsAligning(false);
        m_relatedItem.SetAligned(false, GetPlayerShip().GetTractorBeam());
        GetPlayerShip().GetTractorBeam().OnTractorBeamFinish -= OnTractorBeamFinish;
        GetPlayerShip().GetShipStations().GetTractorBeamStation().SetCurrentAlignTarget(null);
    }

    public override void DoBegin()
    {
        if(m_relatedItem.GetSoftCollider() != null)
        {
            m_relatedItem.GetSoftCollider().ArrangeTruce(GetPlayerShip().GetSoftCollider());
            GetPlayerShip().GetSoftCollider().ArrangeTruce(m_relatedItem.GetSoftCollider());
        }
        m_tractorBeamFinished = false;
        // This subscription is removed again in both DoFinish and DoCancel, so the handler does
        // not outlive the instruction.
        GetPlayerShip().GetTractorBeam().OnTractorBeamFinish+= OnTractorBeamFinish;
        GetPlayerShip().GetShipStations().GetTractorBeamStation().SetCurrentAlignTarget(m_relatedItem);
    }

    public override void DoFinish()
    {
        if(m_relatedItem.GetSoftCollider() != null)
        {
            m_relatedItem.GetSoftCollider().EndTruce(GetPlayerShip().GetSoftCollider());
            GetPlayerShip().GetSoftCollider().EndTruce(m_relatedItem.GetSoftCollider());
        }
        m_relatedItem.SetAligned(false, GetPlayerShip().GetTractorBeam());
        GetPlayerShip().GetTractorBeam().SetIsAligning(false);
        GetPlayerShip().GetTractorBeam().OnTractorBeamFinish -= OnTractorBeamFinish;
        GetPlayerShip().GetShipStations().GetTractorBeamStation().SetCurrentAlignTarget(null);
    }

    private void OnTractorBeamFinish()
    {
        m_tractorBeamFinished = true;
    }

    public override InstructionBaseRunResult Run()
    {
        Vector3 vecBetween = GetNavigationObject().transform.position - GetPlayerShip().transform.position;
        // The previous value lets the speech trigger below fire only on a false-to-true change,
        // not on every call while aligned.
        bool was_aligned = m_isAligned;
        if(!m_isFacingAway)
        {
            if(vecBetween.magnitude < m_targetDistance)
            {
                m_isFacingAway = true;
            }else
            {
                Vector3 finalTarget = GetNavigationObject().transform.position;
                Vector3 initialDifference = finalTarget - GetPlayerShip().transform.position;
                // Past 100 units the ship simply flies at the target. Between 80 and 100 it uses
                // RCS and brakes along the approach. Under 80 it stops, moves on RCS and already
                // turns its forward away from the target. For example, at 90 units the middle
                // branch runs.
                if(initialDifference.magnitude < 100.0f)
                {
                    if(initialDifference.magnitude < 80.0f)
                    {
                        GetPlayerShip().GetMotionController().Stop();
                        GetPlayerShip().GetMotionController().DoRCSMoveTowards(initialDifference, finalTarget);
                        GetPlayerShip().GetMotionController().RotateToDirection(-initialDifference);
                        
                    }else
                    {
                        GetPlayerShip().GetMotionController().DoRCSMoveTowards(initialDifference, finalTarget);
                        GetPlayerShip().GetMotionController().FlyDirectionBrakeNear(initialDifference, finalTarget);
                    }
                }else
                {
                    GetPlayerShip().GetMotionController().FlyTowards(finalTarget);
                }
            }
        }else
        {
            // Example: with a target distance of 20, this phase starts below 20 units and ends
            // only above 24.
            if(vecBetween.magnitude > m_targetDistance * 1.2f)
            {
                m_isFacingAway = false;
            }else
            {
                // An engaged item counts as aligned at once; the ship only holds position and does
                // not turn.
                if(m_relatedItem.IsEngaged())
                {
                    GetPlayerShip().GetMotionController().Stop();
                    m_isAligned = true;
                }else
                {
                    GetPlayerShip().GetMotionController().Stop();
                    Vector3 lookDirection = -vecBetween;
                    // The dot product of the ship's forward with the unit direction away from the
                    // target must exceed 0.8, which is within about 37 degrees, to count as
                    // aligned.
                    float dotProduct = Vector3.Dot(GetPlayerShip().transform.forward, lookDirection.normalized);
                    GetPlayerShip().GetMotionController().RotateToDirection(lookDirection);
                    if(dotProduct > 0.8f)
                    {
                        m_isAligned = true;
                    }
                }
            }
        }

        // The beam is flagged as aligning exactly while alignment is not reached. The same flag
        // goes to the item on each call.
        GetPlayerShip().GetTractorBeam().SetIsAligning(!m_isAligned);
        m_relatedItem.SetAligned(m_isAligned, GetPlayerShip().GetTractorBeam());

        if(m_isAligned && !was_aligned)
        {
            Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.TractorBeamAligned,null,null); //say tractor beam aligned
        }

        // Finishing depends only on the beam's event, not on the alignment state.
        if(m_tractorBeamFinished)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
