/*
 * Warps any character whose CharacterTrigger collider enters this trigger to the position and
 * rotation of m_warpToPosition.
 */
using UnityEngine;

public class CharacterWarpCollider : MonoBehaviour
{
	[SerializeField]
	private Transform m_warpToPosition;

	private void OnTriggerEnter(Collider other)
	{
		CharacterTrigger characterTrigger = other.GetComponent<CharacterTrigger>();
		if (characterTrigger != null)
		{
			characterTrigger.GetCharacterAvatar().GetMovementController()
				.WarpToPosition(m_warpToPosition.position, m_warpToPosition.rotation);
		}
	}
}
