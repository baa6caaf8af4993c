/*
 * Tracks a mission goal of defeating one enemy champion, and is built by its constructor rather
 * than placed in a scene. Completion comes only from an outside call to SetIsComplete. Until then,
 * each query works out the state from whether the champion still exists and is in the player's
 * current area. The health bar reads the champion's normalised health. The primary flag decides
 * whether the goal is required, whether it blocks the return-to-base objective, and whether it is
 * listed as optional.
 */
using UnityEngine;

public class MissionObjectiveDefeatChampion : MissionObjective
{
	/// <summary>
	/// Latches completion. Nothing in this type clears the flag, so Complete outranks every later
	/// check in GetCurrentObjectiveState.
	/// </summary>
	public void SetIsComplete()
	{
		m_championDefeated = true;
	}

	public MissionObjectiveDefeatChampion(EnemyChampionInMission champion, bool isPrimaryObjective)
	{
		m_champion = champion;
		// The champion data is captured once here, so GetChampion keeps answering from this
		// snapshot.
		m_championData = champion.GetChampionData();
		m_isPrimaryObjective = isPrimaryObjective;
	}

	public ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
	{
		return ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar;
	}

	public ProcessedLanguageData.ProcessedString GetText()
	{
		return LanguageCatalogue.Instance.GetNamedText("mission_objective_defeat_champion").GetProcessed(new ProcessedLanguageData.ProcessedString[] {
			LanguageCatalogue.Instance.GetNamedText(m_champion.GetChampionData().GetName()).GetProcessed()
		});
	}

	public AreaData GetAssociatedArea()
	{
		return AreaManager.Instance.GetCurrentAreaInformation().GetAreaData();
	}

	public void RunUpdateCheck()
	{

	}

	public PhasmidChampionData GetChampion()
	{
		return m_championData;
	}

	public bool GetChampionWasDefeated()
	{
		return m_championDefeated;
	}

	public CrewMemberData GetRescuedCrew(bool isLandedAtBase)
	{
		return null;
	}

	public float GetHealthBar()
	{
		if (m_champion == null)
		{
			return 0;
		}
		return m_champion.GetHealthNormalised();
	}

	public ObjectiveManager.MissionObjectiveState GetCurrentObjectiveState()
	{
		if (m_championDefeated)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		// Leaving the champion's area counts as failure, not a pause. Failure is not latched, so
		// the state returns to InProgress if the areas match again.
		if (m_champion == null || m_champion.GetArea() != AreaManager.Instance.GetCurrentAreaInformation().GetAreaData())
		{
			return ObjectiveManager.MissionObjectiveState.Failed;
		}
		return ObjectiveManager.MissionObjectiveState.InProgress;
	}

	public int GetProgressMaxValue()
	{
		return 1;
	}

	/// <summary>
	/// Progress is 0 or 1 against a fixed maximum of 1, so a counter display would read 0/1 until
	/// completion.
	/// </summary>
	public int GetProgressValue()
	{
		if (GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
		{
			return 1;
		}
		return 0;
	}

	public int GetTimer()
	{
		return 0;
	}

	public bool IsReturnToBaseObjective()
	{
		return false;
	}

	public bool IsCompletionRequired()
	{
		return m_isPrimaryObjective;
	}

	public bool StopsReturnToBaseObjective()
	{
		return m_isPrimaryObjective;
	}

	public bool IsFollowUpReturnToBaseObjectiveMandatory()
	{
		return false;
	}

	public bool CategoriseAsOptional()
	{
		return !m_isPrimaryObjective;
	}
    public ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
		return null;
    }

    private EnemyChampionInMission m_champion;
	private bool m_isPrimaryObjective;
	private bool m_championDefeated;
	private PhasmidChampionData m_championData;
}
