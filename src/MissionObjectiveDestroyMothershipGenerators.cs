/*
 * Tracks destroying a mothership's shield generators, shown as a destroyed/total count. It
 * completes when the active generator count reaches zero or when the mothership's destroyed event
 * fires, whichever comes first. It has no failure state. Counts are read live from the mothership
 * on each query.
 */
using UnityEngine;

public class MissionObjectiveDestroyMothershipGenerators : MissionObjectiveBase
{
    private void Start()
    {
        m_mothership.OnMothershipDestroyed += OnMothershipDestroyed;
    }

    private void OnMothershipDestroyed()
    {
        m_complete = true;
    }

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
		// Destroying the mothership completes this goal even if generators are still active.
		if (!m_complete)
		{
            // Zero active generators also counts as complete, so a mothership with no generators
            // at all reports Complete from the start.
            if (m_mothership.GetActiveShieldGeneratorCount() == 0)
			{
                return ObjectiveManager.MissionObjectiveState.Complete;
            }
            return ObjectiveManager.MissionObjectiveState.InProgress;
        }
		return ObjectiveManager.MissionObjectiveState.Complete;
    }

    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount;
    }

    public override ProcessedLanguageData.ProcessedString GetText()
    {
        return LanguageCatalogue.Instance.GetNamedText(m_mothershipObjectiveText).GetProcessed();
    }

    public override AreaData GetAssociatedArea()
    {
        // Always the player's current area, so this objective follows the player rather than
        // pointing to a fixed place.
        return AreaManager.Instance.GetCurrentAreaInformation().GetAreaData();
    }

    public override int GetProgressMaxValue()
    {
        return m_mothership.GetTotalShieldGeneratorCount();
    }

    public override int GetProgressValue()
    {
        // Progress is total minus active; with 4 generators and 1 still active, the display shows
        // 3/4.
        return m_mothership.GetTotalShieldGeneratorCount() - m_mothership.GetActiveShieldGeneratorCount();
    }

    public override float GetHealthBar()
    {
        // The display type is ObjectCount, so the display does not read this value.
        return 0;
    }

    public override bool CategoriseAsOptional()
    {
        return m_optional;
    }

    public override bool StopsReturnToBaseObjective()
    {
        return !m_optional;
    }

    public override bool IsCompletionRequired()
    {
        return !m_optional;
    }

	[SerializeField]
	[NamedText]
	private string m_mothershipObjectiveText = "mission_objective_destroy_mothership_generators";
	
    [SerializeField]
	private EnemyMothership m_mothership;
    [SerializeField]
    private bool m_optional;

    private bool m_complete;
}
