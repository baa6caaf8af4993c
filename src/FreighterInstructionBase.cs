/*
 * Abstract base for freighter instructions, giving each one a serialized freighter reference and
 * default no-op debug text, runner enable and disable hooks, and trick blocking.
 */
using UnityEngine;

public abstract class FreighterInstructionBase : MonoBehaviour, InstructionBase
{
	[SerializeField] private NonPlayerShipFreighterBehaviour m_freighter;

    public abstract bool CanCancel();

    public abstract void DoCancel();

	public NonPlayerShipFreighterBehaviour GetFreighter()
	{
		return m_freighter;
	}

    public abstract void DoBegin();

    public abstract void DoFinish();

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

    public abstract InstructionBaseRunResult Run();

    public virtual bool IsBlockingTricks()
    {
        return false;
    }
}
