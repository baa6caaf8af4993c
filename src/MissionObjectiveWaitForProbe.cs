/*
 * Defines an objective to stay with a probe until it finishes. It keeps its own state, which
 * RunUpdateCheck moves from in progress to failed or complete. The marker follows the area held by
 * the probe's locator.
 */
using UnityEngine;

public class MissionObjectiveWaitForProbe : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		return this.m_state;
	}

	public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
	{
		return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
	}

	public override ProcessedLanguageData.ProcessedString GetText()
	{
		return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_wait_for_probe").GetProcessed();
	}

	public override AreaData GetAssociatedArea()
	{
		return this.m_probe.GetObjectLocator().GetCurrentAreaData();
	}

	public override bool IsCompletionRequired()
	{
		return true;
	}

	public override bool IsFollowUpReturnToBaseObjectiveMandatory()
	{
		return false;
	}

	public override void RunUpdateCheck()
	{
		// Only an in-progress state is updated, so any result is final. Once started, the probe
		// fails the objective if the current area differs from its own. Once finished in the same
		// area, the objective completes. The two checks need opposite area tests, so both cannot
		// pass in one call.
		if (this.m_state == ObjectiveManager.MissionObjectiveState.InProgress)
		{
			if (this.m_probe.GetStartedProbing() && this.m_probe.GetObjectLocator().GetCurrentAreaData() != JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
			{
				this.m_state = ObjectiveManager.MissionObjectiveState.Failed;
			}
			if (this.m_probe.GetFinishedProbing() && this.m_probe.GetObjectLocator().GetCurrentAreaData() == JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
			{
				this.m_state = ObjectiveManager.MissionObjectiveState.Complete;
			}
		}
	}

	[SerializeField]
	private GenericProbe m_probe;

	private ObjectiveManager.MissionObjectiveState m_state;
}
