/*
 * Drives the pilot station's UI panel, which controls take-off, hyperspace, mission abort,
 * waypoint clearing and abandoning ship. Start subscribes the button handlers. SetUpInternal binds
 * the five skill recharge buttons to the pilot and the station's recharge objects, then refreshes
 * at once. Update runs every frame and rebuilds all panel state from the live ship systems, crew
 * and objectives: visible hierarchies, which buttons are enabled or highlighted, status messages,
 * hyperspace progress, evasiveness and the jump charge time. Click handlers forward to the motion
 * controller or ContextControl, and the next Update reflects the result.
 */
using GarvoFen;
using UnityEngine;
using System.Collections.Generic;
using JalreFen;
using System;

public class PilotStationPanel : StationPanel
{
	[SerializeField]
	private SetActiveWrapper m_takeOffHierarchy;

	[SerializeField]
	private SetActiveWrapper m_postTakeOffHierarchy;

	[SerializeField]
	private StandardButton m_takeOffButton;

	[SerializeField]
	private TwoStateButton m_chargeOrEngageHyperspaceButton;

	[SerializeField]
	private TwoStateButton m_abortButton;

	[SerializeField]
	private TwoStateButton m_removeWaypointButton;

	[SerializeField]
	private SetActiveWrapper m_waypointLocked;

	[SerializeField]
	private SetActiveWrapper m_waypointNoWaypoint;

	[SerializeField]
	private TwoStateButton m_abandonShip;

	[SerializeField]
	private ScalingProgressBar m_hyperspaceProgressBar;
	
	[SerializeField]
	private TextSetter m_evasivenessText;
	
	[SerializeField]
	private ValueToTextColour m_evasivenessColor;

	[SerializeField]
	private TextSetter m_jumpChargeText;

	[SerializeField]
	private StandardButton m_cancelHyperspaceButton;

	/// <summary>
	/// Formats evasiveness through the "{0}%" pattern; Update gives it a rounded whole-number
	/// percentage each frame.
	/// </summary>
	ProcessedLanguageDataHelpers.ProcessedLanguageInt m_evasivenessPercent = new ProcessedLanguageDataHelpers.ProcessedLanguageInt("{0}%", false);

	/// <summary>
	/// Jump charge countdown text; Update gives it either an unknown time or a floored whole value
	/// each frame.
	/// </summary>
	ProcessedLanguageDataHelpers.ProcessedLanguageTime m_jumpChargeTime = new ProcessedLanguageDataHelpers.ProcessedLanguageTime(true);

	[SerializeField]
	private LockableSkillRechargeButton m_skillRechargeButton;

	[SerializeField]
	private LockableSkillRechargeButton m_inspirationalSkillRechargeButton;

	[SerializeField]
	private LockableSkillRechargeButton m_defensiveSkillButton;

	[SerializeField]
	private LockableSkillRechargeButton m_aggressiveSkillButton;

	[SerializeField]
	private LockableSkillRechargeButton m_fastChargeSkillButton;

	[SerializeField]
	private CrewSkillAbilityBool m_evasiveSkill;

	[SerializeField]
	private CrewSkillAbilityBool m_inspirationalSkill;

	[SerializeField]
	private CrewSkillAbilityBool m_defensiveSkill;

	[SerializeField]
	private CrewSkillAbilityBool m_aggressiveSkill;

	[SerializeField]
	private CrewSkillAbilityBool m_fastChargeSkill;

	[SerializeField]
	private SetActiveWrapper m_noJumpGate;

	[SerializeField]
	private SetActiveWrapper m_readyToCharge;

	[SerializeField]
	private SetActiveWrapper m_readyToJump;

	[SerializeField]
	private SetActiveWrapper m_insufficientPower;

	[SerializeField]
	private SetActiveWrapper m_chargingMessage;

	[SerializeField]
	private TextSetter m_chargeOrEngageText;

	/// <summary>
	/// Language keys for the charge/engage button label: the engage text is used in the Charged and
	/// Jumping states, the charge text in Off, Charging and ChargeRequested.
	/// </summary>
	[SerializeField, NamedText]
	private string m_engageText;

	[SerializeField, NamedText]
	private string m_chargeText;

	/// <summary>
	/// Handlers are subscribed once here. The progress bar is reset to zero so it starts empty
	/// before the first Update writes the real progress.
	/// </summary>
	public void Start()
	{
		m_takeOffButton.OnClick += TakeOff;
		m_chargeOrEngageHyperspaceButton.OnClick += ChargeOrDoHyperspace;
		m_abortButton.OnClick += ToggleAbort;
		m_removeWaypointButton.OnClick += RemoveWaypoint;
		m_abandonShip.OnClick += AbandonShipCancelOrStart;

		m_hyperspaceProgressBar.SetValue(0.0f);

		m_cancelHyperspaceButton.OnClick += CancelHyperspace;
	}

