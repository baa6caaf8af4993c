/*
 * Groups other freighter objectives into one defend goal. Each escort or beacon objective
 * registers through a signal and later signals completion, and this goal completes when the count
 * returns to zero. Until then it fails if the freighter's hull is destroyed or the freighter
 * reference is missing. Each frame it also drives the freighter's update while the freighter is in
 * a different area from the player.
 */
using UnityEngine;

public class MissionObjectiveDefendFreighter : MissionObjectiveBase
{
	public void SignalRegisterFreighterObjective()
	{
		// The count starts at 0, so with no registrations this objective reports Complete at once.
		// Each registration expects one matching completion signal.
		m_allFreighterObjectives++;
	}

	public void SignalFreighterObjectiveComplete()
	{
		m_allFreighterObjectives--;
	}

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
		// Checked before the freighter, so once every registered objective has signalled, a later
		// hull loss no longer fails this goal.
		if (m_allFreighterObjectives == 0)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		if (m_freighter != null)
		{
			if (m_freighter.GetHullHealth().IsDestroyed())
			{
				return ObjectiveManager.MissionObjectiveState.Failed;
			}
			return ObjectiveManager.MissionObjectiveState.InProgress;
		}
		return ObjectiveManager.MissionObjectiveState.Failed;
    }

    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar;
    }

    public override float GetHealthBar()
    {
		if (m_freighter == null)
		{
			return 0;
		}
		return m_freighter.GetHullHealth().GetHealthNormalised();
    }

	public override bool StopsReturnToBaseObjective()
	{
		// Blocks the return-to-base objective while registrations remain; for example, two
		// registered and one signalled gives 1, which still blocks.
		return m_allFreighterObjectives > 0;
	}

    public override ProcessedLanguageData.ProcessedString GetText()
    {
		// The processed text is built on the first request and reused for every later call.
		if (m_cachedText == null)
		{
            m_cachedText = LanguageCatalogue.Instance.GetNamedText("mission_objective_freighter_defend").GetProcessed();
        }
        return m_cachedText;
    }

    public override AreaData GetAssociatedArea()
    {
		if (m_freighter == null)
		{
			return null;
		}
        return m_freighter.GetObjectTracker().GetCurrentAreaData();
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }

	private void Update()
	{
		// DoDifferentAreaUpdate is called only while the freighter is in a different area from the
		// player.
		if (m_freighter != null && m_freighter.GetObjectTracker().GetCurrentAreaData() != AreaManager.Instance.GetCurrentAreaInformation().GetAreaData())
		{
			m_freighter.DoDifferentAreaUpdate();
		}
	}

    [SerializeField]
	private NonPlayerShipFreighterBehaviour m_freighter;
	private int m_allFreighterObjectives = 0;
	private ProcessedLanguageData.ProcessedString m_cachedText;
}
