/*
 * Describes one ship room, set up in the inspector. It holds links to neighbouring rooms through
 * doors, external doors, atmosphere and lighting. The lighting colour getters read the current
 * colours from the lighting component.
 */
using UnityEngine;
using System;

public class ShipRoomArea : MonoBehaviour
{
	/// <summary>
	/// One link to a neighbouring room, with the doors between the two rooms.
	/// </summary>
	[Serializable]
	public class ShipRoomConnection {
		public ShipRoomArea GetConnectedToRoom()
		{
			return m_toRoom;
		}

		public ShipOpenableDoor[] GetAllDoors()
		{
			return m_doors;
		}

		[SerializeField]
		ShipOpenableDoor[] m_doors;
		[SerializeField]
		ShipRoomArea m_toRoom;
	}

	public Collider[] GetRoomColliders()
	{
		return m_roomColliders;
	}

	public bool IsCorridor()
	{
		return m_isCorridor;
	}

	public ShipRoomConnection[] GetConnectedRooms()
	{
		return m_connections;
	}

	public ShipExternalDoor[] GetExternalDoors()
	{
		return m_externalDoors;
	}

	public ShipRoomAtmosphere GetAtmosphere()
	{
		return m_atmosphere;
	}

	public ShipRoomLighting GetLighting()
	{
		return m_lighting;
	}

	public Vector3 GetRoomPosition()
	{
		return m_roomPosition.position;
	}

	public Color GetEmissiveLighting()
	{
		return m_lighting.GetCurrentCharacterRimColor();
	}

	public Color GetHighlightLighting()
	{
		return m_lighting.GetCurrentHighlightColor();
	}

	public Color GetShadowLighting()
	{
		return m_lighting.GetCurrentShadowColor();
	}

	/// <summary>
	/// Alerts are counted so that several sources can raise them on the same room. The alert shows
	/// while any SetAlert has not yet been matched by RemoveAlert.
	/// </summary>
	public bool IsShowingAlert()
	{
		return m_alertCounter > 0;
	}

	public void SetAlert()
	{
		m_alertCounter ++;
	}

	public void RemoveAlert()
	{
		m_alertCounter --;
	}

	[SerializeField]
	ShipRoomConnection [] m_connections;
	[SerializeField]
	ShipExternalDoor [] m_externalDoors;

	[SerializeField]
	ShipRoomLighting m_lighting;


	Collider [] m_roomColliders;
	[SerializeField] Transform m_roomPosition;


	[SerializeField] ShipRoomAtmosphere m_atmosphere;

	[SerializeField] bool m_isCorridor;

	int m_alertCounter = 0;

	// Use this for initialization
	void Awake ()
	{
		// Colliders are gathered in Awake so they are ready before Start. ShipRoomAtmosphere.Start
		// depends on this when it sums them.
		m_roomColliders = GetComponents<Collider>();
	}
}