	/// <summary>
	/// Toggles evacuation by ORing every crew member's evacuate flag. If anyone is already flagged,
	/// all flags are cleared; otherwise a new evacuation starts. Update uses the same test for the
	/// button highlight. With no crew the result is false, so AbandonShip runs.
	/// </summary>
	private void AbandonShipCancelOrStart()
	{
		bool abandoning = false;

		foreach (CharacterAvatar avatar in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
		{
			abandoning |= avatar.GetInMissionController().GetShouldEvacuate();
		}

		if (abandoning)
		{
			CancelAbandonShip();
		}
		else
		{
			AbandonShip();
		}
	}

	/// <summary>
	/// The station must be a PilotStation, or the cast throws. Calling Update straight after
	/// binding the skill buttons means the panel shows current ship state before the next frame.
	/// </summary>
	protected override void SetUpInternal(CharacterAvatar forCharacter, Station forStation)
	{
		PilotStation station = (PilotStation)forStation;

		m_skillRechargeButton.SetUpForSkill(m_evasiveSkill, forCharacter, station.GetEvasiveRecharge());
		m_inspirationalSkillRechargeButton.SetUpForSkill(m_inspirationalSkill, forCharacter, station.GetInspirationalRecharge());
		m_defensiveSkillButton.SetUpForSkill(m_defensiveSkill, forCharacter, station.GetDefensiveRecharge());
		m_aggressiveSkillButton.SetUpForSkill(m_aggressiveSkill, forCharacter, station.GetAggressiveRecharge());
		m_fastChargeSkillButton.SetUpForSkill(m_fastChargeSkill, forCharacter, station.GetFastChargeSkill());

		Update();
	}

	/// <summary>
	/// The highlight is re-read from ContextControl after toggling rather than flipped locally, so
	/// it always matches the stored request.
	/// </summary>
	private void ToggleAbort()
	{
		ContextControl.Instance.ToggleAbortMission();
		m_abortButton.SetHighlighted(ContextControl.Instance.HasRequestedAbortMission());
	}

	private void TakeOff()
	{
		ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().StartTakeOff();
	}

	/// <summary>
	/// Once the drive is Charged, a press jumps. Otherwise it queues a charge instruction aimed at
	/// the currently tagged navigation option. The cast requires that option to be a
	/// HyperspaceWaypoint or null. Update only enables this button in Off when a charge can start,
	/// or in Charged when no tractor beam or purge blocks it.
	/// </summary>
	private void ChargeOrDoHyperspace()
	{
		ShipSystems systems = ContextControl.Instance.GetShipSpawner().GetShipSystems();

		if (systems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged)
		{
			systems.GetMotionController().InitiateHyperSpace();
		}
		else
		{
			systems.GetMotionController().AddInstruction(new PlayerShipMotionInstructionChargeHyperSpace(systems, (HyperspaceWaypoint)systems.GetNavigationSystem().GetCurrentlyTaggedNavigationOption()), true);
		}
	}

	private void CancelHyperspace()
	{
		ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().CancelHyperSpace();
	}

	private void RemoveWaypoint()
	{
		((PilotStation)GetStation()).CancelWaypoint();

        // After clearing the waypoint, the crew speech system gets the navigation-beacon-cleared
        // trigger, with both extra arguments null.
        JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.NavigationBeaconCleared, null, null);
	}

