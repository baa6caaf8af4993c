/*
 * Completes when the mothership raises its destroyed event, which Start subscribes to. Until then
 * it stays InProgress with no failure path and shows the mothership's normalised health as a bar.
 * The optional flag decides whether it is required, whether it blocks return to base, and whether
 * it is listed as optional.
 */
using UnityEngine;

public class MissionObjectiveDestroyMothership : MissionObjectiveBase
{
    private void Start()
    {
        // m_mothership must be assigned in the inspector, because Start dereferences it without a
        // check.
        m_mothership.OnMothershipDestroyed += OnMothershipDestroyed;
    }

    private void OnMothershipDestroyed()
    {
        // The flag is never cleared here, so Complete is permanent once the event fires.
        m_complete = true;
    }

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (!m_complete)
		{
			return ObjectiveManager.MissionObjectiveState.InProgress;
		}
		return ObjectiveManager.MissionObjectiveState.Complete;
    }

    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar;
    }

    public override ProcessedLanguageData.ProcessedString GetText()
    {
        return LanguageCatalogue.Instance.GetNamedText(m_mothershipObjectiveText).GetProcessed();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_area;
    }

    public override float GetHealthBar()
    {
        // Read directly with no null check, so it relies on m_mothership being assigned.
        return m_mothership.GetHealthNormalised();
    }

    public override bool IsCompletionRequired()
    {
        return !m_optional;
    }

    public override bool CategoriseAsOptional()
    {
        return m_optional;
    }

    public override bool StopsReturnToBaseObjective()
    {
        return !m_optional;
    }

	[SerializeField]
	[NamedText]
	private string m_mothershipObjectiveText = "mission_objective_destroy_mothership";

    [SerializeField]
	private EnemyMothership m_mothership;
    [SerializeField]
	private AreaData m_area;
	[SerializeField]
    private bool m_optional;

	private bool m_complete;
}
