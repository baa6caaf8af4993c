/// <summary>
/// Keeps the navigation system piloting the ship on each Run while someone occupies the pilot
/// station, and finishes the first time the station is empty. It can be cancelled at any time, and
/// its hooks do nothing.
/// </summary>
public class PlayerShipMotionInstructionDoCurrentNavigation : PlayerShipMotionInstructionBase {


    public PlayerShipMotionInstructionDoCurrentNavigation(ShipSystems shipSystems) : base (shipSystems) {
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
        if (GetPlayerShip().GetShipStations().GetPilotStation().GetOccupiedBy() != null) {
            GetPlayerShip().GetNavigationSystem().PilotUsingInstructions();


            return InstructionBaseRunResult.IsStillRunning;
        }
        else {
            // Pilot has left. Stop with the instructions
            return InstructionBaseRunResult.IsFinished;
        }
    }
}