	/// <summary>
	/// Starts an evacuation in two passes. First it counts seats: a pod that is Normal, has no
	/// current contracts and offers an interaction counts as one free seat. A Normal, uncontracted
	/// pod with no interaction but an occupant flags that occupant directly. The second pass picks
	/// up to that many crew by priority.
	/// </summary>
	private void AbandonShip()
	{
		int escapePodsNeeded = 0;

		foreach (EscapePodStation pod in ContextControl.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEscapePodStations())
		{
			if (pod.GetState() == EscapePodStation.State.Normal && pod.GetNumCurrentContracts() == 0)
			{
				if (pod.GetInteraction(null) != null)
				{
					escapePodsNeeded++;
				}
				else if (pod.GetOccupiedBy() != null)
				{
					pod.GetOccupiedBy().GetInMissionController().SetShouldEvacuate(true);					
				}
			}
		}

		// Only crew other than the pilot, still on board, and not already at an escape-pod station
		// are eligible. The list fills in crew order until it holds escapePodsNeeded members.
		// After that, each newcomer replaces the weakest member if it takes priority over them.
		List<CharacterAvatar> freeCrew = new List<CharacterAvatar>();

		foreach (CharacterAvatar member in ContextControl.Instance.GetCrewSpawner().GetAllCrew())
		{
			bool usingPod = (member.GetInMissionController().GetCurrentStation() != null && member.GetInMissionController().GetCurrentStation().GetStationType() == ShipStations.StationType.EscapePod);

			if (member != GetCharacter() && member.GetMovementController().IsOnBoardShip() && !usingPod)
			{
				if (freeCrew.Count < escapePodsNeeded)
				{
					freeCrew.Add(member);
				}
				else
				{
					// When escapePodsNeeded is zero, the list never grows, so this guard keeps it
					// empty and no one is chosen.
					if (freeCrew.Count > 0)
					{
						// Finds the lowest-priority member: the index moves whenever the current
						// pick takes priority over another entry. Example with two seats: A and B
						// fill the list, and B outranks A. A stays lowest. If C takes priority
						// over A, C replaces A, leaving C and B.
						int lowestIndex = 0;

						for (int i = 1; i < freeCrew.Count; i++)
						{
							if (freeCrew[lowestIndex].TakesEscapePodPriorityOver(freeCrew[i]))
							{
								lowestIndex = i;
							}
						}

						if (member.TakesEscapePodPriorityOver(freeCrew[lowestIndex]))
						{
							freeCrew[lowestIndex] = member;
						}
					}
				}
			}
		}

		// Each chosen member's queued instructions are cancelled before the evacuate flag is set.
		foreach (CharacterAvatar avatar in freeCrew)
		{
			avatar.GetInstructionRunner().CancelAll();
			avatar.GetInMissionController().SetShouldEvacuate(true);
		}

		// The abandon-ship line is requested with the pilot as the character. The highlight is set
		// now, and Update then keeps it in line with the crew flags.
		Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.AbandonShip, GetCharacter());

