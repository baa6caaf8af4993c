using UnityEngine;

public class CharacterWarpCollider : MonoBehaviour
{
	[SerializeField]
	private Transform m_warpToPosition;

	private void OnTriggerEnter(Collider other)
	{
		// Only objects carrying a CharacterTrigger are warped; any other collider that enters is
		// ignored.
		CharacterTrigger component = other.GetComponent<CharacterTrigger>();
		if (component != null)
		{
			// Both position and rotation are taken from the target transform at the moment of
			// entry.
			component.GetCharacterAvatar().GetMovementController()
				.WarpToPosition(m_warpToPosition.position, m_warpToPosition.rotation);
		}
	}
}
