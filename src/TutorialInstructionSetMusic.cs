/*
 * Runs a one-shot tutorial step that pushes block settings and either triggers or untriggers a
 * music selection rule, then finishes on its first Run.
 */
using UnityEngine;

public class TutorialInstructionSetMusic : TutorialInstructionBase
{

	[SerializeField] private MusicSelectionRuleTriggerName m_triggerName;
	[SerializeField] private bool m_isOn = false;
    [SerializeField] private GameFeatureBlockSettings.GameFeatureBlockSettingsMask m_blockFeatures;

    public override void DoBegin()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PushSettings(m_blockFeatures);
        // DoFinish does not untrigger the rule; switching it off takes another step of this kind
        // with m_isOn false.
        if (m_isOn == true)
		{
			JalreFen.Singleton<MusicSelectionRules>.Instance.Trigger(m_triggerName);
		}
		else
		{
			JalreFen.Singleton<MusicSelectionRules>.Instance.Untrigger(m_triggerName);
		}
		
    }

    public override void DoFinish()
    {
        JalreFen.Singleton<GameFeatureBlockSettings>.Instance.PopSettings(m_blockFeatures);
        ClearAllRequests();
    }

    public override InstructionBaseRunResult Run()
    {
        return InstructionBaseRunResult.IsFinished;
    }
}