		m_abandonShip.SetHighlighted(true);
	}

	/// <summary>
	/// Clears the evacuate flag on every crew member, including pod occupants flagged directly in
	/// AbandonShip, then plays the cancel line and removes the highlight.
	/// </summary>
	private void CancelAbandonShip()
	{
		foreach (CharacterAvatar member in ContextControl.Instance.GetCrewSpawner().GetAllCrew())
		{
			member.GetInMissionController().SetShouldEvacuate(false);
		}

		Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.CancelAbandonShip, GetCharacter());

		m_abandonShip.SetHighlighted(false);
	}

	/// <summary>
	/// Refreshes the whole panel each frame. It is also called from SetUpInternal.
	/// CanStartHyperspaceCharge fills madeRequest and hasPower, which later choose the status
	/// message shown in the Off state.
	/// </summary>
	private void Update()
	{
		PilotStation station = (PilotStation)GetStation();

		ShipSystems systems = ContextControl.Instance.GetShipSpawner().GetShipSystems();

		PlayerShipMotionControl motionControl = systems.GetMotionController();

		bool madeRequest = false;
		bool hasPower = false;

		bool canHypercharge = motionControl.CanStartHyperspaceCharge(out madeRequest, out hasPower);

		// Post-take-off controls appear when the ship is not Landed. They also appear if it has
		// taken off before and is now landed at a mission-end location. Otherwise the take-off
		// controls show and both abort and abandon are disabled.
		if (motionControl.GetCurrentState() != PlayerShipMotionControl.CurrentShipState.Landed || (systems.GetNavigationSystem().HasEverTakenOff() && systems.GetNavigationSystem().GetLandedAt().IsMissionEnd()))
		{
			m_takeOffHierarchy.SetActiveFast(false);
			m_postTakeOffHierarchy.SetActiveFast(true);
			m_abandonShip.SetInteractionEnabled(true);

			// With a return-to-base objective, abort is disabled unless an abort is already
			// requested. That leaves it enabled so the request can be toggled back off.
			if (ObjectiveManager.Instance.HasReturnToBaseObjective() && !ContextControl.Instance.HasRequestedAbortMission())
			{
				m_abortButton.SetInteractionEnabled(false);
			}
			else
			{
				m_abortButton.SetInteractionEnabled(true);
			}

			// An area that blocks call-in skills disables abort and abandon, overriding the
			// choices above.
			if (AreaManager.Instance.GetCurrentAreaInformation().GetAreaData().BlocksCallInSkills())
			{
				m_abortButton.SetInteractionEnabled(false);
				m_abandonShip.SetInteractionEnabled(false);
			}
		}
		else
		{
			m_takeOffHierarchy.SetActiveFast(true);
			m_postTakeOffHierarchy.SetActiveFast(false);
			m_abandonShip.SetInteractionEnabled(false);
			m_abortButton.SetInteractionEnabled(false);
		}

		// The checks from here on can only disable abandon, never re-enable it, so earlier
		// disables stand. With no escape pods at all it stays disabled.
		if (systems.GetShipStations().GetEscapePodStations().Count == 0)
		{
			m_abandonShip.SetInteractionEnabled(false);
		}
		else
		{
			// The sequence can proceed if any pod is neither Launched nor Retrieved. Free crew
			// here means anyone other than the pilot who is on board. Unlike AbandonShip, this
			// test does not exclude crew already at a pod.
			bool canCompleteSequence = false;

			foreach (EscapePodStation pod in systems.GetShipStations().GetEscapePodStations())
			{
				if (pod.GetState() != EscapePodStation.State.Launched && pod.GetState() != EscapePodStation.State.Retrieved)
				{
					canCompleteSequence = true;
				}
			}

			bool freeCrewExist = false;

			foreach (CharacterAvatar member in ContextControl.Instance.GetCrewSpawner().GetAllCrew())
			{
				if (member != GetCharacter() && member.GetMovementController().IsOnBoardShip())
				{
					freeCrewExist = true;
				}
			}

			if (!canCompleteSequence || !freeCrewExist)
			{
				m_abandonShip.SetInteractionEnabled(false);
			}
		}

		PlayerShipMotionControl.HyperspaceState hyperspaceState = motionControl.GetHyperspaceState();

		// Off: the button is enabled only if a charge can start, and cancel is off. Charging and
		// ChargeRequested: the button is locked and cancel is available. Charged: the button is
		// highlighted and enabled unless the tractor beam is active or a purge is running.
		// Jumping: everything is locked.
		switch (hyperspaceState)
		{
			case PlayerShipMotionControl.HyperspaceState.Off:
			{
				m_chargeOrEngageHyperspaceButton.SetHighlighted(false);
				m_chargeOrEngageHyperspaceButton.SetInteractionEnabled(canHypercharge);
				m_chargeOrEngageText.SetTextFromLanguageString(m_chargeText);
				m_cancelHyperspaceButton.SetInteractionEnabled(false);
				break;
			}
			case PlayerShipMotionControl.HyperspaceState.Charging:
			{
				m_chargeOrEngageHyperspaceButton.SetHighlighted(false);
				m_chargeOrEngageHyperspaceButton.SetInteractionEnabled(false);
				m_chargeOrEngageText.SetTextFromLanguageString(m_chargeText);
				m_cancelHyperspaceButton.SetInteractionEnabled(true);
				break;
			}
			case PlayerShipMotionControl.HyperspaceState.ChargeRequested:
			{
				m_chargeOrEngageHyperspaceButton.SetHighlighted(false);
				m_chargeOrEngageHyperspaceButton.SetInteractionEnabled(false);
				m_chargeOrEngageText.SetTextFromLanguageString(m_chargeText);
				m_cancelHyperspaceButton.SetInteractionEnabled(true);
				break;
			}
			case PlayerShipMotionControl.HyperspaceState.Charged:
			{
				m_chargeOrEngageHyperspaceButton.SetHighlighted(true);

				if (systems.GetTractorBeam().IsTractorBeamActive() || systems.GetPurgeSystem().GetState() == ShipPurgeAtmosphereSystem.PurgeState.Purging)
				{
					m_chargeOrEngageHyperspaceButton.SetInteractionEnabled(false);
				}
				else
				{
					m_chargeOrEngageHyperspaceButton.SetInteractionEnabled(true);
				}

				m_chargeOrEngageText.SetTextFromLanguageString(m_engageText);
				m_cancelHyperspaceButton.SetInteractionEnabled(true);
				break;
			}
			case PlayerShipMotionControl.HyperspaceState.Jumping:
			{
				m_chargeOrEngageHyperspaceButton.SetHighlighted(true);
				m_chargeOrEngageHyperspaceButton.SetInteractionEnabled(false);
				m_chargeOrEngageText.SetTextFromLanguageString(m_engageText);
				m_cancelHyperspaceButton.SetInteractionEnabled(false);
				break;
			}
		}

		// At most one of the five status indicators is active. ChargeRequested reaches the final
		// branch, which hides all of them.
		if (hyperspaceState == PlayerShipMotionControl.HyperspaceState.Charged)
		{
			m_noJumpGate.SetActiveFast(false);
			m_chargingMessage.SetActiveFast(false);
			m_readyToCharge.SetActiveFast(false);
			m_readyToJump.SetActiveFast(true);
			m_insufficientPower.SetActiveFast(false);
		}
		else if (hyperspaceState == PlayerShipMotionControl.HyperspaceState.Jumping)
		{
			m_noJumpGate.SetActiveFast(false);
			m_chargingMessage.SetActiveFast(false);
			m_readyToCharge.SetActiveFast(false);
			m_readyToJump.SetActiveFast(false);
			m_insufficientPower.SetActiveFast(false);
		}
		else if (hyperspaceState == PlayerShipMotionControl.HyperspaceState.Off)
		{
			m_chargingMessage.SetActiveFast(false);

			// In Off, the message comes from the charge check. With no request made, the
			// no-jump-gate message shows. A request without power shows insufficient power. A
			// request with power shows ready to charge.
			if (!madeRequest)
			{
				m_noJumpGate.SetActiveFast(true);
				m_readyToCharge.SetActiveFast(false);
				m_readyToJump.SetActiveFast(false);
				m_insufficientPower.SetActiveFast(false);
			}
			else
			{
				if (!hasPower)
				{
					m_noJumpGate.SetActiveFast(false);
					m_readyToCharge.SetActiveFast(false);
					m_readyToJump.SetActiveFast(false);
					m_insufficientPower.SetActiveFast(true);
				}
				else
				{
					m_noJumpGate.SetActiveFast(false);
					m_readyToCharge.SetActiveFast(true);
					m_readyToJump.SetActiveFast(false);
					m_insufficientPower.SetActiveFast(false);
				}
			}
		}
		else if (hyperspaceState == PlayerShipMotionControl.HyperspaceState.Charging)
		{
			m_chargingMessage.SetActiveFast(true);
			m_noJumpGate.SetActiveFast(false);
			m_readyToCharge.SetActiveFast(false);
			m_readyToJump.SetActiveFast(false);
			m_insufficientPower.SetActiveFast(false);
		}
		else
		{
			m_chargingMessage.SetActiveFast(false);
			m_noJumpGate.SetActiveFast(false);
			m_readyToCharge.SetActiveFast(false);
			m_readyToJump.SetActiveFast(false);
			m_insufficientPower.SetActiveFast(false);
		}

		// Remove-waypoint is highlighted in Standard mode. The locked and no-waypoint indicators
		// are mutually exclusive, switching on Waypoint mode.
		m_removeWaypointButton.SetHighlighted(station.GetPilotingMode() == PilotStation.PilotingMode.Standard);
		m_waypointLocked.SetActiveFast(station.GetPilotingMode() == PilotStation.PilotingMode.Waypoint);
		m_waypointNoWaypoint.SetActiveFast(station.GetPilotingMode() != PilotStation.PilotingMode.Waypoint);

		// Uses the same OR across crew as AbandonShipCancelOrStart, so the highlight also follows
		// evacuate flags set or cleared elsewhere.
		bool abandoning = false;

		foreach (CharacterAvatar avatar in Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew())
		{
			abandoning |= avatar.GetInMissionController().GetShouldEvacuate();
		}

		m_abandonShip.SetHighlighted(abandoning);

		m_abortButton.SetHighlighted(ContextControl.Instance.HasRequestedAbortMission());

		m_hyperspaceProgressBar.SetValue(ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetHyperspaceProgress());

		// Evasiveness arrives as a fraction. For example, 0.237 becomes RoundToInt(23.7) = 24,
		// shown as "24%", and the same integer picks the text colour.
		float evasivenessPercent = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetEvasivenessForDisplay();

		m_evasivenessPercent.SetValue(Mathf.RoundToInt(evasivenessPercent * 100.0f));

		ProcessedLanguageData.ProcessedString evasivenessString = m_evasivenessPercent.GetProcessed();

		m_evasivenessText.SetText(evasivenessString);
		m_evasivenessColor.SetColor(Mathf.RoundToInt(evasivenessPercent * 100.0f));
		
		float estimatedJumpTime = ContextControl.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetEstimatedJumpChargeTimeRemaining();


		// -1 is treated as no estimate and shows an unknown time. Any other value is floored, so
		// 12.9 shows as 12.
		if (estimatedJumpTime == -1.0f)
		{
			m_jumpChargeTime.SetUnknownTime();
		}
		else
		{
			m_jumpChargeTime.SetTimeValues(Mathf.FloorToInt(estimatedJumpTime));
		}

		m_jumpChargeText.SetText(m_jumpChargeTime.GetProcessed());
	}
}
