/*
 * A singleton free-flying camera that moves a Cinemachine virtual camera from accumulated move and
 * look input. The input methods add into per-frame deltas. While active, Update turns those deltas
 * into velocity, position, a yaw/pitch rotation and a field-of-view change, then clears them, so
 * callers must feed input every frame. SetEnabled switches the camera hierarchy and cursor, and
 * locks tagging mode and the ship's CCTV while the camera is on. SetEnabled and ToggleUI switch
 * the UI cameras passed to SetCameras.
 */
using System;
using Cinemachine;
using JalreFen;
using UnityEngine;

public class FreeLookCamera : Singleton<FreeLookCamera>
{
	[SerializeField]
	private GameObject m_enableHierarchy;
	[SerializeField]
	private GameObject m_controls;
	[SerializeField]
	private CinemachineVirtualCamera m_virtualCamera;
	[SerializeField]
	private float m_maxVelocity;
	[SerializeField]
	private float m_maxBoostVelocity;
	[SerializeField]
	private float m_slowVelocity;
	[SerializeField]
	private float m_acceleration;
	[SerializeField]
	private float m_velocityDamping;
	[SerializeField]
	private float m_lookSensitivity;
	[SerializeField]
	private LayerSettings m_cameraLayerSettings;
	[SerializeField]
	private float m_fovDefault;
	[SerializeField]
	private float m_fovIncrementAccel;
	[SerializeField]
	private float m_fovIncrementDamp;
	/// <summary>
	/// Direction requested this frame (-1, 0 or 1). Update integrates it into m_fovAdjustVel and
	/// then resets it to 0.
	/// </summary>
	private float m_fovAdjust;
	private float m_fovAdjustVel;
	/// <summary>
	/// Yaw and pitch are kept in radians.
	/// </summary>
	private float m_yaw;
	private float m_pitch;
	private bool m_isActive;
	private bool m_slow;
	private bool m_isBoosting;
	private bool m_trackingShip;
	private bool m_uiActive;
	private Vector3 m_moveDelta;
	private Vector2 m_lookDelta;
	private Vector3 m_velocity;
	/// <summary>
	/// Must be assigned through SetCameras before SetEnabled or ToggleUI, because SetCamerasActive
	/// loops over it directly.
	/// </summary>
	private Camera[] m_uiCameras;

	public void SetCameras(Camera[] uiCameras)
	{
		this.m_uiCameras = uiCameras;
	}

	public void SetEnabled(bool enabled)
	{
		// A call with the current state does nothing, so the locks are applied once per
		// transition.
		if (this.m_isActive != enabled)
		{
			this.m_isActive = enabled;
			this.m_enableHierarchy.SetActive(this.m_isActive);
			// Every transition turns the UI cameras back on and resets the field of view, so a UI
			// hidden by ToggleUI does not stay hidden.
			this.m_uiActive = true;
			Cursor.visible = !this.m_isActive;
			this.m_virtualCamera.m_Lens.FieldOfView = this.m_fovDefault;
			this.SetCamerasActive(true);
			if (Singleton<ContextControl>.Instance != null)
			{
				if (this.m_isActive)
				{
					// Turns tagging mode and the CCTV off, then locks both so neither can be
					// switched on while the free camera runs.
					Singleton<ContextControl>.Instance.SetTaggingMode(false);
					Singleton<ContextControl>.Instance.LockTaggingMode(true);
					Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetManuallyEnabled(false, 0);
					Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetLocked(true);
					return;
				}
				Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCameraController().GetCurrentCamera();
				// Releases both locks. Tagging mode and the CCTV are not switched back on.
				Singleton<ContextControl>.Instance.LockTaggingMode(false);
				Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCCTV().SetLocked(false);
			}
		}
	}

	public void AddToMoveDelta(Vector3 moveDelta)
	{
		// Each direction is normalised before it is added, and Update normalises the sum, so the
		// size of the input never changes the speed.
		this.m_moveDelta += moveDelta.normalized;
	}

	public void AddToMoveDeltaLocal(Vector3 moveDelta)
	{
		// Converts a camera-space direction to world space using the camera's current rotation;
		// (0, 0, 1) becomes its forward.
		this.m_moveDelta += this.m_virtualCamera.transform.TransformDirection(moveDelta.normalized);
	}

	public void AddToLookDelta(Vector2 lookDelta)
	{
		this.m_lookDelta += lookDelta;
	}

	public void SetDefaultFieldOfView()
	{
		this.m_virtualCamera.m_Lens.FieldOfView = this.m_fovDefault;
	}

