/*
 * Keeps a camera on a sphere of radius m_orbitRadius around the player ship, placed by yaw and
 * pitch angles in degrees. OnPanInput stores the latest motion, and each Update turns it into a
 * capped acceleration on a smoothed angular velocity. That velocity is added to yaw and pitch, and
 * SetPosition then recomputes the world position. InheritPosition and SetPitchAndYaw work the
 * angles out from a direction vector, so a switch from another view keeps the same viewing side.
 */
using JalreFen;
using UnityEngine;

public class ExteriorOrbitCamera : ShipCamera
{
	[SerializeField]
	private Transform m_transform;
	[SerializeField]
	private float m_maxPitch;
	[SerializeField]
	private float m_orbitRadius;
	[SerializeField]
	private float m_sensitivityVertical;
	[SerializeField]
	private float m_sensitivityHorizontal;
	[SerializeField]
	private float m_damping;
	[SerializeField]
	private float m_accelerationFactorDelta = 10f;
	[SerializeField]
	private float m_accelerationFactorRaw = 10f;
	[SerializeField]
	private float m_maxAcceleration = 2.5f;
	[SerializeField]
	private bool m_forceInitPosition;
	private float m_yaw;
	private float m_pitch;
	/// <summary>
	/// Holds the latest pan input. Update reads it every frame and nothing here clears it, so a
	/// value keeps driving the orbit until OnPanInput replaces it.
	/// </summary>
	private Vector2 m_motion;
	/// <summary>
	/// Set by InheritPosition, so OnEnable forces the starting placement only once.
	/// </summary>
	private bool m_didInit;
	private Vector2 m_moveVelocity = Vector2.zero;

	public override void OnPanInput(Vector2 motion)
	{
		this.m_motion = motion;
	}

	private void OnEnable()
	{
		if (this.m_forceInitPosition && !this.m_didInit)
		{
			this.InheritPosition();
		}
	}

	protected override void InheritPosition()
	{
		this.m_didInit = true;
		// Uses the reverse of the main camera's view direction as the unit offset from the ship,
		// which puts the orbit camera on the side the main camera was viewing from.
		Vector3 cameraOffset = -Singleton<ContextControl>.Instance.GetMainCamera().transform.forward;
		// Atan2(x, z) measures yaw from +Z toward +X, the same convention SetPosition uses. An
		// offset of (1, 0, 0) gives 90 degrees, and y = 0.5 gives a pitch of 30 degrees before
		// clamping.
		this.m_yaw = Mathf.Atan2(cameraOffset.x, cameraOffset.z) * Mathf.Rad2Deg;
		this.m_pitch = Mathf.Clamp(Mathf.Asin(cameraOffset.y) * Mathf.Rad2Deg, -this.m_maxPitch, this.m_maxPitch);
		this.SetPosition();
	}

	/// <summary>
	/// Only sets the angles; the position follows on the next Update. Example: forward (0, 0, 1)
	/// with yawOffset 180 gives yaw 180 and pitch equal to pitchOffset, clamped.
	/// </summary>
	public void SetPitchAndYaw(Vector3 forward, float yawOffset, float pitchOffset)
	{
		this.m_yaw = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg + yawOffset;
		this.m_pitch = Mathf.Clamp(Mathf.Asin(forward.y) * Mathf.Rad2Deg + pitchOffset, -this.m_maxPitch, this.m_maxPitch);
	}

	private void Update()
	{
		Vector2 input = new Vector2(this.m_motion.x * this.m_sensitivityHorizontal, this.m_motion.y * this.m_sensitivityVertical) * Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSensitivityCameraActual();
		if (Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetInvert())
		{
			input.y = -input.y;
		}
		// The first term pulls velocity toward the input, scaled by frame time relative to 60 fps
		// and capped at 2x. The second term adds input directly. Example: input 0.1, velocity 0,
		// both factors 10, 60 fps gives 1 + 1 = 2, which is under the 2.5 cap.
		Vector2 acceleration = (input - this.m_moveVelocity) * this.m_accelerationFactorDelta * Mathf.Clamp(Time.unscaledDeltaTime * 60f, 0f, 2f) + input * this.m_accelerationFactorRaw;
		if (acceleration.magnitude > this.m_maxAcceleration)
		{
			acceleration = acceleration.normalized * this.m_maxAcceleration;
		}
		// Unscaled time keeps the orbit responsive when the time scale is changed or zero.
		this.m_moveVelocity += acceleration * Time.unscaledDeltaTime;
		this.m_yaw += this.m_moveVelocity.x;
		// Wraps yaw back into [-180, 180]. One step is enough while the per-frame change stays
		// below 360 degrees.
		if (this.m_yaw < -180f)
		{
			this.m_yaw += 360f;
		}
		if (this.m_yaw > 180f)
		{
			this.m_yaw -= 360f;
		}
		// Positive vertical velocity lowers the pitch, and the clamp keeps the camera within
		// m_maxPitch of the horizon.
		this.m_pitch = Mathf.Clamp(this.m_pitch - this.m_moveVelocity.y, -this.m_maxPitch, this.m_maxPitch);
		this.SetPosition();
		// Removes a fraction of the velocity after this frame's move, at most all of it. Example:
		// damping 5 at 0.02 s removes 10%.
		this.m_moveVelocity -= this.m_moveVelocity * Mathf.Clamp01(this.m_damping * Time.unscaledDeltaTime);
	}

	private void SetPosition()
	{
		Vector3 position = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
		// Spherical to Cartesian conversion. Example: radius 10, pitch 30, yaw 0 gives an offset
		// of (0, 5, 8.66) from the ship.
		float horizontalRadius = this.m_orbitRadius * Mathf.Cos(this.m_pitch * Mathf.Deg2Rad);
		this.m_transform.position = position + new Vector3(horizontalRadius * Mathf.Sin(this.m_yaw * Mathf.Deg2Rad), this.m_orbitRadius * Mathf.Sin(this.m_pitch * Mathf.Deg2Rad), horizontalRadius * Mathf.Cos(this.m_yaw * Mathf.Deg2Rad));
	}

	/// <summary>
	/// Editor gizmo showing a sphere and red 16-segment rings at the upper and lower pitch limits.
	/// It is drawn around this object rather than around the ship.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(base.transform.position, this.m_orbitRadius);
		float pitchLimitRad = this.m_maxPitch * Mathf.Deg2Rad;
		float ringRadius = this.m_orbitRadius * Mathf.Cos(pitchLimitRad);
		Gizmos.color = Color.red;
		int segmentCount = 16;
		for (int i = 0; i < segmentCount; i++)
		{
			float angle = (float)i / (float)segmentCount * 2f * Mathf.PI;
			float nextAngle = (float)((i + 1) % segmentCount) / (float)segmentCount * 2f * Mathf.PI;
			Vector3 point = new Vector3(ringRadius * Mathf.Sin(angle), this.m_orbitRadius * Mathf.Sin(pitchLimitRad), ringRadius * Mathf.Cos(angle));
			Vector3 nextPoint = new Vector3(ringRadius * Mathf.Sin(nextAngle), this.m_orbitRadius * Mathf.Sin(pitchLimitRad), ringRadius * Mathf.Cos(nextAngle));
			Gizmos.DrawLine(base.transform.position + point, base.transform.position + nextPoint);
			// Negating the points mirrors the ring to the lower pitch limit.
			Gizmos.DrawLine(base.transform.position - point, base.transform.position - nextPoint);
		}
	}
}
