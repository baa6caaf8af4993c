/*
 * Drives the player ship along an authored path. StartAnim can move the animation rig to the ship,
 * or to an override transform, and restarts the chosen clip from the beginning. It can warp the
 * ship onto the tracking node, and it always parents the ship to that node so the ship follows the
 * animation. IsActive reports whether the clip is still playing, and EndAnim releases the ship
 * from parented mode. Motion instructions poll IsActive and call EndAnim when they finish.
 */
using JalreFen;
using UnityEngine;

public class PlayerShipTrackingAnimation : MonoBehaviour
{
	[SerializeField]
	private AnimationClip[] m_animationClips;

	[SerializeField]
	private new Animation m_animation;

	[SerializeField]
	private Transform m_shipTrackingNode;

	[SerializeField]
	private Transform m_nodeToMoveToShipPosition;

	[SerializeField]
	private GameObject m_landingCamera;

	[SerializeField]
	private bool m_repositionAnimRig = true;

	[SerializeField]
	private bool m_forceShipWarpToStart = true;

	public bool IsActive()
	{
		return m_animation.isPlaying;
	}

	public void StartAnim(int animIndex, Transform overridePosition)
	{
		ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		if (m_repositionAnimRig)
		{
			m_nodeToMoveToShipPosition.SetPositionAndRotation(overridePosition.position, overridePosition.rotation);
		}
		// Stop, Rewind and Play restart the clip from time zero, and Sample applies that first
		// frame at once, so the tracking node is at its start pose before the ship warps to it.
		m_animation.Stop();
		// animIndex must be a valid index into m_animationClips.
		m_animation.clip = m_animationClips[animIndex];
		m_animation.Rewind();
		m_animation.Play();
		m_animation.Sample();
		if (m_forceShipWarpToStart)
		{
			shipSystems.GetMotionController().WarpToPosition(m_shipTrackingNode);
		}
		shipSystems.GetMotionController().EnterParentedMode(m_shipTrackingNode);
	}

	public void DisableLandingCamera()
	{
		m_landingCamera.SetActive(value: false);
	}

	public void StartAnim(int animIndex)
	{
		ShipSystems shipSystems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
		if (m_repositionAnimRig)
		{
			m_nodeToMoveToShipPosition.SetPositionAndRotation(shipSystems.transform.position, shipSystems.transform.rotation);
		}
		m_animation.Stop();
		m_animation.clip = m_animationClips[animIndex];
		m_animation.Rewind();
		m_animation.Play();
		m_animation.Sample();
		if (m_forceShipWarpToStart)
		{
			shipSystems.GetMotionController().WarpToPosition(m_shipTrackingNode);
		}
		shipSystems.GetMotionController().EnterParentedMode(m_shipTrackingNode);
	}

	public void EndAnim()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController()
			.ExitParentedMode();
	}
}
