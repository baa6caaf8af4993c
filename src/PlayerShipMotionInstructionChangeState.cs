/*
 * Sets the ship's motion state to the value given at construction on the first Run and finishes
 * straight away. It can be cancelled, and its other hooks do nothing.
 */
using UnityEngine;

public class PlayerShipMotionInstructionChangeState : PlayerShipMotionInstructionBase {
    private PlayerShipMotionControl.CurrentShipState m_state;

    public PlayerShipMotionInstructionChangeState (ShipSystems shipSystems, PlayerShipMotionControl.CurrentShipState state) : base (shipSystems) {
        m_state = state;
    }

    public override bool CanCancel() {
        return true;
    }

    public override void DoCancel() {
        
    }

    public override void DoBegin() {
        
    }

    public override void DoFinish() {
        
    }

    public override InstructionBaseRunResult Run() {
        GetPlayerShip().GetMotionController().SetState(m_state);

        // Finishing on the same call means SetState is applied exactly once per instruction run.
        return InstructionBaseRunResult.IsFinished;
    }

}
