/*
 * Defines a retrieval objective that latches. Once an update check sees the object on board the
 * ship, the objective stays complete even if the object leaves again. The text is looked up once
 * in Awake from a configurable named text, and the optional flag decides between required and
 * optional.
 */
using UnityEngine;

public class MissionObjectiveTractorBeamObjectOnce : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		if (this.m_didRetrieve)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		return ObjectiveManager.MissionObjectiveState.InProgress;
	}

	public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
	{
		return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
	}

	public override ProcessedLanguageData.ProcessedString GetText()
	{
		return this.m_cachedString;
	}

	public override AreaData GetAssociatedArea()
	{
		return this.m_objectToRetrieve.GetCurrentArea();
	}

	public override bool IsCompletionRequired()
	{
		return !this.m_isOptional;
	}

	public override bool CategoriseAsOptional()
	{
		return this.m_isOptional;
	}

	public override void RunUpdateCheck()
	{
		base.RunUpdateCheck();
		// The latch is set here rather than in the state getter, so completion depends on
		// RunUpdateCheck being called; nothing shown ever clears it.
		if (this.m_objectToRetrieve.IsOnBoardShip())
		{
			this.m_didRetrieve = true;
		}
	}

	public override ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
	{
		// The configured completion is returned whenever the objective is optional with optional
		// completion on, regardless of landing or completion state.
		if (this.m_isOptional && this.m_doOptionalCompletion)
		{
			return this.m_optionalCompletionReward;
		}
		return null;
	}

	private void Awake()
	{
		this.m_cachedString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(this.m_namedText).GetProcessed();
	}

	[SerializeField]
	private TractorBeamGrabbableObject m_objectToRetrieve;

	[SerializeField]
	private bool m_isOptional;

	[SerializeField]
	private bool m_doOptionalCompletion;

	[SerializeField]
	private ObjectiveManager.OptionalObjectiveCompletion m_optionalCompletionReward;

	[SerializeField]
	[NamedText]
	private string m_namedText = "mission_objective_retrieve_item";

	private bool m_didRetrieve;

	private ProcessedLanguageData.ProcessedString m_cachedString;
}
