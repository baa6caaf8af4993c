/*
 * Defines an objective to keep passengers alive and carry them to a mission-end landing. The state
 * is recomputed on each query from the spawner's passenger list. It fails as soon as too few
 * passengers are alive. On landing at a mission-end station it completes if enough living
 * passengers are on board, and otherwise fails. Update keeps a dead count that feeds the progress
 * value, and the passenger seat is turned on when the objective is enabled.
 */
using UnityEngine;

public class MissionObjectiveTransportPassengerToBase : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		int aliveCount = 0;
		int aliveOnBoardCount = 0;
		foreach (CharacterAvatar characterAvatar in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
		{
			if (characterAvatar.GetHealthState().GetCurrentState() != CharacterHealthState.CharacterState.Dead)
			{
				aliveCount++;
			}
			// A passenger counts toward the on-board total only when they are both alive and
			// aboard the ship.
			if (characterAvatar.GetHealthState().GetCurrentState() != CharacterHealthState.CharacterState.Dead && characterAvatar.GetMovementController().IsOnBoardShip())
			{
				aliveOnBoardCount++;
			}
		}
		if (aliveCount >= this.m_rescueMinimum)
		{
			PlayerShipMotionControl.CurrentShipState currentState = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState();
			LandableStation landedAt = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt();
			// The outcome is decided only while the ship is landed at a station flagged as a
			// mission end; until then the objective stays in progress. Example: with a minimum of
			// 2, landing with 3 alive but only 1 aboard gives failure.
			if (currentState == PlayerShipMotionControl.CurrentShipState.Landed && landedAt != null && landedAt.IsMissionEnd())
			{
				if (aliveOnBoardCount >= this.m_rescueMinimum)
				{
					return ObjectiveManager.MissionObjectiveState.Complete;
				}
				return ObjectiveManager.MissionObjectiveState.Failed;
			}
			else
			{
				return ObjectiveManager.MissionObjectiveState.InProgress;
			}
		}
		else
		{
			return ObjectiveManager.MissionObjectiveState.Failed;
		}
	}

	public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
	{
		if (this.m_rescueMinimum > 1)
		{
			return ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount;
		}
		// With a minimum of one, a health bar is shown only when exactly one passenger exists;
		// otherwise nothing is shown.
		if (JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers().Count == 1)
		{
			return ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar;
		}
		return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
	}

	public override int GetProgressMaxValue()
	{
		return this.m_rescueMinimum;
	}

	public override int GetProgressValue()
	{
		// The living count is the total minus the dead count from the most recent Update, not a
		// fresh count.
		return JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers().Count - this.m_numberDead;
	}

	public override float GetHealthBar()
	{
		if (JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers().Count == 1)
		{
			foreach (CharacterAvatar characterAvatar in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
			{
				// Only the first passenger is read. A dead passenger or one off the ship gives 0;
				// otherwise the result is the clamped health ratio.
				if (characterAvatar.GetHealthState().GetCurrentState() != CharacterHealthState.CharacterState.Dead)
				{
					if (!characterAvatar.GetMovementController().IsOnBoardShip())
					{
						return 0f;
					}
					return Mathf.Clamp01(characterAvatar.GetHealthState().GetCurrentHealthTotal() / characterAvatar.GetHealthState().GetMaxHealth());
				}
				break;
			}
		}
		return 0f;
	}

	public override ProcessedLanguageData.ProcessedString GetText()
	{
		// Singular or plural wording is chosen from the passenger count at the first call and kept
		// after that.
		if (this.m_cachedText == null)
		{
			if (JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers().Count > 1)
			{
				this.m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_keep_passengers_alive_plural").GetProcessed();
			}
			else
			{
				this.m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_keep_passenger_alive").GetProcessed();
			}
		}
		return this.m_cachedText;
	}

	public override AreaData GetAssociatedArea()
	{
		return this.m_targetArea;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().SetPassengerSeatEnabled(true);
	}

	public override bool IsFollowUpReturnToBaseObjectiveMandatory()
	{
		return true;
	}

	public override bool StopsReturnToBaseObjective()
	{
		return false;
	}

	private void Update()
	{
		// The dead count is recounted from scratch every frame.
		this.m_numberDead = 0;
		foreach (CharacterAvatar characterAvatar in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
		{
			if (characterAvatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead)
			{
				this.m_numberDead++;
			}
		}
	}

	public override bool IsCompletionRequired()
	{
		return true;
	}

	[SerializeField]
	private AreaData m_targetArea;

	[SerializeField]
	private int m_rescueMinimum;

	private int m_numberDead;

	private ProcessedLanguageData.ProcessedString m_cachedText;
}