	/// <summary>
	/// A negative direction lowers the field of view in Update. The request must be repeated every
	/// frame it is held, because Update clears it.
	/// </summary>
	public void IncrementFieldOfView()
	{
		this.m_fovAdjust = -1f;
	}

	public void DecrementFieldOfView()
	{
		this.m_fovAdjust = 1f;
	}

	public void ResetPosition()
	{
		if (Singleton<ContextControl>.Instance != null)
		{
			this.m_virtualCamera.transform.position = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
		}
	}

	public void ToggleUI()
	{
		this.m_uiActive = !this.m_uiActive;
		this.SetCamerasActive(this.m_uiActive);
	}

	public void SetBoosting(bool isBoosting)
	{
		this.m_isBoosting = isBoosting;
	}

	public void SetSlow(bool isSlow)
	{
		this.m_slow = isSlow;
		if (this.m_slow)
		{
			// Slow mode cancels boost. Update also checks slow last, so slow wins if both are set.
			this.m_isBoosting = false;
		}
	}

	public void ToggleTrackingShip()
	{
		this.m_trackingShip = !this.m_trackingShip;
		if (this.m_trackingShip)
		{
			// Assigning parent keeps the world position. Because Update sets localRotation, yaw
			// and pitch become relative to the ship while tracking.
			this.m_virtualCamera.transform.parent = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
			return;
		}
		this.m_virtualCamera.transform.parent = null;
	}

	private void Awake()
	{
		// Starts inactive, matching the default m_isActive of false.
		this.m_enableHierarchy.SetActive(false);
	}

	private void Update()
	{
		if (!this.m_isActive)
		{
			return;
		}
		this.m_moveDelta.Normalize();
		float targetSpeed = this.m_maxVelocity;
		if (this.m_isBoosting)
		{
			targetSpeed = this.m_maxBoostVelocity;
		}
		if (this.m_slow)
		{
			targetSpeed = this.m_slowVelocity;
		}
		// Changes velocity by at most m_acceleration per second. Example: acceleration 10 at 0.02
		// s allows 0.2 per frame.
		this.m_velocity = Vector3.MoveTowards(this.m_velocity, this.m_moveDelta * targetSpeed, this.m_acceleration * Time.unscaledDeltaTime);
		// The velocity is added without a delta-time factor, so it acts as a displacement per
		// frame.
		this.m_virtualCamera.transform.position = this.m_virtualCamera.transform.position + this.m_velocity;
		this.m_velocity -= this.m_velocityDamping * this.m_velocity * Time.unscaledDeltaTime;
		this.m_moveDelta = Vector3.zero;
		this.m_yaw += this.m_lookDelta.x * this.m_lookSensitivity * Mathf.Deg2Rad;
		this.m_pitch += this.m_lookDelta.y * this.m_lookSensitivity * Mathf.Deg2Rad;
		float cosPitch = Mathf.Cos(this.m_pitch);
		// Builds a view direction from the angles, yaw from +Z toward +X, where positive pitch
		// looks upward.
		this.m_virtualCamera.transform.localRotation = Quaternion.LookRotation(new Vector3(cosPitch * Mathf.Sin(this.m_yaw), Mathf.Sin(this.m_pitch), cosPitch * Mathf.Cos(this.m_yaw)), Vector3.up);
		// m_lookDelta is a Vector2, and Vector3.zero converts to it implicitly.
		this.m_lookDelta = Vector3.zero;
		this.m_fovAdjustVel = this.m_fovAdjustVel + this.m_fovAdjust * this.m_fovIncrementAccel * Time.unscaledDeltaTime;
		float fieldOfView = this.m_virtualCamera.m_Lens.FieldOfView;
		fieldOfView += this.m_fovAdjustVel * Time.unscaledDeltaTime;
		this.m_virtualCamera.m_Lens.FieldOfView = fieldOfView;
		// The factor (1 - |m_fovAdjust|) is zero while a direction is held, so the change speeds
		// up. After release it decays; damping 5 at 0.02 s removes 10% per frame.
		this.m_fovAdjustVel -= (1f - Mathf.Abs(this.m_fovAdjust)) * this.m_fovAdjustVel * Mathf.Clamp01(this.m_fovIncrementDamp * Time.unscaledDeltaTime);
		this.m_fovAdjust = 0f;
	}

	private void SetCamerasActive(bool active)
	{
		Camera[] uiCameras = this.m_uiCameras;
		for (int i = 0; i < uiCameras.Length; i++)
		{
			uiCameras[i].enabled = active;
		}
	}
}
