/*
 * Always reports full speed. It reports power unless EMP disabling is allowed and the turret's own
 * identifier is disabled by EMP.
 */
using UnityEngine;

public class ShipTurretPowerProviderAlwaysPowered : ShipTurretPowerProviderBase
{
	[SerializeField]
	private TargetIdentifier m_selfTarget;

	[SerializeField]
	private bool m_allowEMPDisable = true;

	public override float GetSpeedMultiplier()
	{
		return 1f;
	}

	public override bool IsPowered()
	{
		if (m_allowEMPDisable)
		{
			return !m_selfTarget.IsDisabledFromEMP();
		}
		return true;
	}
}
