/*
 * Runs a passenger delivery objective. On enable it turns on the passenger seat, spawns a random
 * set of passengers and makes the target station landable. Each frame, Update recounts the
 * passengers standing at the external station and the passengers who are dead, and those counts
 * drive completion, failure and the progress display. Landing at the target station starts a
 * disembark: the cargo bay door breach is blocked, and every passenger leaves their station and is
 * queued to leave the ship. Taking off again unblocks the door.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionObjectiveTransportPassenger : MissionObjectiveBase
{
	public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
	{
		// The objective completes once enough passengers stand at the station. It fails when the
		// survivors can no longer reach the minimum: for example, 4 spawned with a minimum of 3
		// and 2 dead gives 2 < 3.
		if (this.m_numberAtStation >= this.m_rescueMinimum)
		{
			return ObjectiveManager.MissionObjectiveState.Complete;
		}
		if (this.m_numPassengersTMP - this.m_numberDead < this.m_rescueMinimum)
		{
			return ObjectiveManager.MissionObjectiveState.Failed;
		}
		return ObjectiveManager.MissionObjectiveState.InProgress;
	}

	public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
	{
		// A single passenger shows as a health bar; any other count shows arrivals against the
		// minimum.
		if (this.m_numPassengersTMP == 1)
		{
			return ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar;
		}
		return ObjectiveManager.MissionObjectiveInProgressDisplayType.ObjectCount;
	}

	public override int GetProgressMaxValue()
	{
		return this.m_rescueMinimum;
	}

	public override int GetProgressValue()
	{
		return this.m_numberAtStation;
	}

	public override float GetHealthBar()
	{
		float result = 0f;
		if (this.m_numPassengersTMP == 1)
		{
			// Only the first passenger is read, and its health ratio is clamped to 0..1; with no
			// passengers the result stays 0.
			foreach (CharacterAvatar characterAvatar in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
			{
				result = Mathf.Clamp01(characterAvatar.GetHealthState().GetCurrentHealthTotal() / characterAvatar.GetHealthState().GetMaxHealth());
				break;
			}
		}
		return result;
	}

	public override ProcessedLanguageData.ProcessedString GetText()
	{
		if (this.m_rescueMinimum > 1)
		{
			this.m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_keep_passengers_alive_plural").GetProcessed();
		}
		else
		{
			this.m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_keep_passenger_alive").GetProcessed();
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
		List<CrewMemberData> randomPassengerData = JalreFen.Singleton<PassengerSpawner>.Instance.GetRandomPassengerData(this.m_numPassengersTMP);
		JalreFen.Singleton<PassengerSpawner>.Instance.SpawnPassengers(randomPassengerData, true);
		this.m_targetLandable.SetLandable(true);
	}

	private void Update()
	{
		// The counts are rebuilt from scratch every frame, so they reflect only the passengers the
		// spawner lists right now.
		this.m_numberDead = 0;
		this.m_numberAtStation = 0;
		foreach (CharacterAvatar characterAvatar in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
		{
			if (characterAvatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.ExternalLandableStation)
			{
				this.m_numberAtStation++;
			}
			if (characterAvatar.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead)
			{
				this.m_numberDead++;
			}
		}
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt() == this.m_targetLandable)
		{
			// The disembarking flag makes the door block and the disembark instructions run once
			// per landing instead of every frame.
			if (!this.m_disembarking)
			{
				this.m_disembarking = true;
				JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCargoBayDoor().SetBreachBlocked(true);
				foreach (CharacterAvatar characterAvatar2 in JalreFen.Singleton<PassengerSpawner>.Instance.GetAllPassengers())
				{
					if (characterAvatar2.GetInMissionController().GetCurrentStation() != null)
					{
						// Passengers seated at a ship station are made to leave it before being
						// queued to disembark.
						characterAvatar2.GetInMissionController().LeaveStation(characterAvatar2.GetInMissionController().GetCurrentStation(), true, false);
					}
					characterAvatar2.GetInstructionRunner().QueueAction(new CharacterInstructionDisembarkShip(characterAvatar2), false);
				}
			}
		}
		else if (this.m_disembarking)
		{
			this.m_disembarking = false;
			JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCargoBayDoor().SetBreachBlocked(false);
		}
	}

	public override bool IsCompletionRequired()
	{
		return true;
	}

	[SerializeField]
	private AreaData m_targetArea;

	[SerializeField]
	private int m_numPassengersTMP;

	[SerializeField]
	private LandableStation m_targetLandable;

	[SerializeField]
	private int m_rescueMinimum;

	private int m_numberDead;

	private int m_numberAtStation;

	private bool m_disembarking;

	private ProcessedLanguageData.ProcessedString m_cachedText;
}
