/*
 * Gives named access to the ship's key rooms and finds which room holds a world position.
 */
using System;
using UnityEngine;

public class ShipRoomLookup : MonoBehaviour
{
	public ShipRoomArea[] GetAllRooms()
	{
		return this.m_allRooms;
	}

	public ShipRoomArea GetBridge()
	{
		return this.m_bridge;
	}

	public ShipRoomArea GetEngineering()
	{
		return this.m_engineering;
	}

	public ShipRoomArea GetAccessCorridors()
	{
		return this.m_accessCorridors;
	}

	public ShipRoomArea GetEscapePodBay()
	{
		return this.m_escapePodBay;
	}

	public ShipRoomArea GetCargoBay()
	{
		return this.m_cargoBay;
	}

	/// <summary>
	/// Checks rooms in m_allRooms order and each room's colliders in turn, returning the first
	/// whose world bounding box contains the point, or null. Bounds are axis-aligned boxes, so a
	/// point inside a box but outside a rotated or non-box collider still matches.
	/// </summary>
	public ShipRoomArea GetRoomContainingPosition(Vector3 worldPosition)
	{
		foreach (ShipRoomArea shipRoomArea in this.m_allRooms)
		{
			foreach (Collider collider in shipRoomArea.GetRoomColliders())
			{
				if (collider.bounds.Contains(worldPosition))
				{
					return shipRoomArea;
				}
			}
		}
		return null;
	}

	[SerializeField]
	private ShipRoomArea m_bridge;

	[SerializeField]
	private ShipRoomArea m_engineering;

	[SerializeField]
	private ShipRoomArea m_accessCorridors;

	[SerializeField]
	private ShipRoomArea m_escapePodBay;

	[SerializeField]
	private ShipRoomArea m_cargoBay;

	[SerializeField]
	private ShipRoomArea[] m_allRooms;
}
