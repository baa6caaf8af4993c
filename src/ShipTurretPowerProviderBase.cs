/*
 * Declares the power and speed queries that turret power providers answer.
 */
using UnityEngine;

public abstract class ShipTurretPowerProviderBase : MonoBehaviour
{
	public abstract float GetSpeedMultiplier();

	public abstract bool IsPowered();
}
