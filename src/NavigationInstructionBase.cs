/*
 * Abstract base for ship navigation instructions. It holds the ship systems and navigation object
 * given at construction and declares the cancel, begin, run and finish hooks subclasses implement;
 * Run reports IsStillRunning or IsFinished. OnRunnerEnabled and OnRunnerDisabled are empty
 * defaults for subclasses to override.
 */
using UnityEngine;

public abstract class NavigationInstructionBase : InstructionBase
{
    private ShipSystems m_playerShip;
    /// <summary>
    /// May be null: NavigationInstructionFlyInDirection passes null, so subclasses that use
    /// GetNavigationObject need a real object.
    /// </summary>
    private NavigationObject m_relatedObject;

    #region Abstract methods
    public abstract bool CanCancel();
    public abstract void DoCancel();
    public abstract void DoBegin();
    public abstract void DoFinish();
    public abstract InstructionBaseRunResult Run();

    #endregion
    #region Virtual methods
    public virtual string GetDebugInfo(){ return string.Empty;}
    #endregion
    #region Accessors
    public ShipSystems GetPlayerShip(){return m_playerShip;}
    public NavigationObject GetNavigationObject(){return m_relatedObject;}
    #endregion
    public  NavigationInstructionBase(ShipSystems playerShip, NavigationObject relatedObject){
        m_playerShip = playerShip;
        m_relatedObject = relatedObject;
    }
    public virtual void OnRunnerEnabled()
    {
    }

    public virtual void OnRunnerDisabled()
    {
    }
}
