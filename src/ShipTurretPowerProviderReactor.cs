/*
 * Each frame, reads a reactor-driven system's functional power units and optionally adds one
 * backup unit, capped at the system maximum. It caches the power state and speed multiplier for
 * the getters. Before the first Update, these values are false and zero.
 */
using UnityEngine;

public class ShipTurretPowerProviderReactor : ShipTurretPowerProviderBase
{
	[SerializeField]
	private ReactorDrivenSystem m_reactorSetting;

	[SerializeField]
	private float m_rechargeSpeedIncreasePerReactorBar = 0.25f;

	private bool m_hasPower;

	private float m_speedMultiplier;

	private bool m_hasBackupPower;

	public override float GetSpeedMultiplier()
	{
		return m_speedMultiplier;
	}

	public override bool IsPowered()
	{
		return m_hasPower;
	}

	public void SetBackupPowerEnabled(bool backupPower)
	{
		m_hasBackupPower = backupPower;
	}

	private void Update()
	{
		int powerUnits = m_reactorSetting.GetCurrentFunctionalPowerUnits();
		if (m_hasBackupPower)
		{
			powerUnits = Mathf.Min(powerUnits + 1, m_reactorSetting.GetMaxUnits());
		}
		if (powerUnits != 0)
		{
			m_hasPower = true;
			// One unit gives a multiplier of 1, and each extra unit adds the per-bar increase: 3
			// units at 0.25 gives 1.5. With no units, the multiplier keeps its last value.
			m_speedMultiplier = 1f + (float)(powerUnits - 1) * m_rechargeSpeedIncreasePerReactorBar;
		}
		else
		{
			m_hasPower = false;
		}
	}
}
