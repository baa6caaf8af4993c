/*
 * Abstract base for cutscene steps: subclasses supply DoBegin, DoFinish and Run, while the cancel
 * and runner hooks default to empty and CanCancel to false.
 */
using UnityEngine;

public abstract class CutsceneInstructionBase : MonoBehaviour, InstructionBase
{
	public abstract void DoBegin();

	public abstract void DoFinish();

	public abstract InstructionBaseRunResult Run();

	public virtual string GetDebugInfo()
	{
		return string.Empty;
	}

	public virtual bool CanCancel()
	{
		return false;
	}

	public virtual void DoCancel()
	{
	}

	public virtual void OnRunnerDisabled()
	{
	}

	public virtual void OnRunnerEnabled()
	{
	}
}
