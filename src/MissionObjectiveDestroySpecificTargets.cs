/*
 * Counts how many targets in a serialized list are destroyed and completes when all of them are.
 * RunUpdateCheck recounts from scratch on each call, so state and progress reflect the last check
 * rather than the live targets. It has no failure state.
 */
using UnityEngine;

public class MissionObjectiveDestroySpecificTargets : MissionObjectiveBase
{
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
		// An empty target list completes immediately, because 0 equals a length of 0.
		if (m_numDead == m_allTargets.Length)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		return ObjectiveManager.MissionObjectiveState.InProgress;
    }

    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount;
    }

    public override void RunUpdateCheck()
    {
		// Reset before counting so repeated calls don't accumulate. With 3 targets and 2
		// destroyed, progress reads 2/3.
		m_numDead = 0;
        foreach (DamageableHierarchy damageable in m_allTargets)
        {
            if (damageable.IsDestroyed())
			{
                m_numDead++;
            }
        }
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }

    public override ProcessedLanguageData.ProcessedString GetText()
    {
        return LanguageCatalogue.Instance.GetNamedText(m_objectiveTextKey).GetProcessed();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_associatedArea;
    }

    public override int GetProgressMaxValue()
    {
		return m_allTargets.Length;
    }

    public override int GetProgressValue()
    {
		return m_numDead;
    }

    [SerializeField]
	private DamageableHierarchy[] m_allTargets;
    [SerializeField]
	[NamedText]
	private string m_objectiveTextKey;
    [SerializeField]
	private AreaData m_associatedArea;
	private int m_numDead;
}
