/*
 * Holds a hull breach's source room, marker transform and drain rate, set once in the constructor
 * and read back through getters, with no setters.
 */
using UnityEngine;

public class BreachPoint
{
	private Transform m_breachTransform;

	private float m_drainRate;

	private ShipRoomArea m_sourceRoom;

	public BreachPoint(ShipRoomArea sourceRoom, Transform breachTransform, float drainRate)
	{
		m_sourceRoom = sourceRoom;
		m_breachTransform = breachTransform;
		m_drainRate = drainRate;
	}

	public float GetBreachRate()
	{
		return m_drainRate;
	}

	public Transform GetTransform()
	{
		return m_breachTransform;
	}

	public ShipRoomArea GetRoom()
	{
		return m_sourceRoom;
	}
}
