/*
 * Runs the pilot's timed skills and keeps the navigation idle mode in line with them and with the
 * seated pilot. Start wires each SystemTimedSkill's start, finish, cancel and recharge events to
 * handlers here. Update then ticks all five skills every frame and cancels any that lose their
 * preconditions, such as the pilot leaving or the ship leaving evasive flight. Aggressive and
 * defensive skills set the navigation idle mode and cancel each other, while a tagged waypoint
 * overrides both. The inspirational skill periodically heals a random crew member or recharges
 * another station's skill.
 */
using System.Collections.Generic;
using JalreFen;
using UnityEngine;

public class PilotStation : Station
{
	public enum PilotingMode
	{
		Waypoint,
		Standard,
		Aggressive,
		Defensive,
		None
	}

	[SerializeField]
	private PlayerShipMotionControl m_motionController;

	[SerializeField]
	private ShipNavigationSystem m_navigationSystem;

	private SystemTimedSkill m_evasiveManeuverSkill = new SystemTimedSkill();

	private SystemTimedSkill m_inspireSkill = new SystemTimedSkill();

	private SystemTimedSkill m_aggressiveSkill = new SystemTimedSkill();

	private SystemTimedSkill m_defensiveSkill = new SystemTimedSkill();

	private SystemTimedSkill m_fastChargeSkill = new SystemTimedSkill();

	private float m_inspirationalSpeechTimer;

	[SerializeField]
	private CrewSkillAbilityBool m_aggressiveCombat;

	[SerializeField]
	private CrewSkillAbilityBool m_defensiveCombat;

	[SerializeField]
	private SkillEffectEnabler[] m_skillEffectsEvasive;

	private bool m_evasiveEffectShowing;

	/// <summary>
	/// Set whenever the fast charge skill starts, and it stays set until ResetDidFastJumpFlag is
	/// called, so a reader must clear it after acting on it.
	/// </summary>
	private bool m_didFastJump;

	private void Start()
	{
		m_evasiveManeuverSkill.OnStart += StartEvasive;
		m_evasiveManeuverSkill.OnFinish += StopEvasive;
		m_evasiveManeuverSkill.OnCancel += StopEvasive;
		// Evasive can only begin in normal flight with hyperspace fully off.
		m_evasiveManeuverSkill.SetStartCondition(CanStartEvasive);
		m_defensiveSkill.OnStart += StartDefensive;
		m_aggressiveSkill.OnStart += StartAggressive;
		m_inspireSkill.OnStart += StartInspirationalSpeech;
		m_fastChargeSkill.OnStart += delegate
		{
			m_didFastJump = true;
		};
		m_evasiveManeuverSkill.OnRecharge += DoRechargeSpeech;
		m_inspireSkill.OnRecharge += DoRechargeSpeech;
		m_fastChargeSkill.OnRecharge += DoRechargeSpeech;
	}

	public bool DidFastJump()
	{
		return m_didFastJump;
	}

	public void ResetDidFastJumpFlag()
	{
		m_didFastJump = false;
	}

	private void StartDefensive()
	{
		ShipSystems shipSystems = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		// A charged, charging or requested hyperspace jump is cancelled before switching to
		// defensive idling.
		if (shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged || shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charging || shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.ChargeRequested)
		{
			shipSystems.GetMotionController().CancelHyperSpace();
		}
		// Aggressive and defensive exclude each other: starting one cancels the other, and the
		// current navigation orders are cleared.
		m_aggressiveSkill.CancelSkill();
		m_navigationSystem.ClearAll();
		m_navigationSystem.SetIdleMode(ShipNavigationSystem.CurrentIdleMode.Defensive);
	}

	private void StartAggressive()
	{
		ShipSystems shipSystems = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		if (shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged || shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charging || shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.ChargeRequested)
		{
			shipSystems.GetMotionController().CancelHyperSpace();
		}
		m_defensiveSkill.CancelSkill();
		m_navigationSystem.ClearAll();
		m_navigationSystem.SetIdleMode(ShipNavigationSystem.CurrentIdleMode.Aggressive);
	}

