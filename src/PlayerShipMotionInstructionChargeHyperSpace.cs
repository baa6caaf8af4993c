/*
 * Drives the charge-up before a hyperspace jump to a given waypoint. DoBegin stores the waypoint
 * on the motion controller, requests a charge and queues an alignment instruction. Each Run starts
 * the charge once the waypoint request is Ready, and keeps the ship piloting or re-queues
 * alignment while navigation is idle. It ends when charging is off or a jump is requested, the
 * tagged option changes, power runs short or the reactor is unhealthy. It cannot be cancelled.
 */
using UnityEngine;

public class PlayerShipMotionInstructionChargeHyperSpace : PlayerShipMotionInstructionBase {

    private float m_timer;
    private float m_timer2;
    /// <summary>
    /// Makes sure StartHyperspaceCharge is called once, and limits the missing-power check to after
    /// the charge has begun.
    /// </summary>
    private bool m_hasStartedCharge;

    private HyperspaceWaypoint m_hyperspaceWaypoint;



    public PlayerShipMotionInstructionChargeHyperSpace (ShipSystems shipSystems, HyperspaceWaypoint waypoint) : base (shipSystems) {
        m_hyperspaceWaypoint = waypoint;
    }

    public override bool CanCancel() {
        return false;
    }

    public override void DoCancel() {
        
    }

    public override void DoBegin() {

        GetPlayerShip().GetMotionController().SetCurrentHyperspaceWaypoint(m_hyperspaceWaypoint);
        GetPlayerShip().GetMotionController().SetChargeRequested();

        QueueAlign();
    }

    public override void DoFinish() {
    }

    private void QueueAlign() {
        // Also called from Run whenever navigation goes idle while the ship is still misaligned or
        // off position.
        GetPlayerShip().GetNavigationSystem().AddInstruction(new NavigationInstructionAlignForHyperSpaceJump(GetPlayerShip(), m_hyperspaceWaypoint, m_hyperspaceWaypoint, GetPlayerShip().GetMotionController().GetHyperspaceWaypointRequest()), true);
    }

    public override InstructionBaseRunResult Run() {
        // If the thing is not charging, drop the instruction
        if (GetPlayerShip().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off || 
            GetPlayerShip().GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.JumpRequested) { 
            // These two states finish the instruction without calling CancelHyperspaceCharge.
            return InstructionBaseRunResult.IsFinished;
        }

        bool alignedForCharging = false;
        // DIRECTION 

        Vector3 diff = m_hyperspaceWaypoint.transform.position - GetPlayerShip().transform.position;
        // Aligned means forward is within about 18 degrees of the waypoint's forward direction
        // (dot above 0.95).
        alignedForCharging = Vector3.Dot(GetPlayerShip().transform.forward, m_hyperspaceWaypoint.GetForwardDirection()) > 0.95f;
        // POWER
        if (!m_hasStartedCharge && GetPlayerShip().GetMotionController().GetHyperspaceWaypointRequest().GetState() == HyperspaceWaypointQueue.HyperspaceRequest.State.Ready) {
            GetPlayerShip().GetMotionController().StartHyperspaceCharge();
            m_hasStartedCharge = true;
        }

        if (GetPlayerShip().GetNavigationSystem().IsIdle()) {
            // Re-queues alignment if the ship is misaligned or more than 0.1 units from the
            // waypoint's position, so the ship must sit on the waypoint itself.
            if (!alignedForCharging || diff.magnitude > 0.1f) {
                QueueAlign();
            }
        }
        else {
            // If the tagged navigation option is no longer this waypoint, the charge is cancelled
            // and the instruction ends.
            if (GetPlayerShip().GetNavigationSystem().GetCurrentlyTaggedNavigationOption() != m_hyperspaceWaypoint) {
                GetPlayerShip().GetMotionController().CancelHyperspaceCharge();

                return InstructionBaseRunResult.IsFinished;
            }

            GetPlayerShip().GetNavigationSystem().PilotUsingInstructions();
        }

        // Cancel if we dont have the power
        if (m_hasStartedCharge && GetPlayerShip().GetMotionController().IsHyperspaceChargePowerMissing()) {
            GetPlayerShip().GetMotionController().CancelHyperspaceCharge();
            // Go back to normal nagivation mode
            m_hyperspaceWaypoint.StartNavigateUsing(GetPlayerShip());
            return InstructionBaseRunResult.IsFinished;
        }

        // Cancel if ship health is in bad state
        if (GetPlayerShip().GetShipReactor().GetHealthStatus().GetCurrentState() != ShipSystemHealthReactor.CurrentState.Normal) {
            GetPlayerShip().GetMotionController().CancelHyperspaceCharge();
            // Go back to normal nagivation mode
            m_hyperspaceWaypoint.StartNavigateUsing(GetPlayerShip());
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
