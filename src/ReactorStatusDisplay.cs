/*
 * Shows reactor health each frame. The normal, sub-critical and critical indicators are toggled
 * only when the reactor's state changes, and Destroyed shares the critical indicator. Sub-critical
 * drives a timer bar, Critical a rounded countdown text, and Destroyed a zero countdown. Every
 * other state fills the health bar sections and picks between the damaged and OK indicators.
 */
using GarvoFen;
using UnityEngine;
using JalreFen;

public class ReactorStatusDisplay : MonoBehaviour
{
	[SerializeField]
	private ScalingProgressBarHealthDamage[] m_healthBarDamage;

	[SerializeField]
	private SetActiveWrapper m_reactorSubCritical;

	[SerializeField]
	private SetActiveWrapper m_reactorCritical;

	[SerializeField]
	private SetActiveWrapper m_reactorNormal;

	[SerializeField]
	private ScalingProgressBar m_subCriticalTimerBar;

	[SerializeField]
	private TextSetter m_textSetterCriticalTimer;

	[SerializeField]
	private SetActiveWrapper m_damagedDefault;

	[SerializeField]
	private SetActiveWrapper m_okDefault;

	/// <summary>
	/// The state last pushed to the three indicators; it is compared each frame so they are only
	/// set on a change.
	/// </summary>
	private ShipSystemHealthReactor.CurrentState m_currentDisplayState;

	private ProcessedLanguageDataHelpers.ProcessedLanguageTime m_languageTimeHelper = new ProcessedLanguageDataHelpers.ProcessedLanguageTime(true);

	private void Update()
	{
		ShipReactor reactor = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor();

		reactor.GetAllPowerUnits();

		ShipSystemHealthReactor.CurrentState reactorState = reactor.GetHealthStatus().GetCurrentState();

		if (m_currentDisplayState != reactorState)
		{
			m_reactorCritical.SetActiveFast(reactorState == ShipSystemHealthReactor.CurrentState.Critical || reactorState == ShipSystemHealthReactor.CurrentState.Destroyed);
			m_reactorSubCritical.SetActiveFast(reactorState == ShipSystemHealthReactor.CurrentState.SubCritical);
			m_reactorNormal.SetActiveFast(reactorState == ShipSystemHealthReactor.CurrentState.Normal);

			m_currentDisplayState = reactorState;
		}

		if (reactorState == ShipSystemHealthReactor.CurrentState.SubCritical)
		{
			// The bar shows the remaining countdown fraction scaled by the unrepaired fraction.
			// Example: a normalised countdown of 0.25 gives 0.75, and repair progress of 0.4 gives
			// 0.75 × 0.6 = 0.45.
			float totalTime = 1.0f - reactor.GetHealthStatus().GetCurrentCountdownNormalised();
			float repairProgress = reactor.GetHealthStatus().GetSubcriticalRepairProgressNormalised();

			m_subCriticalTimerBar.SetValue(totalTime * (1.0f - repairProgress));
		}
		else if (reactorState == ShipSystemHealthReactor.CurrentState.Critical)
		{
			// The exact countdown is rounded to the nearest whole value for display.
			float countdown = reactor.GetHealthStatus().GetCurrentCountdownExact();

			m_languageTimeHelper.SetTimeValues(Mathf.RoundToInt(countdown));

			m_textSetterCriticalTimer.SetText(m_languageTimeHelper.GetProcessed());
		}
		else if (reactorState == ShipSystemHealthReactor.CurrentState.Destroyed)
		{
			m_languageTimeHelper.SetTimeValues(0);

			m_textSetterCriticalTimer.SetText(m_languageTimeHelper.GetProcessed());
		}
		else
		{
			// Bars before index fullSections are full, the bar at fullSections takes the partial
			// value, and later bars are empty. Example with three bars, fullSections = 1 and
			// partial 0.3: 1, 0.3, 0.
			int fullSections = reactor.GetHealthStatus().GetFullHealthBarSections();

			float partialSection = reactor.GetHealthStatus().GetCurrentHealthBarNormalised();

			int sectionCount = 0;

			foreach (ScalingProgressBarHealthDamage barDamage in m_healthBarDamage)
			{
				if (sectionCount < fullSections)
				{
					barDamage.SetValue(1.0f);
				}
				else if (sectionCount == fullSections)
				{
					barDamage.SetValue(partialSection);
				}
				else
				{
					barDamage.SetValue(0.0f);
				}

				sectionCount++;
			}

			// The OK indicator shows only when exactly two sections are full; any other count
			// shows the damaged indicator.
			if (fullSections != 2)
			{
				m_damagedDefault.SetActiveFast(true);
				m_okDefault.SetActiveFast(false);
			}
			else
			{
				m_damagedDefault.SetActiveFast(false);
				m_okDefault.SetActiveFast(true);
			}
		}

	}
}
