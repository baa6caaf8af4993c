/*
 * Renders one mission objective in the UI. SetUp binds the objective, sets its description once
 * and refreshes straight away, and Update then polls the objective every frame. The success and
 * failure hierarchies toggle with the objective's state. A health bar follows GetHealthBar for
 * health-bar objectives, and an optional count text shows progress/max for count objectives while
 * they are in progress.
 */
using GarvoFen;
using UnityEngine;

public class MissionObjectiveDisplay : MonoBehaviour
{
	public void SetUp(MissionObjective objective)
	{
		m_missionObjective = objective;
        if (m_objectCountText != null)
		{
            // The count text is optional; when it is unassigned, it is skipped here and in Update.
            m_objectCountText.gameObject.SetActive(m_missionObjective.GetDisplayType() == ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount);
        }
        // The description is set only here, so text changes after SetUp are not picked up.
        m_objectiveDescription.SetText(m_missionObjective.GetText());
		// Calling Update directly makes the visuals correct on the first frame.
		Update();
    }

    private void Update()
    {
        if (m_missionObjective != null)
        {
            m_failHierarchy.SetActive(m_missionObjective.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Failed);
            m_successHierarchy.SetActive(m_missionObjective.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete);
            if (m_missionObjective.GetDisplayType() == ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar)
            {
                m_healthBar.SetValue(m_missionObjective.GetHealthBar());
            }
            if (m_objectCountText != null && m_missionObjective.GetDisplayType() == ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount)
            {
                if (m_missionObjective.GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.InProgress)
                {
                    // Formatted as value/max, so 2 of 5 shows 2/5. The text is cleared once the
                    // state leaves InProgress.
                    m_objectCountText.SetText(new ProcessedLanguageData.ProcessedString(m_missionObjective.GetProgressValue() + "/" + m_missionObjective.GetProgressMaxValue()));
                }
                else
                {
                    m_objectCountText.SetText(ProcessedLanguageData.ProcessedString.Empty);
                }
            }
        }
    }

	[SerializeField]
	private TextSetter m_objectiveDescription;
	[SerializeField]
	private GameObject m_failHierarchy;
	[SerializeField]
	private GameObject m_successHierarchy;
	[SerializeField]
	private ScalingProgressBar m_healthBar;
	[SerializeField]
	private TextSetter m_objectCountText;
	private MissionObjective m_missionObjective;
}
