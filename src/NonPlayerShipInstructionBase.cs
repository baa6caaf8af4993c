/*
 * Abstract MonoBehaviour base for ship instructions implementing InstructionBase; subclasses
 * supply the begin, cancel, finish and per-frame run steps.
 */
using UnityEngine;

public abstract class NonPlayerShipInstructionBase : MonoBehaviour,
                                                    InstructionBase
{
    #region Instruction Base
    // Methods

    public abstract bool CanCancel();

    public abstract void DoBegin();

    public abstract void DoCancel();

    public abstract void DoFinish();

    public abstract InstructionBaseRunResult Run();

    /// <summary>
    /// The virtual hooks default to empty debug text, no action and not blocking tricks.
    /// </summary>
    public virtual string GetDebugInfo()
    {
        return string.Empty;
    }

    public virtual void OnRunnerEnabled()
    {
    }

    public virtual void OnRunnerDisabled()
    {
    }

    public virtual bool IsBlockingTricks()
    {
        return false;
    }
    #endregion
}
