/*
 * Manages a ship reactor's power units. Start creates as many units as the upgrade reports,
 * spreads them over the reactor-driven systems and puts any left over into a free pool. Public
 * methods move units between systems and that pool, taking free units first and otherwise taking
 * units from unlocked systems that hold the most functional units. Each frame, Update deactivates
 * or reactivates units to match reactor health. Three timed skills either add temporary boost
 * units (boost, overdrive) or drive the EMP controller. m_allPowerUnits holds every unit, and
 * m_freePowerUnits holds those not attached to a system.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipReactor : MonoBehaviour
{
	/// <summary>
	/// One unit of reactor output. It tracks whether it is active, which system it is attached to
	/// (if any), and whether it is a temporary boost unit created by a skill.
	/// </summary>
	public class ShipReactorPowerUnit
	{
		public ShipReactorPowerUnit(bool isBoost)
		{
			m_isAdditionalBoostUnit = isBoost;
		}

		/// <summary>
		/// Sets the system and the registered flag together. The reactor's search loops test the
		/// flag, so both must change in step.
		/// </summary>
		public void RegisterToSystem(ReactorDrivenSystem rds)
		{
			m_registeredToSystem = rds;
			m_isRegisteredToSystem = true;
		}

		public void RemoveFromSystem()
		{
			m_registeredToSystem = null;
			m_isRegisteredToSystem = false;
		}

		public void SetActive(bool active)
		{
			m_isCurrentlyActive = active;
		}

		public bool IsCurrentlyActive()
		{
			return m_isCurrentlyActive;
		}

		public bool IsRegisteredToSystem()
		{
			return m_isRegisteredToSystem;
		}

		public ReactorDrivenSystem GetRegisteredToSystem()
		{
			return m_registeredToSystem;
		}

		public bool IsAdditionalBoostUnit()
		{
			return m_isAdditionalBoostUnit;
		}

		private bool m_isCurrentlyActive;
		private ReactorDrivenSystem m_registeredToSystem;
		private bool m_isRegisteredToSystem;

		private bool m_isAdditionalBoostUnit;
	}

	/// <summary>
	/// Start subscribes to these skills' events, and Update cancels and ticks them.
	/// </summary>
	SystemTimedSkill m_overdriveSkill = new SystemTimedSkill();
	SystemTimedSkill m_boostSkill = new SystemTimedSkill();
	SystemTimedSkill m_empSkill = new SystemTimedSkill();

	// Use this for initialization
	void Start ()
	{
		int numberOfPowerUnits = m_systemReference.GetUpgrade().GetReactorPowerUnits();
		// With 3 systems, unit 0 tries system 0 first, unit 1 tries system 1, unit 2 tries system
		// 2, and unit 3 tries system 0 again. A full system passes the unit on to the next one in
		// turn, and a unit that no system has room for goes to the free pool.
		for (int i = 0; i < numberOfPowerUnits; i ++)
		{
			ShipReactorPowerUnit newPowerUnit = new ShipReactorPowerUnit(false);
			newPowerUnit.SetActive(true);

			m_allPowerUnits.Add(newPowerUnit);

			bool added = false;
			for (int j = 0; j < m_allSystems.Length; j ++)
			{
				ReactorDrivenSystem rds = m_allSystems[ (i + j) % m_allSystems.Length ];
				if (rds.GetCurrentAllocatedUnits() < rds.GetMaxUnits())
				{
					added = true;
					rds.AddShipReactorPowerUnit(newPowerUnit);
					break;
				}
			}

			if (!added)
			{
				m_freePowerUnits.Add(newPowerUnit);
			}
		}

		// Boost and overdrive remove their units on both finish and cancel, so capacity returns
		// however the skill ends. EMP has only start and cancel handlers.
		m_empSkill.OnStart += ActivateEMP;
		m_empSkill.OnCancel += CancelEMP;
		m_boostSkill.OnStart += StartBoost;
		m_boostSkill.OnFinish += StopBoost;
		m_boostSkill.OnCancel += StopBoost;
		
		m_overdriveSkill.OnStart += StartOverdrive;
		m_overdriveSkill.OnFinish += StopOverdrive;
		m_overdriveSkill.OnCancel += StopOverdrive;

		m_empSkill.OnRecharge += DoRechargeSpeech;
		m_boostSkill.OnRecharge += DoRechargeSpeech;
		m_overdriveSkill.OnRecharge += DoRechargeSpeech;
	}

	private void DoRechargeSpeech(CrewSkillAbilityBool skill)
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEngineerStation().DoRechargeSpeech(skill);
	}

	/// <summary>
	/// A counter rather than a bool, so overlapping callers nest: each true needs a matching false.
	/// While the count is non-zero, Update forces every unit inactive.
	/// </summary>
	public void SetShouldKnockOutAll(bool shouldKO)
	{
		if (shouldKO)
			m_shouldKnockOutAllCounter ++;
		else
			m_shouldKnockOutAllCounter --;
	}
	
	public SystemTimedSkill GetOverdriveSkill()
	{
		return m_overdriveSkill;
	}

	public SystemTimedSkill GetBoostSkill()
	{
		return m_boostSkill;
	}

	public SystemTimedSkill GetEMPSkill()
	{
		return m_empSkill;
	}

	private void ActivateEMP()
	{
		m_emp.ActivateEMP();
	}

	private void CancelEMP()
	{
		m_emp.CancelEMP();
	}

	public EMPController GetEMPController()
	{
		return m_emp;
	}


	/// <summary>
	/// Overdrive always adds exactly two boost units, and StopOverdrive removes two.
	/// </summary>
	private void StartOverdrive()
	{
		IncreaseCapacityBoost();
		IncreaseCapacityBoost();
	}

	private void StopOverdrive()
	{
		DecreaseCapacityBoost();
		DecreaseCapacityBoost();
	}

	/// <summary>
	/// The level is read once at start and kept, so StopBoost removes as many units as StartBoost
	/// added, even if the engineer station's level changes while the skill runs.
	/// </summary>
	int m_currentBoostLevel;
	private void StartBoost()
	{
		m_currentBoostLevel = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEngineerStation().GetCurrentBoostLevel();
		for (int i = 0; i < m_currentBoostLevel; i ++)
		{
			IncreaseCapacityBoost();
		}
	}

	private void StopBoost()
	{
		for (int i = 0; i < m_currentBoostLevel; i ++)
		{
			DecreaseCapacityBoost();
		}
	}

	[SerializeField] ShipSystemHealthReactor m_shipReactorHealth;
	[SerializeField] RadiationSource m_reactorRadiationSource;
	[SerializeField] ReactorDrivenSystem[] m_allSystems;
	[SerializeField] ShipSystemHealth[] m_systemHealthOptional;
	[SerializeField] ShipUpgradeSystemReference m_systemReference;
	[SerializeField] EMPController m_emp;
	[SerializeField] ReactorDrivenSystem m_enginePower;
	List<ShipReactorPowerUnit> m_allPowerUnits = new List<ShipReactorPowerUnit>();
	List<ShipReactorPowerUnit> m_freePowerUnits = new List<ShipReactorPowerUnit>();

	int m_shouldKnockOutAllCounter = 0;
	public List<ShipReactorPowerUnit> GetAllPowerUnits()
	{
		return m_allPowerUnits;
	}

	public ReactorDrivenSystem[] GetAllSystems()
	{
		return m_allSystems;
	}

	public ShipSystemHealth[] GetHealthSystems()
	{
		return m_systemHealthOptional;
	}

	public ReactorDrivenSystem GetEnginePower()
	{
		return m_enginePower;
	}

	/// <summary>
	/// The system chooses which unit to give back, and that unit returns to the free pool. Returns
	/// false when the system gives none.
	/// </summary>
	public bool DecreasePowerToSystem(ReactorDrivenSystem sys)
	{
		ShipReactorPowerUnit unit = sys.RemoveShipReactorPowerUnit();
		if (unit != null)
		{
			m_freePowerUnits.Add(unit);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Dry run of EnsureNumberOfActiveUnitsFree: it makes the same selection but moves nothing.
	/// Each pass reserves one unit, preferring an active unattached one and stealing only when
	/// canSteal is set. It fails as soon as one pass finds nothing.
	/// </summary>
	public bool CanEnsureNumberOfActiveUnitsFree(int numUnits, bool canSteal, ReactorDrivenSystem forSystem)
	{
		List<ShipReactorPowerUnit> reservedUnits = new List<ShipReactorPowerUnit>();
		bool wasSuccessful = true;
		for (int i = 0; i < numUnits; i ++)
		{
			ShipReactorPowerUnit unit = null;
			// Keeps the last matching unit in list order, not the first.
			foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
			{
				if (reservedUnits.Contains(upu))
					continue;

				if (!upu.IsRegisteredToSystem() && upu.IsCurrentlyActive())
				{
					unit = upu;
				}
			}

			// Steal
			if (unit == null && canSteal)
			{
				// Picks a unit from the unlocked system, other than forSystem, with the most
				// functional units. On ties the earlier unit is kept, and a system reporting zero
				// units is never picked because the comparison is strict.
				int numDamageOnSystem = 0;
				foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
				{
					if (reservedUnits.Contains(upu))
						continue;
					
					if (upu.IsRegisteredToSystem() && upu.IsCurrentlyActive() && upu.GetRegisteredToSystem() != forSystem && !upu.GetRegisteredToSystem().IsLocked())
					{
						int systemUnits = upu.GetRegisteredToSystem().GetCurrentFunctionalPowerUnits();
						if (systemUnits > numDamageOnSystem)
						{
							unit = upu;
							numDamageOnSystem = systemUnits;
						}
					}
				}
			}

			if (unit != null)
			{
				reservedUnits.Add(unit);
			}
			else
			{
				wasSuccessful = false;
				break;
			}
		}

		if (wasSuccessful)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the same reservation as CanEnsureNumberOfActiveUnitsFree. On success, each reserved
	/// unit attached to a system is detached into the free pool, and its system is appended to
	/// systemsTakenFrom once per unit taken. Reserved units that were already free stay where they
	/// are, and on failure nothing moves.
	/// </summary>
	public bool EnsureNumberOfActiveUnitsFree(int numUnits, bool canSteal,  List<ReactorDrivenSystem> systemsTakenFrom, ReactorDrivenSystem forSystem)
	{
		List<ShipReactorPowerUnit> reservedUnits = new List<ShipReactorPowerUnit>();
		bool wasSuccessful = true;
		for (int i = 0; i < numUnits; i ++)
		{
			ShipReactorPowerUnit unit = null;
			foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
			{
				if (reservedUnits.Contains(upu))
					continue;
				
				if (!upu.IsRegisteredToSystem() && upu.IsCurrentlyActive())
				{
					unit = upu;
				}
			}

			// Steal
			if (unit == null && canSteal)
			{
				int numDamageOnSystem = 0;
				foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
				{
					if (reservedUnits.Contains(upu))
						continue;
					
					if (upu.IsRegisteredToSystem() && upu.IsCurrentlyActive() && upu.GetRegisteredToSystem() != forSystem && !upu.GetRegisteredToSystem().IsLocked())
					{
						int systemUnits = upu.GetRegisteredToSystem().GetCurrentFunctionalPowerUnits();
						if (systemUnits > numDamageOnSystem)
						{
							unit = upu;
							numDamageOnSystem = systemUnits;
						}
					}
				}
			}

			if (unit != null)
			{
				reservedUnits.Add(unit);
			}
			else
			{
				wasSuccessful = false;
				break;
			}
		}

		if (wasSuccessful)
		{
			foreach (ShipReactorPowerUnit upu in reservedUnits)
			{
				if (upu.GetRegisteredToSystem() != null)
				{
					systemsTakenFrom.Add(upu.GetRegisteredToSystem());
					upu.GetRegisteredToSystem().RemoveSpecificPowerUnit(upu);
					m_freePowerUnits.Add(upu);
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gives sys one unit if it has room, trying the free pool first and preferring active
	/// non-boost units over boost units. Any unit that AddShipReactorPowerUnit returns goes back
	/// into the pool.
	/// </summary>
	public bool IncreasePowerToSystem(ReactorDrivenSystem sys, bool playSound)
	{
		bool success = false;

		if (m_freePowerUnits.Count > 0 && sys.GetCurrentAllocatedUnits() < sys.GetMaxUnits())
		{
			ShipReactorPowerUnit unusedPowerUnit = null;

			foreach (ShipReactorPowerUnit upu in m_freePowerUnits)
			{
				if (!upu.IsAdditionalBoostUnit() && upu.IsCurrentlyActive())
				{
					unusedPowerUnit = upu;
				}
			}

			if (unusedPowerUnit == null)
			{
				foreach (ShipReactorPowerUnit upu in m_freePowerUnits)
				{
					if (upu.IsCurrentlyActive())
					{
						unusedPowerUnit = upu;
					}
				}
			}

			if (unusedPowerUnit != null)
			{
				m_freePowerUnits.Remove(unusedPowerUnit);
				ShipReactorPowerUnit result = sys.AddShipReactorPowerUnit(unusedPowerUnit);

				if (result != null)
				{
					m_freePowerUnits.Add(result);
				}
				success = true;
			}
		}
        
		// Taking a unit from another system happens only when playSound is true. The donor must be
		// unlocked, must not be sys, and must report more than one functional unit, because the
		// threshold starts at 1.
		if (!success && playSound && sys.GetCurrentAllocatedUnits() < sys.GetMaxUnits())
		{
			int numDamageOnSystem = 1;
			ShipReactorPowerUnit unitFromOtherSystem = null;
			foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
			{
				if (upu.IsRegisteredToSystem())
				{
					if (upu.IsCurrentlyActive() && !upu.GetRegisteredToSystem().IsLocked() && upu.GetRegisteredToSystem() != sys)
					{
						int systemUnits = upu.GetRegisteredToSystem().GetCurrentFunctionalPowerUnits();
						if (systemUnits > numDamageOnSystem)
						{
							unitFromOtherSystem = upu;
							numDamageOnSystem = systemUnits;
						}
					}
				}
			}

			if (unitFromOtherSystem != null)
			{
				unitFromOtherSystem.GetRegisteredToSystem().RemoveSpecificPowerUnit(unitFromOtherSystem);
				ShipReactorPowerUnit result = sys.AddShipReactorPowerUnit(unitFromOtherSystem);

				if (result != null)
				{
					m_freePowerUnits.Add(result);
				}
				success = true;
			}
		}

		return success;
	}


	/// <summary>
	/// Boost units are created active and free, so IncreasePowerToSystem can hand them out like
	/// normal units.
	/// </summary>
	private void IncreaseCapacityBoost()
	{
		ShipReactorPowerUnit newUnit = new ShipReactorPowerUnit(true);
		newUnit.SetActive(true);

		m_allPowerUnits.Add(newUnit);
		m_freePowerUnits.Add(newUnit);
	}

	/// <summary>
	/// Removes one boost unit, a free one if there is any. Otherwise it takes one from the system
	/// reporting the most boost units; if no system reports any, nothing is removed.
	/// </summary>
	private void DecreaseCapacityBoost()
	{
		if (m_freePowerUnits.Count > 0)
		{
			ShipReactorPowerUnit destroyThis = null;
			foreach (ShipReactorPowerUnit upu in m_freePowerUnits)
			{
				if (upu.IsAdditionalBoostUnit())
				{
					destroyThis = upu;
					break;
				}
			}

			if (destroyThis != null)
			{
				m_freePowerUnits.Remove(destroyThis);
				m_allPowerUnits.Remove(destroyThis);
				return;
			}
		}

		int numDamageOnSystem = 0;
		ReactorDrivenSystem systemThatUnitIsAttachedTo = null;
		foreach (ReactorDrivenSystem rds in m_allSystems)
		{
			int boostUnits = rds.GetCurrentBoostPowerUnits();
			if (boostUnits > numDamageOnSystem)
			{
				systemThatUnitIsAttachedTo = rds;
				numDamageOnSystem = boostUnits;
			}
		}

		if (systemThatUnitIsAttachedTo != null)
		{
			ShipReactorPowerUnit unit = systemThatUnitIsAttachedTo.RemoveShipReactorBoostUnit();
			m_allPowerUnits.Remove(unit);
		}
	}

	public bool IsRunning()
	{
		return !m_shipReactorHealth.IsDestroyed();
	}

	/// <summary>
	/// Deactivates one unit per call, choosing an active free unit first. Otherwise each attached
	/// unit is scored as its system's functional units, plus 100 if the system is unlocked, plus
	/// 100 in a black-hole area if the system is required there, and the highest score is chosen.
	/// For example, an unlocked system with 3 units scores 103 and beats a locked one with 5, which
	/// scores 5. A locked system with 0 units scores 0 and is never chosen.
	/// </summary>
	void DisablePowerUnit()
	{
		ShipReactorPowerUnit target = null;
		foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
		{
			if (!upu.IsRegisteredToSystem() && upu.IsCurrentlyActive())
			{
				target = upu;
			}
		}

		if (target == null)
		{
			int numDamageOnSystem = 0;
			foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
			{
				if (upu.IsRegisteredToSystem() && upu.IsCurrentlyActive())
				{
					int systemUnits = upu.GetRegisteredToSystem().GetCurrentFunctionalPowerUnits() + (upu.GetRegisteredToSystem().IsLocked() ? 0 : 100);

					if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().HasBlackHole())
					{
						if (upu.GetRegisteredToSystem().RequiredForBlackHole())
						{
							systemUnits += 100;
						}
					}

					if (systemUnits > numDamageOnSystem)
					{
						target = upu;
						numDamageOnSystem = systemUnits;
					}
				}
			}
		}

		if (target != null)
		{
			target.SetActive(false);
		}
	}

	/// <summary>
	/// Reactivates one unit per call, choosing the inactive attached unit whose system scores
	/// lowest: functional units plus 100 if unlocked. In a black-hole area, a required system with
	/// zero units starts at -101, so it ends at -1 or -101 and is restored before systems scoring
	/// zero or more. If no attached unit is inactive, the last inactive unit in the list is used.
	/// </summary>
	void EnablePowerUnit()
	{
		ShipReactorPowerUnit target = null;

		int bestDisablePriority = int.MaxValue;

		foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
		{
			if (upu.IsRegisteredToSystem() && !upu.IsCurrentlyActive())
			{
				int disablePriority = upu.GetRegisteredToSystem().GetCurrentFunctionalPowerUnits();

				if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().HasBlackHole())
				{
					if (upu.GetRegisteredToSystem().RequiredForBlackHole() && disablePriority == 0)
					{
						disablePriority = -101;
					}
				}

				if (!upu.GetRegisteredToSystem().IsLocked())
				{
					disablePriority += 100;
				}

				if (disablePriority < bestDisablePriority)
				{
					target = upu;
					bestDisablePriority = disablePriority;
				}
			}
		}

		if (target == null)
		{
			foreach (ShipReactorPowerUnit upu in m_allPowerUnits)
			{
				if (!upu.IsCurrentlyActive())
				{
					target = upu;
				}
			}
		}

		if (target != null)
		{
			target.SetActive(true);
		}
	}

	public ShipSystemHealthReactor GetHealthStatus()
	{
		return m_shipReactorHealth;
	}

	// Update is called once per frame
	void Update ()
	{
		int numUnits = m_allPowerUnits.Count;
		// The target number of inactive units follows lost reactor sections. For example, 10 units
		// with 0.62 of sections left gives RoundToInt(6.2) = 6 active, so 4 inactive; if 1 is
		// inactive now, DisablePowerUnit runs 3 times. At most one of the two loops runs, because
		// the other count is zero or negative.
		int numUnitsInactive = numUnits - Mathf.RoundToInt(m_shipReactorHealth.GetNumSectionsRemainingNormalised() * (float)numUnits);

		if (m_shouldKnockOutAllCounter != 0)
		{
			numUnitsInactive = numUnits;
		}

		int numCurrentlyInactive = 0;
		foreach (ShipReactorPowerUnit unit in m_allPowerUnits)
		{
			if (!unit.IsCurrentlyActive())
			{
				numCurrentlyInactive += 1;
			}
		}

		int numToDisable = numUnitsInactive - numCurrentlyInactive;
		for (int i = 0; i < numToDisable; i ++)
		{
			DisablePowerUnit();
		}
        
		int numToEnable = numCurrentlyInactive - numUnitsInactive;
		for (int i = 0; i < numToEnable; i ++)
		{
			EnablePowerUnit();
		}

		// Reactor radiation deals damage while the reactor is critical or subcritical, or while
		// overdrive runs.
		if (m_shipReactorHealth.GetCurrentState() == ShipSystemHealthReactor.CurrentState.Critical ||
			m_shipReactorHealth.GetCurrentState() == ShipSystemHealthReactor.CurrentState.SubCritical ||
			m_overdriveSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			m_reactorRadiationSource.SetDamageEnabled(true);
		}
		else
		{
			m_reactorRadiationSource.SetDamageEnabled(false);
		}

		EngineerStation engineer = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetEngineerStation();
		// Boost and overdrive need the engineer station occupied. When it is empty they are
		// cancelled, and their cancel handlers remove the boost units.
		if (engineer.GetOccupiedBy() == null)
		{
			if (m_boostSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_boostSkill.CancelSkill();
			}

			if (m_overdriveSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_overdriveSkill.CancelSkill();
			}
		}

		// EMP is cancelled when the security station is empty, but only if the controller allows
		// cancelling at that moment.
		if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetSecurityStation().GetOccupiedBy() == null)
		{
			if (m_empSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				if (m_emp.CanCancel())
				{
					m_empSkill.CancelSkill();
				}
			}
		}

		if (m_boostSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running ||
			m_overdriveSkill.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			engineer.SetSkillHighlighted(true);
		}
		else
		{
			engineer.SetSkillHighlighted(false);
		}

		// Skills are ticked last, after this frame's cancellations.
		m_boostSkill.Update();
		m_overdriveSkill.Update();
		m_empSkill.Update();
	}
}
