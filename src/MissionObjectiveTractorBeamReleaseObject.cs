/*
 * Defines an objective to drop a tractor-beam object after it has been aboard the ship. Progress
 * is tracked by two latches updated in RunUpdateCheck. The marker points at the required deposit
 * area, and the text is rebuilt on every call from the item's named text.
 */
using UnityEngine;

public class MissionObjectiveTractorBeamReleaseObject : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		if (this.m_wasReleased)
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
		return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_release_item").GetProcessed(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(this.m_itemName).GetProcessed());
	}

	public override AreaData GetAssociatedArea()
	{
		return this.m_areaToDepositWithin;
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
		this.m_wasOnBoardShip |= this.m_objectToRelease.IsOnBoardShip();
		// A release only counts after the object has first been seen on board, so an object that
		// was never loaded stays in progress. Both flags only ever go from false to true.
		this.m_wasReleased |= (this.m_wasOnBoardShip && !this.m_objectToRelease.IsOnBoardShip());
		// The object is flagged unejectable whenever the current area differs from the deposit
		// area, and this is recomputed on each check.
		this.m_objectToRelease.SetUnejectable(JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() != this.m_areaToDepositWithin);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	[SerializeField]
	private TractorBeamGrabbableObject m_objectToRelease;

	[SerializeField]
	[NamedText]
	private string m_itemName;

	[SerializeField]
	private AreaData m_areaToDepositWithin;

	private bool m_wasOnBoardShip;

	private bool m_wasReleased;
}
