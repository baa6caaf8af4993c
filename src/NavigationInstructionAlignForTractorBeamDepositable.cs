/*
 * Guides the player ship onto a tractor beam deposit's parking node, facing along the node's
 * forward direction, and reports alignment to the beam and the deposit. It finishes once the beam
 * has finished and the deposit's occupancy is acceptable. Begin, finish and cancel pair up the
 * soft-collider truce, the finish-event subscription and the station's align target, as for
 * grabbable items. Near the node the motion controller is put into parented mode on the node's
 * transform. Every path that leaves that state or ends the instruction calls ExitParentedMode and
 * clears m_isInParentedMode, so the flag always mirrors the controller. Run picks one of three
 * branches per call: pull back around the deposit, fly toward the node, or turn and lock onto it.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionAlignForTractorBeamDepositable : NavigationInstructionBase
{
    private float m_targetDistance;
    private bool m_isFacingAway;
    private bool m_isAligned;
    private TractorBeamDeposit m_tractorBeamDeposit;
    private bool m_tractorBeamFinished;
    /// <summary>
    /// True only while this instruction has put the motion controller into parented mode. It stops
    /// a second EnterParentedMode call and makes sure there is a matching exit.
    /// </summary>
    private bool m_isInParentedMode;

    public NavigationInstructionAlignForTractorBeamDepositable(ShipSystems shipSystems,NavigationObject relatedObject, float targetDistance,TractorBeamDeposit targetItem) : base(shipSystems,relatedObject)
    {
        m_tractorBeamDeposit = targetItem;
        m_targetDistance = targetDistance;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        if (m_tractorBeamDeposit.GetSoftCollider() != null)
        {
            m_tractorBeamDeposit.GetSoftCollider().EndTruce(GetPlayerShip().GetSoftCollider());
            GetPlayerShip().GetSoftCollider().EndTruce(m_tractorBeamDeposit.GetSoftCollider());
        }
        GetPlayerShip().GetTractorBeam().SetIsAligning(false);
        m_tractorBeamDeposit.SetAligned(false, GetPlayerShip().GetTractorBeam());
        GetPlayerShip().GetTractorBeam().OnTractorBeamFinish -= OnTractorBeamFinish;
        GetPlayerShip().GetShipStations().GetTractorBeamStation().SetCurrentAlignTarget(null);
        // Leaves parented mode so the ship is not still tied to the node's transform after a
        // cancel.
        if (m_isInParentedMode)
        {
            GetPlayerShip().GetMotionController().ExitParentedMode();
            m_isInParentedMode = false;
        }
    }

    public override void DoBegin()
    {
        if (m_tractorBeamDeposit.GetSoftCollider() != null)
        {
            m_tractorBeamDeposit.GetSoftCollider().ArrangeTruce(GetPlayerShip().GetSoftCollider());
            GetPlayerShip().GetSoftCollider().ArrangeTruce(m_tractorBeamDeposit.GetSoftCollider());
        }
        m_tractorBeamFinished = false;
        GetPlayerShip().GetTractorBeam().OnTractorBeamFinish += OnTractorBeamFinish;
        GetPlayerShip().GetShipStations().GetTractorBeamStation().SetCurrentAlignTarget(m_tractorBeamDeposit);
    }

    public override void DoFinish()
    {
        if (m_tractorBeamDeposit.GetSoftCollider() != null)
        {
            m_tractorBeamDeposit.GetSoftCollider().EndTruce(GetPlayerShip().GetSoftCollider());
            GetPlayerShip().GetSoftCollider().EndTruce(m_tractorBeamDeposit.GetSoftCollider());
        }
        m_tractorBeamDeposit.SetAligned(false, GetPlayerShip().GetTractorBeam());
        GetPlayerShip().GetTractorBeam().SetIsAligning(false);
        GetPlayerShip().GetTractorBeam().OnTractorBeamFinish -= OnTractorBeamFinish;
        GetPlayerShip().GetShipStations().GetTractorBeamStation().SetCurrentAlignTarget(null);
        if (m_isInParentedMode)
        {
            GetPlayerShip().GetMotionController().ExitParentedMode();
            m_isInParentedMode = false;
        }
    }

    private void OnTractorBeamFinish()
    {
        m_tractorBeamFinished = true;
    }

    public override InstructionBaseRunResult Run()
    {
        // All three vectors run from the ship: to the parking node, to a point 30 units above the
        // deposit, and to the deposit itself.
        Vector3 vecOnParking = m_tractorBeamDeposit.GetParkingNode().transform.position - GetPlayerShip().transform.position;
        Vector3 vecToHigherYPos = (m_tractorBeamDeposit.transform.position + Vector3.up * 30.0f) - GetPlayerShip().transform.position;
        Vector3 vecToGeoToModule = m_tractorBeamDeposit.transform.position - GetPlayerShip().transform.position;
        Vector3 direction = m_tractorBeamDeposit.GetParkingNode().forward;
        bool was_aligned = m_isAligned;
        // The branch runs when both the node and the deposit lie ahead of the ship along the
        // node's forward, meaning the ship is on their back side. The second dot product uses an
        // unnormalized vector, so it is a 0.2-unit distance test rather than a cosine.
        if (Vector3.Dot(vecOnParking.normalized, direction) > 0.2f && Vector3.Dot(vecToGeoToModule, direction) > 0.2f) //pull back to point to avoid been wrecking ball with our 0
        {
            // Example: with a target distance of 15, the ship flies recklessly to the raised point
            // while more than 30 units from it. After that it faces the node's forward and
            // accelerates along it.
            if (vecToHigherYPos.magnitude > m_targetDistance * 2.0f)
            {
                GetPlayerShip().GetMotionController().FlyTowardsReckless(m_tractorBeamDeposit.transform.position + Vector3.up * 30.0f);
            }
            else
            {
                GetPlayerShip().GetMotionController().RotateToDirection(direction);
                GetPlayerShip().GetMotionController().JustAccelerate();
            }
            if (m_isInParentedMode)
            {
                GetPlayerShip().GetMotionController().ExitParentedMode();
                m_isInParentedMode = false;
            }
            // Repositioning drops alignment, so the beam goes back to its aligning state on this
            // call.
            m_isAligned = false;
        }
        else if (vecOnParking.magnitude > m_targetDistance * 2.0f)
        {
            // Far branch: the ship is more than twice the target distance from the node, for
            // example beyond 30 units for a distance of 15. It flies toward the node and brakes
            // near it.
            GetPlayerShip().GetMotionController().FlyDirectionBrakeNear(vecOnParking.normalized, m_tractorBeamDeposit.GetParkingNode().transform.position);
            if (m_isInParentedMode)
            {
                GetPlayerShip().GetMotionController().ExitParentedMode();
                m_isInParentedMode = false;
            }
            m_isAligned = false;
        }
        else
        {

            // Close branch: above 0.6 the ship is locked to the node through parented mode and no
            // further rotation is ordered. Below 0.6 it keeps turning toward the node's forward.
            // Above 0.8 it counts as aligned, so between 0.6 and 0.8 it is parented but not yet
            // aligned.
            float dotProduct = Vector3.Dot(GetPlayerShip().transform.forward, direction);
            if (dotProduct > 0.6f)
            {
                if (!m_isInParentedMode)
                {
                    GetPlayerShip().GetMotionController().EnterParentedMode(m_tractorBeamDeposit.GetParkingNode().transform);
                    m_isInParentedMode = true;
                }
            }
            else
            {
                GetPlayerShip().GetMotionController().RotateToDirection(direction);
            }

            if (dotProduct > 0.8f)
            {
                m_isAligned = true;
            }
        }

        GetPlayerShip().GetTractorBeam().SetIsAligning(!m_isAligned);
        m_tractorBeamDeposit.SetAligned(m_isAligned, GetPlayerShip().GetTractorBeam());

        if (m_isAligned && !was_aligned)
        {
            Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.TractorBeamAligned,null,null); //say tractor beam aligned
        }

        // The finish event alone is not enough; the deposit's state decides whether the
        // instruction may end.
        if (m_tractorBeamFinished)
        {
            bool can_finish = false;

            // An occupied deposit allows finishing only if it requires a deposit and holds the
            // target grabbable. An empty deposit allows finishing if it needs no deposit, or if
            // the item blocking the tractor beam of the ship from ContextControl's spawner is not
            // available for deposit here.
            if(m_tractorBeamDeposit.GetOccupiedBy() != null)
            {
                can_finish = m_tractorBeamDeposit.RequiresDeposit() && m_tractorBeamDeposit.IsOccupiedByTargetGrabbable();
            }else
            {
                TractorBeamGrabbableObject item = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetBlockingItem();
                can_finish = !m_tractorBeamDeposit.RequiresDeposit() || !m_tractorBeamDeposit.IsAvailableForDeposit(item);
            }

            if (can_finish)
            {
                return InstructionBaseRunResult.IsFinished;
            }else
            {
                // The flag is cleared, so the instruction keeps running and waits for the beam's
                // next finish event.
                m_tractorBeamFinished = false;
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
