/*
 * Runs evasive strafing while the pilot station is occupied, feeding DoEvasive two values that
 * trace a circle over time. It never finishes by itself, and DoBegin resets its phase to zero.
 */
using UnityEngine;

public class PlayerShipMotionInstructionDoEvasive : PlayerShipMotionInstructionBase {
    private float m_strafeT;

    public PlayerShipMotionInstructionDoEvasive (ShipSystems shipSystems) : base (shipSystems) {
        
    }

    public override bool CanCancel() {
        return true;
    }

    public override void DoCancel() {
        
    }

    public override void DoBegin() {
        m_strafeT = 0f;
    }

    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        m_strafeT += Time.deltaTime;

        // This is how strafing works
        float cos = Mathf.Sin(m_strafeT + Mathf.PI / 2f);
        float sin = Mathf.Sin(m_strafeT);
        if (GetPlayerShip().GetShipStations().GetPilotStation().GetOccupiedBy() != null) {
            GetPlayerShip().GetMotionController().DoEvasive(cos, sin);

            // Clear crew from pov if strafing
            if (GetPlayerShip().GetMotionController().IsEffectiveEvasiveManoeuvre()) {
                // Detach each crew if they are outside
                foreach (CharacterAvatar ca in JalreFen.Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew()) {
                    // Each crew avatar is asked to detach if outside, passing false, but only
                    // while the manoeuvre counts as effective.
                    ca.GetMovementController().DetachIfOutside(false);
                }
            }
        }


        return InstructionBaseRunResult.IsStillRunning;
    }
}
