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

	/// <summary>
	/// A single collider can be a room, an external door and an openable door at once, so each
	/// check runs on its own.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		ShipRoomArea component = other.GetComponent<ShipRoomArea>();
		if (component != null)
		{
			m_movementController.EnterArea(component);
		}
		ShipExternalDoor component2 = other.GetComponent<ShipExternalDoor>();
		if (component2 != null)
		{
			m_movementController.ExternalDoorCollision(component2);
		}
		ShipOpenableDoor component3 = other.GetComponent<ShipOpenableDoor>();
		if (component3 != null)
		{
			// Only the most recently entered openable door is kept, and it is released if this
			// object is destroyed.
			m_doorOpened = component3;
			component3.RequestOpen();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		ShipRoomArea component = other.GetComponent<ShipRoomArea>();
		if (component != null)
		{
			m_movementController.LeaveArea(component);
		}
		ShipExternalDoor component2 = other.GetComponent<ShipExternalDoor>();
		if (component2 != null)
		{
			m_movementController.ExternalDoorCollisionEnd(component2);
		}
		ShipOpenableDoor component3 = other.GetComponent<ShipOpenableDoor>();
		if (component3 != null)
		{
			m_doorOpened = null;
			component3.RequestOpenFinished();
		}
	}

	/// <summary>
	/// When the character is destroyed inside a doorway, no exit event arrives, so the open request
	/// is finished here to keep the door from staying held open.
	/// </summary>
	private void OnDestroy()
	{
		if (m_doorOpened != null)
		{
			m_doorOpened.RequestOpenFinished();
			m_doorOpened = null;
		}
	}
}
