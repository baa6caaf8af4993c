/*
 * Relays the character's trigger contacts with room areas, external doors and openable doors to
 * either the movement controller or the door. It also remembers the last door it asked to open.
 */
using UnityEngine;

public class CharacterTrigger : MonoBehaviour
{
	[SerializeField]
	private CharacterMovementController m_movementController;

	[SerializeField]
	private CharacterAvatar m_characterAvatar;

	private ShipOpenableDoor m_doorOpened;

	public CharacterAvatar GetCharacterAvatar()
	{
		return m_characterAvatar;
	}

	private void OnTriggerEnter(Collider other)
	{
		ShipRoomArea roomArea = other.GetComponent<ShipRoomArea>();
		if (roomArea != null)
		{
			m_movementController.EnterArea(roomArea);
		}
		ShipExternalDoor externalDoor = other.GetComponent<ShipExternalDoor>();
		if (externalDoor != null)
		{
			m_movementController.ExternalDoorCollision(externalDoor);
		}
		ShipOpenableDoor openableDoor = other.GetComponent<ShipOpenableDoor>();
		if (openableDoor != null)
		{
			// Only one door is remembered: entering a second door replaces the first, and leaving
			// any door clears it.
			m_doorOpened = openableDoor;
			openableDoor.RequestOpen();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		ShipRoomArea roomArea = other.GetComponent<ShipRoomArea>();
		if (roomArea != null)
		{
			m_movementController.LeaveArea(roomArea);
		}
		ShipExternalDoor externalDoor = other.GetComponent<ShipExternalDoor>();
		if (externalDoor != null)
		{
			m_movementController.ExternalDoorCollisionEnd(externalDoor);
		}
		ShipOpenableDoor openableDoor = other.GetComponent<ShipOpenableDoor>();
		if (openableDoor != null)
		{
			m_doorOpened = null;
			openableDoor.RequestOpenFinished();
		}
	}

	private void OnDestroy()
	{
		// If the character is destroyed while inside a door trigger, no exit event will release
		// the open request, so it is ended here.
		if (m_doorOpened != null)
		{
			m_doorOpened.RequestOpenFinished();
			m_doorOpened = null;
		}
	}
}
