/*
 * Defines an objective to bring a tractor-beam object aboard the ship. It counts as complete while
 * the object reports that it is on board. The optional flag switches the objective between
 * required and optional, and decides whether it holds back the return-to-base objective. The
 * configured completion is handed out only when landed at base with the objective complete. The
 * text is built once, on first request, from either the object's name or a generic line.
 */
using UnityEngine;

public class MissionObjectiveTractorBeamObject : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		// The check runs each time the state is asked for and nothing is latched, so taking the
		// object off the ship puts the objective back in progress.
		if (m_objectToRetrieve != null && m_objectToRetrieve.IsOnBoardShip())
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
		// The text is cached on the first call, so a later change to the object's name is not
		// picked up.
		if (this.m_cachedText == null)
		{
			if (this.m_useObjectName)
			{
				this.m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("tractor_beam_object_retrieve_x").GetProcessed(this.m_objectToRetrieve.GetObjectName());
			}
			else
			{
				this.m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_retrieve_item").GetProcessed();
			}
		}
		return this.m_cachedText;
	}

	public override AreaData GetAssociatedArea()
	{
		return this.m_objectToRetrieve.GetCurrentArea();
	}

	public override bool CategoriseAsOptional()
	{
		return this.m_optional;
	}

	public override bool IsCompletionRequired()
	{
		return !this.m_optional;
	}

	public override bool IsFollowUpReturnToBaseObjectiveMandatory()
	{
		return true;
	}

	public override bool StopsReturnToBaseObjective()
	{
		return !this.m_optional;
	}

	public override ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
	{
		if (this.m_doOptionalCompletion && isLandedAtBase && this.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
		{
			return this.m_optionalCompletion;
		}
		return null;
	}

	[SerializeField]
	private TractorBeamGrabbableObject m_objectToRetrieve;

	[SerializeField]
	private bool m_useObjectName;

	[SerializeField]
	private bool m_optional;

	[SerializeField]
	private bool m_doOptionalCompletion;

	[SerializeField]
	private ObjectiveManager.OptionalObjectiveCompletion m_optionalCompletion;

	private ProcessedLanguageData.ProcessedString m_cachedText;
}
