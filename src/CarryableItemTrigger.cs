/*
 * Forwards trigger enter and exit for ship room areas and external doors to the linked carryable
 * item, which tracks its current room and door contact.
 */
using UnityEngine;

public class CarryableItemTrigger : MonoBehaviour 
{
	[SerializeField] CarryableItem m_carriableItem = null;

	void OnTriggerEnter(Collider other)
	{
		var roomArea = other.GetComponent<ShipRoomArea>();

		if(roomArea != null)
		{
			m_carriableItem.EnterArea(roomArea);
		}

		// A collider can count as both a room area and a door.
		var externalDoor = other.GetComponent<ShipExternalDoor>();

		if(externalDoor != null)
		{
			m_carriableItem.ExternalDoorCollision(externalDoor);
		}
	}

	void OnTriggerExit(Collider other)
	{
		var roomArea = other.GetComponent<ShipRoomArea>();

		if(roomArea != null)
		{
			m_carriableItem.LeaveArea(roomArea);
		}

		var externalDoor = other.GetComponent<ShipExternalDoor>();

		if(externalDoor != null)
		{
			m_carriableItem.ExternalDoorCollisionEnd(externalDoor);
		}
	}
}
