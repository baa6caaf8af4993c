/*
 * Shows the state of one ship system, chosen by m_systemToMonitorIndex in the reactor's system and
 * health lists, as a main sprite (OK, disabled or alert) plus an optional alert sprite. Start
 * resolves both entries once, and Update recomputes the sprites every frame.
 */
using UnityEngine;

public class SystemStatusIcon : MonoBehaviour
{
	[SerializeField]
	private string m_disabledIconName;
	[SerializeField]
	private string m_OKIconName;
	[SerializeField]
	private string m_alertIconName;
	[SerializeField]
	private tk2dBaseSprite m_mainIcon;
	[SerializeField]
	private GameObject m_alertIconObject;
	[SerializeField]
	private tk2dBaseSprite m_alertIconSprite;
	[SerializeField]
	private int m_systemToMonitorIndex;
	[SerializeField]
	private string m_repairAlertIconName;
	[SerializeField]
	private string m_powerAlertIconName;
	[SerializeField]
	private bool m_useShieldBackupPower;

	private ReactorDrivenSystem m_powerSystem;
	private ShipSystemHealth m_healthSystem;

	private void Start() {
		ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		m_powerSystem = shipSystems.GetShipReactor().GetAllSystems()[m_systemToMonitorIndex];
		m_healthSystem = shipSystems.GetShipReactor().GetHealthSystems()[m_systemToMonitorIndex];
	}

	private void Update() {
		int currentPower = m_powerSystem.GetCurrentFunctionalPowerUnits();
		int currentDemand = m_powerSystem.GetCurrentAllocatedUnits();
		// With no functional power, an active shield-recharger backup counts as one powered and
		// one demanded unit, so the system reads as OK instead of unpowered.
		if (m_useShieldBackupPower) {
			if (currentPower == 0) {
				if (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShieldRecharger().IsBackupPowerOn()) {
					currentPower++;
					currentDemand++;
				}
			}
		}

		bool defective = false;
		bool good = true;
		bool needsMaintenance = false;
		bool needsPower = false;
		// No power with demand is defective and shows the alert icon, while no power and no demand
		// only shows disabled. Example: power 0 and demand 2 give the alert main icon plus the
		// power alert.
		if (currentPower == 0) {
			if (currentDemand != 0) {
				defective = true;
			}
			good = false;
			needsPower = true;
		}
		// Destroyed forces the alert icon and repair alert even when powered; unreliable only adds
		// the repair alert.
		if (m_healthSystem != null) {
			if (m_healthSystem.IsDestroyed()) {
				good = false;
				defective = true;
				needsMaintenance = true;
			}
			if (m_healthSystem.IsUnreliable()) {
				needsMaintenance = true;
			}
		}

		if (good) {
			m_mainIcon.SetSprite(m_OKIconName);
		} else {
			if (defective) {
				m_mainIcon.SetSprite(m_alertIconName);
			} else {
				m_mainIcon.SetSprite(m_disabledIconName);
			}
		}

		// The repair alert takes precedence over the power alert.
		if (needsMaintenance) {
			m_alertIconObject.SetActive(true);
			m_alertIconSprite.SetSprite(m_repairAlertIconName);
		} else if (needsPower) {
			m_alertIconObject.SetActive(true);
			m_alertIconSprite.SetSprite(m_powerAlertIconName);
		} else {
			m_alertIconObject.SetActive(false);
		}
	}
}
