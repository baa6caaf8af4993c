/*
 * Plays a hyperspace animation around a non-player ship. StartAnim places the rig's anchor on the
 * ship's pose, restarts playback and parents the ship's motion controller to an animated tracking
 * node. The ship then follows the animated path until EndAnim releases it, and callers poll
 * IsAnimating to learn when playback ends.
 */
using UnityEngine;

public class NonPlayerShipHyperspaceAnimRig : MonoBehaviour
{
	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private Transform m_nodeToMoveToShipPosition;

	[SerializeField]
	private Transform m_shipTrackingNode;

	public bool IsAnimating()
	{
		return m_animation.isPlaying;
	}

	public void StartAnim(NonPlayerShip nps)
	{
		m_nodeToMoveToShipPosition.position = nps.transform.position;
		m_nodeToMoveToShipPosition.rotation = nps.transform.rotation;
		m_animation.Stop();
		m_animation.Rewind();
		m_animation.Play();
		// Sampling applies the first frame at once, so the tracking node already holds its start
		// pose when the ship is snapped onto it.
		m_animation.Sample();
		nps.transform.position = m_shipTrackingNode.position;
		nps.GetMovementBehaviour().GetGenericMotionController().EnterParentedMode(m_shipTrackingNode, Vector3.zero);
	}

	public void EndAnim(NonPlayerShip nps)
	{
		nps.GetMovementBehaviour().GetGenericMotionController().ExitParentedMode();
	}
}
