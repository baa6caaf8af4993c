/*
 * Completes when the player's engineer station reports that self-destruct was activated, and that
 * same event ends the mission at once. The handler is attached in Start through the context
 * control singleton's ship chain. There is no failure state, and the objective always points at
 * the player's current area.
 */
using UnityEngine;

public class MissionObjectiveDoSelfDestruct : MissionObjectiveBase
{
	private void Start()
	{
        // The flag is set before EndMissionNow, so the objective already reads Complete if mission
        // end queries it.
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEngineerStation().OnSelfDestructActivated += delegate ()
        {
			m_activatedSelfDestruct = true;
            JalreFen.Singleton<MissionEndDetection>.Instance.EndMissionNow();
        };
    }

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (m_activatedSelfDestruct)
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
		// The text is built on the first request and reused afterwards.
		if (m_cachedText == null)
		{
            m_cachedText = LanguageCatalogue.Instance.GetNamedText("mission_objective_self_destruct").GetProcessed();
        }
        return m_cachedText;
    }

    public override AreaData GetAssociatedArea()
    {
        return AreaManager.Instance.GetCurrentAreaInformation().GetAreaData();
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }

	private bool m_activatedSelfDestruct;
	private ProcessedLanguageData.ProcessedString m_cachedText;
}
