/*
 * Completes when the player's ship is landed at one specific station. Enabling makes the station
 * landable. Update polls the navigation system each frame and, on a match, latches completion and
 * makes the station unlandable again. There is no failure state.
 */
using UnityEngine;

public class MissionObjectiveLandAtStation : MissionObjectiveBase
{
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
		if (m_didLand)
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
        return LanguageCatalogue.Instance.GetNamedText(m_objectiveText).GetProcessed();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_targetArea;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Runs on every enable, so the station becomes landable again whenever the objective is
        // re-enabled.
        m_targetLandable.SetLandable(true);
    }

    private void Update()
    {
        if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt() == m_targetLandable)
		{
            // Once set, the flag stays set. This block repeats every frame while the ship stays
            // landed there.
            m_didLand = true;
            m_targetLandable.SetLandable(false);
        }
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }

    [SerializeField]
	[NamedText]
	private string m_objectiveText = "mission_objective_dock_at_outpost";

    [SerializeField]
	private AreaData m_targetArea;
    [SerializeField]
    private LandableStation m_targetLandable;

	private bool m_didLand;
}
