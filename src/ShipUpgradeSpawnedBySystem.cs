/*
 * Tags a spawned object with the upgrade system reference that created it, for later lookup.
 */
using UnityEngine;

public class ShipUpgradeSpawnedBySystem : MonoBehaviour
{
	private ShipUpgradeSystemReference m_spawnedBy;

	public void SetSpawnedBy( ShipUpgradeSystemReference system )
	{
		m_spawnedBy = system;
	}

	public ShipUpgradeSystemReference GetSpawnedBySystem()
	{
		return m_spawnedBy;
	}
}
