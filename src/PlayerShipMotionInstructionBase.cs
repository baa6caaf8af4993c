/// <summary>
/// Base for player-ship motion instructions: it stores the ship systems returned by GetPlayerShip
/// and declares the cancel, begin, finish and run hooks. Debug info and runner callbacks default to
/// empty.
/// </summary>
public abstract class PlayerShipMotionInstructionBase : InstructionBase {
    private ShipSystems m_playerShip;

    public abstract bool CanCancel();

    public abstract void DoCancel();

    public abstract void DoBegin();

    public abstract void DoFinish();

    public abstract InstructionBaseRunResult Run();

    public virtual string GetDebugInfo() {
        return string.Empty;
    }

    public ShipSystems GetPlayerShip() {
        return m_playerShip;
    }

    public PlayerShipMotionInstructionBase(ShipSystems playerShip) {
        m_playerShip = playerShip;
    }

    public virtual void OnRunnerEnabled() {
        
    }

    public virtual void OnRunnerDisabled() {
        
    }
}
