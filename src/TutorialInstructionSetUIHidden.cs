/*
 * Runs a one-shot tutorial step that hides or shows the UI, can also set cinematic mode, and
 * pushes block settings, then finishes on its first Run.
 */
using UnityEngine;

public class TutorialInstructionSetUIHidden : TutorialInstructionBase
{
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;
    [SerializeField] private bool m_hideUI = false;
    [SerializeField] private bool m_doLetterBox = false;

    public override void DoBegin()
	{
        JalreFen.Singleton<ContextControl>.Instance.SetHideUI(m_hideUI);
        if (m_doLetterBox)
        {
            // Cinematic mode takes the value of m_hideUI. m_doLetterBox only decides whether it is
            // set at all.
            JalreFen.Singleton<ContextControl>.Instance.SetCinematicMode(m_hideUI);
        }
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
