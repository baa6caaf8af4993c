/*
 * Editor-created asset for one atmosphere state: whether it is breathable, whether it purges
 * objects, and its lighting configuration.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/Ship Configuration/AtmosphereState")]
public class ShipRoomAtmosphereState : ScriptableObject
{
	[SerializeField]
	public bool m_isBreathable;

	[SerializeField]
	public bool m_purgingObjects;

	[SerializeField]
	public ShipRoomLightingConfiguration m_lighting;
}