	public void CancelWaypoint()
	{
		ShipSystems shipSystems = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		if (shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charged || shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Charging || shipSystems.GetMotionController().GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.ChargeRequested)
		{
			shipSystems.GetMotionController().CancelHyperSpace();
		}
		// Unlike the two modes above, both combat idle skills are cancelled and the ship returns
		// to standard idling.
		m_aggressiveSkill.CancelSkill();
		m_defensiveSkill.CancelSkill();
		m_navigationSystem.ClearAll();
		m_navigationSystem.SetIdleMode(ShipNavigationSystem.CurrentIdleMode.Standard);
	}

	private void StartInspirationalSpeech()
	{
		// Zeroing the timer makes Update fire the first inspirational act on the next running
		// frame, because the timer then drops below 0.
		m_inspirationalSpeechTimer = 0f;
	}

	public SystemTimedSkill GetEvasiveRecharge()
	{
		return m_evasiveManeuverSkill;
	}

	public SystemTimedSkill GetInspirationalRecharge()
	{
		return m_inspireSkill;
	}

	public SystemTimedSkill GetFastChargeSkill()
	{
		return m_fastChargeSkill;
	}

	public SystemTimedSkill GetAggressiveRecharge()
	{
		return m_aggressiveSkill;
	}

	public SystemTimedSkill GetDefensiveRecharge()
	{
		return m_defensiveSkill;
	}

	private bool CanStartEvasive()
	{
		return m_motionController.GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight && m_motionController.GetHyperspaceState() == PlayerShipMotionControl.HyperspaceState.Off;
	}

	private void StartEvasive()
	{
		m_motionController.StartEvasive();
	}

	private void StopEvasive()
	{
		m_motionController.StopEvasive();
	}

