/*
 * Slides a set of Cinemachine dolly carts as the player drags along the ship's on-screen forward
 * direction. Each Update projects the stored pan motion onto that screen direction and converts it
 * into a change of a pan value kept in [0, 1]. It then writes that value times m_dollyCartMax to
 * every cart. Drags below a threshold instead let the last applied change coast while it damps
 * away.
 */
using Cinemachine;
using JalreFen;
using UnityEngine;

public class SideDragShipCamera : ShipCamera
{
	[SerializeField]
	private CinemachineDollyCart[] m_dollyCarts;
	[SerializeField]
	private float m_dollyCartMax;
	[SerializeField]
	private float m_panSpeedNormalised = 0.3f;
	[SerializeField]
	private float m_panVelocityDamp;
	[SerializeField]
	private float m_panApplyVelocityThreshold;
	[SerializeField]
	private CinemachineSmoothPath m_aimPath;
	private float m_currentPan;
	private float m_currentPanVelocity;
	private Vector2 m_motion;

	public override void OnPanInput(Vector2 motion)
	{
		this.m_motion = motion;
	}

	private void OnEnable()
	{
		// Recentres the pan at the middle of its range each time the camera is enabled.
		this.m_currentPan = 0.5f;
	}

	private void Update()
	{
		Transform shipTransform = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
		Vector3 shipScreenPoint = Singleton<ContextControl>.Instance.GetMainCamera().WorldToScreenPoint(shipTransform.position);
		Vector3 screenForward = (Singleton<ContextControl>.Instance.GetMainCamera().WorldToScreenPoint(shipTransform.position + shipTransform.forward) - shipScreenPoint).normalized;
		// The Vector2 motion converts to a Vector3 with z = 0, so the depth part of the screen
		// direction adds nothing.
		float dragAlongShip = Vector3.Dot(this.m_motion, screenForward);
		float panSign = -1f;
		if (Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetHorizontalZoomedFlip())
		{
			panSign = 1f;
		}
		float panDelta = panSign * this.m_panSpeedNormalised * Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSensitivityInternalCameraActual() * dragAlongShip * Time.deltaTime;
		// A large enough change is applied and kept as the velocity. Smaller ones let that
		// velocity continue, reduced by m_panVelocityDamp each frame; with damp 0.1, 0.01 becomes
		// 0.009.
		if (Mathf.Abs(panDelta) >= this.m_panApplyVelocityThreshold)
		{
			this.m_currentPan = Mathf.Clamp01(this.m_currentPan + panDelta);
			this.m_currentPanVelocity = panDelta;
		}
		else
		{
			this.m_currentPan = Mathf.Clamp01(this.m_currentPan + this.m_currentPanVelocity);
			this.m_currentPanVelocity -= this.m_currentPanVelocity * this.m_panVelocityDamp;
		}
		foreach (CinemachineDollyCart dollyCart in this.m_dollyCarts)
		{
			dollyCart.m_Position = Mathf.Clamp01(this.m_currentPan) * this.m_dollyCartMax;
		}
	}
}
