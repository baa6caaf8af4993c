/// <summary>
/// Tells the motion controller to stop on every Run, including the last one. The instruction stays
/// alive while the pilot station is empty and finishes the first time someone occupies it; it
/// cannot be cancelled.
/// </summary>
public class PlayerShipMotionInstructionDoIdle : PlayerShipMotionInstructionBase {
    public PlayerShipMotionInstructionDoIdle(ShipSystems shipSystems) : base (shipSystems) {
    }

    public override bool CanCancel() {
        return false;
    }

    public override void DoCancel() {
        
    }

    public override void DoBegin() {
    }

    public override void DoFinish() {
    }


    public override InstructionBaseRunResult Run() {

        GetPlayerShip().GetMotionController().Stop();

        if (GetPlayerShip().GetShipStations().GetPilotStation().GetOccupiedBy() == null) {
            return InstructionBaseRunResult.IsStillRunning;
        }
        else {
            return InstructionBaseRunResult.IsFinished;
        }
    }
}