	private void Update()
	{
		// Aggressive and defensive are not counted here, so only evasive, inspire and fast charge
		// light the station's skill highlight.
		bool anySkillRunning = m_evasiveManeuverSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running || m_inspireSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running || m_fastChargeSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running;
		SetSkillHighlighted(anySkillRunning);
		bool isEvasiveRunning = m_evasiveManeuverSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running;
		// Effects are switched only when the evasive running state changes, not every frame.
		if (isEvasiveRunning != m_evasiveEffectShowing)
		{
			m_evasiveEffectShowing = isEvasiveRunning;
			SkillEffectEnabler[] skillEffectsEvasive = m_skillEffectsEvasive;
			foreach (SkillEffectEnabler skillEffectEnabler in skillEffectsEvasive)
			{
				skillEffectEnabler.SetSkillEnabled(isEvasiveRunning);
			}
		}
		if (anySkillRunning && GetOccupiedBy() != null)
		{
			GetOccupiedBy().GetAnimation().SetAtStationSittingActive();
		}
		// All skills are ticked before the checks below, so each cancellation acts on the state
		// after this frame's update.
		m_evasiveManeuverSkill.Update();
		m_inspireSkill.Update();
		m_aggressiveSkill.Update();
		m_defensiveSkill.Update();
		m_fastChargeSkill.Update();
		// Evasive stops if the pilot leaves, if the motion controller is no longer in evasive
		// manoeuvre, or if hyperspace is in any state other than Off.
		if (m_evasiveManeuverSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			if (GetOccupiedBy() == null)
			{
				m_evasiveManeuverSkill.CancelSkill();
			}
			else if (m_motionController.GetCurrentState() != PlayerShipMotionControl.CurrentShipState.EvasiveMan)
			{
				m_evasiveManeuverSkill.CancelSkill();
			}
			else if (m_motionController.GetHyperspaceState() != PlayerShipMotionControl.HyperspaceState.Off)
			{
				m_evasiveManeuverSkill.CancelSkill();
			}
		}
		if (m_inspireSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			if (GetOccupiedBy() == null)
			{
				m_inspireSkill.CancelSkill();
			}
			else
			{
				m_inspirationalSpeechTimer -= Time.deltaTime;
				if (m_inspirationalSpeechTimer < 0f)
				{
					// After the first act, another follows every 10 seconds while the skill runs
					// and the pilot stays seated.
					m_inspirationalSpeechTimer = 10f;
					DoInspirationalAct();
				}
			}
		}
		if (m_fastChargeSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running && GetOccupiedBy() == null)
		{
			m_fastChargeSkill.CancelSkill();
		}
		// Following a tagged navigation option takes priority over both combat idle modes.
		if ((bool)m_navigationSystem.GetCurrentlyTaggedNavigationOption())
		{
			if (m_aggressiveSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_aggressiveSkill.CancelSkill();
			}
			if (m_defensiveSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_defensiveSkill.CancelSkill();
			}
		}
		if ((bool)GetOccupiedBy())
		{
			// A pilot without the matching crew skill cannot keep aggressive or defensive idling;
			// the mode falls back to Standard.
			if (m_navigationSystem.GetIdleMode() == ShipNavigationSystem.CurrentIdleMode.Aggressive && !Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_aggressiveCombat, GetOccupiedBy()))
			{
				m_navigationSystem.SetIdleMode(ShipNavigationSystem.CurrentIdleMode.Standard);
			}
			if (m_navigationSystem.GetIdleMode() == ShipNavigationSystem.CurrentIdleMode.Defensive && !Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_defensiveCombat, GetOccupiedBy()))
			{
				m_navigationSystem.SetIdleMode(ShipNavigationSystem.CurrentIdleMode.Standard);
			}
		}
	}

	/// <summary>
	/// Returns None when the seat is empty. Otherwise a tagged waypoint wins, then the idle mode,
	/// with any idle mode other than aggressive or defensive reported as Standard.
	/// </summary>
	public PilotingMode GetPilotingMode()
	{
		PilotingMode result = PilotingMode.None;
		if ((bool)GetOccupiedBy())
		{
			if ((bool)m_navigationSystem.GetCurrentlyTaggedNavigationOption())
			{
				return PilotingMode.Waypoint;
			}
			switch (m_navigationSystem.GetIdleMode())
			{
			case ShipNavigationSystem.CurrentIdleMode.Aggressive:
				return PilotingMode.Aggressive;
			case ShipNavigationSystem.CurrentIdleMode.Defensive:
				return PilotingMode.Defensive;
			default:
				return PilotingMode.Standard;
			}
		}
		return result;
	}

	private void HealRandomCrewMember()
	{
		List<CharacterAvatar> allCrew = Singleton<ContextControl>.Instance.GetCrewSpawner().GetAllCrew();
		List<CharacterAvatar> candidates = new List<CharacterAvatar>();
		foreach (CharacterAvatar crewMember in allCrew)
		{
			// Candidates must be in the Normal health state, below max health, and not the pilot;
			// if none qualify, nothing happens.
			if (crewMember.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal && crewMember != GetOccupiedBy() && crewMember.GetHealthState().GetCurrentHealthTotal() < crewMember.GetHealthState().GetMaxHealth())
			{
				candidates.Add(crewMember);
			}
		}
		if (candidates.Count > 0)
		{
			// Integer Random.Range excludes the upper bound, so each candidate has equal odds; the
			// chosen one gains 40 health.
			candidates[Random.Range(0, candidates.Count)].GetHealthState().Heal(40f);
		}
	}

	/// <summary>
	/// Returns true only if some other primary station could recharge a skill and one was picked.
	/// </summary>
	private bool RechargeRandomSkill()
	{
		bool result = false;
		List<Station> allPrimaryStations = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetAllPrimaryStations();
		List<Station> candidates = new List<Station>();
		foreach (Station station in allPrimaryStations)
		{
			if (station != this && station.CanRechargeSkill())
			{
				candidates.Add(station);
			}
		}
		if (candidates.Count > 0)
		{
			candidates[Random.Range(0, candidates.Count)].RechargeSkill();
			result = true;
		}
		return result;
	}

	private void DoInspirationalAct()
	{
		Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.InspirationalSpeech, GetOccupiedBy());
		// Range(0, 2) yields 0 or 1. The recharge branch falls back to healing when no station can
		// recharge, so healing happens at least half the time.
		switch (Random.Range(0, 2))
		{
		case 0:
			HealRandomCrewMember();
			break;
		case 1:
			if (!RechargeRandomSkill())
			{
				HealRandomCrewMember();
			}
			break;
		}
	}
}
