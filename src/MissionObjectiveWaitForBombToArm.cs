/*
 * Defines an objective to wait in an area until a bomb arms. The area is captured the first time
 * GetAssociatedArea is called. After that, each update check fails the objective if the current
 * area differs, and marks it successful once the bomb reports that it is armed.
 */
using UnityEngine;

public class MissionObjectiveWaitForBombToArm : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		// Success is checked before failure, so an armed bomb wins even if the area has also
		// changed.
		if (this.m_success)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		if (this.m_failed)
		{
			return ObjectiveManager.MissionObjectiveState.Failed;
		}
		return ObjectiveManager.MissionObjectiveState.InProgress;
	}

	public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
	{
		return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
	}

	public override ProcessedLanguageData.ProcessedString GetText()
	{
		if (this.m_cachedText == null)
		{
			this.m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_wait_for_bomb_armed").GetProcessed();
		}
		return this.m_cachedText;
	}

	public override AreaData GetAssociatedArea()
	{
		if (this.m_cachedArea == null)
		{
			this.m_cachedArea = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
		}
		return this.m_cachedArea;
	}

	public override void RunUpdateCheck()
	{
		base.RunUpdateCheck();
		// No failure can happen before the area has been captured by GetAssociatedArea.
		if (this.m_cachedArea != null && this.m_cachedArea != JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
		{
			this.m_failed = true;
		}
		if (this.m_bomb.IsArmed())
		{
			this.m_success = true;
		}
	}

	public override bool IsCompletionRequired()
	{
		return true;
	}

	[SerializeField]
	private AntimatterBomb m_bomb;

	private bool m_success;

	private bool m_failed;

	private AreaData m_cachedArea;

	private ProcessedLanguageData.ProcessedString m_cachedText;
}
