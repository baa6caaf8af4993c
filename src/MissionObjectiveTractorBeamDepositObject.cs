/*
 * Tracks an objective to carry a tractor-beam object to a deposit point. The objective completes
 * once the deposit reports any occupant. While the beam holds the object, the objective marker
 * points at the deposit area; otherwise it points at the object's own area. Start builds the
 * objective text from two named texts and tells the deposit which object to accept.
 */
using UnityEngine;

public class MissionObjectiveTractorBeamDepositObject : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		// Completion checks only whether the deposit reports an occupant, not which object that
		// occupant is.
		if (m_depositAt.GetOccupiedBy() != null)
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
		return m_objectiveTextString;
	}

	public override AreaData GetAssociatedArea()
	{
		// While the ship's tractor beam reports this object as its blocking item, the marker moves
		// to the deposit area instead of following the object.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetTractorBeam().GetBlockingItem() == m_object)
		{
			return m_depositInArea;
		}
		return m_object.GetCurrentArea();
	}

	private void Start()
	{
		m_objectiveTextString = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_deposit_item").GetProcessed(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_itemName).GetProcessed(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_destinationName).GetProcessed());
		m_depositAt.SetTargetGrabbable(m_object);
	}

	public override bool IsCompletionRequired()
	{
		return true;
	}

	[SerializeField]
	private TractorBeamGrabbableObject m_object;

	[SerializeField]
	private TractorBeamDeposit m_depositAt;

	[SerializeField]
	private AreaData m_depositInArea;

	[SerializeField]
	[NamedText]
	private string m_itemName;

	[SerializeField]
	[NamedText]
	private string m_destinationName;

	private ProcessedLanguageData.ProcessedString m_objectiveTextString;
}
