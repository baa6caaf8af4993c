using JalreFen;
using UnityEngine;

/// <summary>
/// Orbits a point on a sphere around the ship, driven by smoothed pan input; yaw and pitch are kept
/// in degrees.
/// </summary>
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
	private Vector2 m_motion;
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

	/// <summary>
	/// Starts the orbit where the main camera already sits, so switching cameras keeps the view
	/// direction; pitch is limited to plus or minus m_maxPitch.
	/// </summary>
	protected override void InheritPosition()
	{
		this.m_didInit = true;
		// The camera sits opposite its view direction, so the negated forward gives its offset
		// from the ship.
		Vector3 vector = -Singleton<ContextControl>.Instance.GetMainCamera().transform.forward;
		this.m_yaw = Mathf.Atan2(vector.x, vector.z) * 57.29578f;
		this.m_pitch = Mathf.Clamp(Mathf.Asin(vector.y) * 57.29578f, -this.m_maxPitch, this.m_maxPitch);
		this.SetPosition();
	}

	/// <summary>
	/// Offsets are in degrees and are added before the clamp, so a large pitchOffset still ends at
	/// plus or minus m_maxPitch.
	/// </summary>
	public void SetPitchAndYaw(Vector3 forward, float yawOffset, float pitchOffset)
	{
		this.m_yaw = Mathf.Atan2(forward.x, forward.z) * 57.29578f + yawOffset;
		this.m_pitch = Mathf.Clamp(Mathf.Asin(forward.y) * 57.29578f + pitchOffset, -this.m_maxPitch, this.m_maxPitch);
	}

	private void Update()
	{
		Vector2 a = new Vector2(this.m_motion.x * this.m_sensitivityHorizontal, this.m_motion.y * this.m_sensitivityVertical) * Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSensitivityCameraActual();
		if (Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetInvert())
		{
			a.y = -a.y;
		}
		// The first term pulls velocity toward the scaled input, with the frame factor capped at 2
		// (for example 1 at 60 fps, 2 at 30 fps or slower); the second term adds raw input.
		Vector2 vector = (a - this.m_moveVelocity) * this.m_accelerationFactorDelta * Mathf.Clamp(Time.unscaledDeltaTime * 60f, 0f, 2f) + a * this.m_accelerationFactorRaw;
		if (vector.magnitude > this.m_maxAcceleration)
		{
			vector = vector.normalized * this.m_maxAcceleration;
		}
		// Unscaled time keeps the orbit moving while the game is paused or slowed.
		this.m_moveVelocity += vector * Time.unscaledDeltaTime;
		this.m_yaw += this.m_moveVelocity.x;
		// Wraps yaw into -180..180; a single step is enough only while one frame's yaw change
		// stays under 360.
		if (this.m_yaw < -180f)
		{
			this.m_yaw += 360f;
		}
		if (this.m_yaw > 180f)
		{
			this.m_yaw -= 360f;
		}
		this.m_pitch = Mathf.Clamp(this.m_pitch - this.m_moveVelocity.y, -this.m_maxPitch, this.m_maxPitch);
		this.SetPosition();
		// Clamp01 stops the damping from reversing velocity when m_damping times delta time
		// exceeds 1.
		this.m_moveVelocity -= this.m_moveVelocity * Mathf.Clamp01(this.m_damping * Time.unscaledDeltaTime);
	}

	private void SetPosition()
	{
		Vector3 position = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position;
		// Spherical to Cartesian: at pitch 0 the camera lies on the horizontal circle, and at
		// pitch 90 it sits directly above the ship.
		float num = this.m_orbitRadius * Mathf.Cos(this.m_pitch * 0.017453292f);
		this.m_transform.position = position + new Vector3(num * Mathf.Sin(this.m_yaw * 0.017453292f), this.m_orbitRadius * Mathf.Sin(this.m_pitch * 0.017453292f), num * Mathf.Cos(this.m_yaw * 0.017453292f));
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(base.transform.position, this.m_orbitRadius);
		// Draws the pitch limit as two rings, above and below the sphere's equator.
		float num = this.m_maxPitch * 0.017453292f;
		float num2 = this.m_orbitRadius * Mathf.Cos(num);
		Gizmos.color = Color.red;
		int num3 = 16;
		for (int i = 0; i < num3; i++)
		{
			float num4 = (float)i / (float)num3 * 2f * 3.1415927f;
			float num5 = (float)((i + 1) % num3) / (float)num3 * 2f * 3.1415927f;
			Vector3 vector = new Vector3(num2 * Mathf.Sin(num4), this.m_orbitRadius * Mathf.Sin(num), num2 * Mathf.Cos(num4));
			Vector3 vector2 = new Vector3(num2 * Mathf.Sin(num5), this.m_orbitRadius * Mathf.Sin(num), num2 * Mathf.Cos(num5));
			Gizmos.DrawLine(base.transform.position + vector, base.transform.position + vector2);
			Gizmos.DrawLine(base.transform.position - vector, base.transform.position - vector2);
		}
	}
}
