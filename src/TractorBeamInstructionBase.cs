/*
 * Shared base for tractor-beam instructions run by an InstructionRunner. It stores the runner,
 * beam and grabbable given to the constructor for subclasses, and leaves CanCancel, DoCancel,
 * DoBegin, DoFinish and Run to them. The runner enable and disable hooks are empty, and the debug
 * info is an empty string.
 */
using UnityEngine;

public abstract class TractorBeamInstructionBase : InstructionBase
{
	private TractorBeam m_tractorBeam;
	private InstructionRunner m_instructionRunner;
	private TractorBeamGrabbableObject m_grabbableObject;

	public TractorBeamInstructionBase(InstructionRunner runner, TractorBeam tractorBeam, TractorBeamGrabbableObject grabbable)
	{
		m_instructionRunner = runner;
		m_tractorBeam = tractorBeam;
		m_grabbableObject = grabbable;
	}

	public TractorBeamGrabbableObject GetGrabbableObject()
	{
		return m_grabbableObject;
	}

	public InstructionRunner GetInstructionRunner()
	{
		return m_instructionRunner;
	}

	public TractorBeam GetTractorBeam()
	{
		return m_tractorBeam;
	}

	#region InstructionBase implementation

	public abstract bool CanCancel();
	public abstract void DoCancel();
    public abstract void DoBegin();
    public abstract void DoFinish();
    public abstract InstructionBaseRunResult Run();

	public void OnRunnerDisabled()
	{
	}

	public void OnRunnerEnabled()
	{
	}

	public string GetDebugInfo()
	{
		return string.Empty;
	}

	#endregion
}
