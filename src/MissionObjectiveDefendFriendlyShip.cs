/*
 * Guards a friendly ship until the player's area has been cleared of enemies. While the player is
 * in the ship's area, the fight counts as started once any enemy target exists. It completes after
 * the area has stayed clear, with no spawners running, for more than 7.5 seconds once the minimum
 * time has passed. Completion fills and overdrives the shield and arms the listed turrets. It
 * fails when the defended ship reference becomes null, and when optional and configured it offers
 * a reward.
 */
using UnityEngine;

public class MissionObjectiveDefendFriendlyShip : MissionObjectiveBase
{
    protected override void OnEnable()
    {
        base.OnEnable();
		// The shield is emptied on every enable until completion, so it only comes up as the
		// completion reward.
		if (!m_hasBeenCompleted)
		{
			m_shield.SetEmpty();
		}
    }

    public override float GetHealthBar()
    {
        if (m_shipToDefend != null)
        {
            return m_shipToDefend.GetShipHull().GetHealthNormalised();
        }
        return 0;
    }

    public override void RunUpdateCheck()
    {
		if (!m_hasBeenCompleted)
		{
			// m_timer runs whenever the objective is incomplete, even outside the area, so time
			// spent elsewhere counts toward m_minimumTime.
			m_timer += Time.deltaTime;
			if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == GetAssociatedArea())
			{
				int aliveEnemyCount = JalreFen.Singleton<TargetManager>.Instance.GetTargetList(TargetManager.TargetType.EnemyTeam).Count;
				// m_hasStarted latches true. Without it, an area that had no enemies yet would
				// complete as soon as the timers passed.
				if (aliveEnemyCount != 0)
				{
					m_hasStarted = true;
				}
				// All four conditions must hold on consecutive frames, because any frame that
				// breaks one resets m_completionTime. For example, with m_minimumTime 5 and the
				// area cleared at 6 seconds with no spawners, completion happens just after 13.5
				// seconds.
				if (m_hasStarted && aliveEnemyCount == 0 && m_timer > m_minimumTime && !JalreFen.Singleton<TargetManager>.Instance.GetActiveSpawnersRunning())
				{
					m_completionTime += Time.deltaTime;
					if (m_completionTime > 7.5f)
					{
						m_shield.ReplenishMax();
						m_shield.SetOverdrive(true);
						// From here on, the outer check skips this block, so the shield refill and
						// turret arming happen only once.
						m_hasBeenCompleted = true;
						foreach (ShipStandaloneTurret turret in m_turretsToEnable)
						{
							turret.SetAttackEnabled(true);
						}
					}
				}
				else
				{
					m_completionTime = 0;
				}
			}
			else
			{
				// Leaving the area also restarts the clear-area countdown.
				m_completionTime = 0;
			}
		}
		// The base check runs whether or not this objective has completed.
		base.RunUpdateCheck();
    }

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
		if (m_hasBeenCompleted)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		if (m_shipToDefend != null)
		{
			return ObjectiveManager.MissionObjectiveState.InProgress;
		}
		return ObjectiveManager.MissionObjectiveState.Failed;
    }

    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar;
    }

    public override ProcessedLanguageData.ProcessedString GetText()
    {
		return LanguageCatalogue.Instance.GetNamedText(m_objectiveText).GetProcessed();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_locator.GetCurrentAreaData();
    }

    public override bool IsCompletionRequired()
    {
        return !m_isOptional;
    }

    public override bool CategoriseAsOptional()
    {
        return m_isOptional;
    }

    public override bool StopsReturnToBaseObjective()
    {
        return !m_isOptional;
    }

    public override ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
        // The reward needs completion, the optional flag and the reward flag; isLandedAtBase is
        // not consulted.
        if (m_hasBeenCompleted && m_doOptionalCompletion && m_isOptional)
		{
            return new ObjectiveManager.OptionalObjectiveCompletion()
            {
                m_namedText = m_optionalCompletionTitle,
                m_research = m_optionalCompletionRewardResearch,
                m_credits = m_optionalCompletionRewardFunds
            };
		}
        return null;
    }
	
	[SerializeField]
	private float m_minimumTime = 5;

	[SerializeField]
	private NonPlayerShip m_shipToDefend;
	[SerializeField]
	private bool m_isOptional;
	[SerializeField]
	private MissionObjectLocator m_locator;
	[SerializeField]
	[NamedText]
	private string m_objectiveText;
	[SerializeField]
	private ShipShieldDamageable m_shield;
	[SerializeField]
	private ShipStandaloneTurret[] m_turretsToEnable;
	[SerializeField]
	private bool m_doOptionalCompletion;
	[SerializeField]
	private int m_optionalCompletionRewardResearch;
	[SerializeField]
	private int m_optionalCompletionRewardFunds;
	[SerializeField]
	[NamedText]
	private string m_optionalCompletionTitle;

	private bool m_hasBeenCompleted;
	private float m_completionTime;
	private float m_timer;
	private bool m_hasStarted;
}
