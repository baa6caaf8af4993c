/*
 * Runs a countdown that starts when the player first enters the area to defend and only ticks
 * while they stay there. Leaving after the timer has started but before it reaches zero latches
 * failure. RunUpdateCheck must be called every frame because it uses Time.deltaTime.
 */
using UnityEngine;

public class MissionObjectiveDefendAreaTimer : MissionObjectiveBase
{
	private void Awake()
	{
		// Seeds the countdown from the serialized duration, so the timer shows the full time
		// before the player arrives.
		m_timerCountdown = m_counterDuration;
	}

	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		// if the timer is done
		if (m_hasTimerStarted && !m_hasFailed && m_timerCountdown <= 0)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		// Completion already excludes m_hasFailed, so a failed run never reports Complete, even
		// with the countdown at zero.
		if (m_hasFailed)
		{
			return ObjectiveManager.MissionObjectiveState.Failed;
		}
		return ObjectiveManager.MissionObjectiveState.InProgress;
	}

	public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
	{
		return ObjectiveManager.MissionObjectiveInProgressDisplayType.TimerDisplay;
	}

	public override void RunUpdateCheck()
	{
		if (AreaManager.Instance.GetCurrentAreaInformation().GetAreaData() == m_areaToDefend)
		{
			m_hasTimerStarted = true;
			if (!m_hasFailed)
			{
				// The countdown keeps decreasing after it reaches zero while the player stays.
				// GetTimer floors it, so a countdown of -0.3 reports -1.
				m_timerCountdown -= Time.deltaTime;
			}
		}
		else if (m_hasTimerStarted && m_timerCountdown > 0)
		{
			// Failure needs a started timer that is still above zero, so leaving once the
			// countdown has run out keeps Complete.
			m_hasFailed = true;
		}
	}

    public override int GetTimer()
    {
		return Mathf.FloorToInt(m_timerCountdown);
    }

    public override ProcessedLanguageData.ProcessedString GetText()
	{
		return LanguageCatalogue.Instance.GetNamedText("objective_defend_area").GetProcessed();
	}

	public override AreaData GetAssociatedArea()
	{
		return m_areaToDefend;
	}

	public override bool IsCompletionRequired()
	{
		return true;
	}

    [SerializeField]
	private AreaData m_areaToDefend;
	[SerializeField]
	private float m_counterDuration;
	private bool m_hasTimerStarted;
	private bool m_hasFailed;
	private float m_timerCountdown;
}
