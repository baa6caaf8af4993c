/*
 * Runs a one-shot tutorial step that activates or deactivates a set scene object through
 * CustomActivate and pushes block settings, then finishes on its first Run. DoFinish pops those
 * settings but leaves the object's state as it was set.
 */
using Common;
using UnityEngine;

public class TutorialInstructionSetObjectEnabled : TutorialInstructionBase
{
	[SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
	[SerializeField] private GameObject m_gameObject = null;
	[SerializeField] private bool m_enabled = false;

	public override void DoBegin()
	{
		m_gameObject.CustomActivate(m_enabled);
		JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
	}

	public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
	}

	public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
