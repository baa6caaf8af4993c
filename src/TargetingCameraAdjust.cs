using UnityEngine;

/// <summary>
/// Orbits an aiming camera around the ship through a chain of nodes: height node, orbit node,
/// camera arm, and an extra-pitch node.
/// </summary>
public class TargetingCameraAdjust : ShipCamera
{
	private Vector2 m_moveVelocity = Vector2.zero;

	public override void OnPanInput(Vector2 motion)
	{
		this.m_motion = motion;
	}

	public override void OnAccelerometerInput(Vector2 motion)
	{
		this.m_acceleration = motion;
	}

	protected override void InheritPosition()
	{
		Vector3 forward = JalreFen.Singleton<ContextControl>.Instance.GetMainCamera().transform.forward;
		// Recovers yaw and pitch in degrees from the main camera's forward, so switching in keeps
		// the current view; 57.29578 converts radians to degrees.
		this.m_yaw = Mathf.Atan2(forward.x, forward.z) * 57.29578f;
		this.m_pitch = Mathf.Asin(forward.y) * 57.29578f;
		// Unsmoothed, so the nodes snap straight to the inherited angles instead of sliding over.
		this.SetPosition(false);
	}

	private void Update()
	{
		Vector2 a = new Vector2(this.m_motion.x * this.m_sensitivityHorizontal, this.m_motion.y * this.m_sensitivityVertical);
		if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetInvert())
		{
			a.y = -a.y;
		}
		// Small input coasts on the last strong motion, which decays each frame; the factor is
		// scaled by deltaTime*60 and clamped to 1 so one long frame never reverses it.
		if (a.magnitude < this.m_applyDampingThreshold)
		{
			a += this.m_moveVelocity;
			this.m_moveVelocity -= this.m_moveVelocity * Mathf.Clamp01(Time.deltaTime * this.m_damping * 60f);
		}
		else
		{
			this.m_moveVelocity = a;
		}
		a *= JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSensitivityTargetingActual();
		// Nonlinear boost: motion above m_accelerationFactor grows by up to m_maxAcceleration;
		// e.g. factor 2 and magnitude 6 give x3, and smaller input stays at x1.
		a *= Mathf.Clamp(a.magnitude / this.m_accelerationFactor, 1f, this.m_maxAcceleration);
		if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().UseGyroAim())
		{
			// Gyro feeds unsmoothed: its y drives yaw and its x drives pitch, with an invert
			// option separate from the stick invert.
			Vector2 b = JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSensitivityTargetingActual() * new Vector2(this.m_acceleration.y * 5f, this.m_acceleration.x * 4f * (float)((!JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetInvertYMotionAiming()) ? 1 : -1));
			a += b;
		}
		this.m_yaw += a.x;
		// Keeps yaw in -180..180, the range SetPosition's side blend assumes.
		if (this.m_yaw < -180f)
		{
			this.m_yaw += 360f;
		}
		if (this.m_yaw > 180f)
		{
			this.m_yaw -= 360f;
		}
		float num = this.m_maxArmAngle + this.m_maxExtraPitch;
		// Pitch may go past the arm limit by m_maxExtraPitch; the excess tilts the extra-pitch
		// node instead of moving the arm.
		this.m_pitch = Mathf.Clamp(this.m_pitch + a.y, -num, num);
		this.SetPosition(true);
	}

	private void SetPosition(bool shouldSmooth)
	{
		Transform transform = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
		Vector3 position = transform.position;
		// Blend is 0 at yaw 0 or ±180 and 1 at ±90, so the height threshold shifts from the
		// forward to the side value.
		float num = Mathf.Lerp(this.m_heightTransitionForward, this.m_heightTransitionSide, 1f - Mathf.Abs((Mathf.Abs(this.m_yaw) / 180f - 0.5f) * 2f));
		// 1 when the ship is level and 0 when its nose points straight up or down.
		float t = Mathf.Abs(Vector3.Angle(Vector3.up, transform.forward) / 180f * 2f - 1f);
		// The height node sits above or below the ship depending on whether pitch is past the
		// threshold.
		Vector3 vector = position + Vector3.up * ((this.m_pitch >= num) ? 1f : -1f) * Mathf.Lerp(this.m_verticalOffset, this.m_verticalOffsetWhenShipPitched, t);
		if (shouldSmooth)
		{
			Vector3 vector2 = position + Vector3.up * 1f * Mathf.Lerp(this.m_verticalOffset, this.m_verticalOffsetWhenShipPitched, t);
			Vector3 vector3 = position + Vector3.up * -1f * Mathf.Lerp(this.m_verticalOffset, this.m_verticalOffsetWhenShipPitched, t);
			Vector3 vector4 = vector2 - this.m_heightNode.position;
			Vector3 vector5 = vector3 - this.m_heightNode.position;
			// 0 midway between the upper and lower spots, 1 at either one.
			float num2 = Mathf.Clamp01(Mathf.Abs(vector4.magnitude / (vector4.magnitude + vector5.magnitude) - 0.5f) * 2f);
			float num3 = Mathf.Abs(this.m_pitch - num);
			// Fast pitch changes far from the threshold cut the transition time toward the mid
			// value.
			float t2 = 1f - Mathf.Clamp01(Mathf.InverseLerp(this.m_heightTransitionSpeedThresholdDead, this.m_heightTransitionSpeedThresholdMax, num3));
			float num4 = Mathf.Lerp(this.m_heightTransitionTimeMid, this.m_heightTransitionTime, Mathf.Clamp01(num2 * t2));
			// Scaled by timeScale so slow motion keeps the same apparent transition.
			this.m_heightNode.position = Vector3.SmoothDamp(this.m_heightNode.position, vector, ref this.m_transitionVelocity, num4 * Time.timeScale);
		}
		else
		{
			this.m_heightNode.position = vector;
		}
		float num5 = Mathf.Clamp(this.m_pitch / this.m_maxArmAngle, -1f, 1f);
		float num6 = Mathf.Cos(0.017453292f * this.m_pitch);
		Vector3 vector6 = new Vector3(-num6 * Mathf.Sin(0.017453292f * this.m_yaw), 0f, -num6 * Mathf.Cos(0.017453292f * this.m_yaw));
		float f = Vector3.Angle(transform.forward, vector6) * 0.017453292f;
		// Radius of an ellipse with front and side semi-axes at the angle between ship forward and
		// view direction.
		float num7 = Mathf.Pow(this.m_orbitOffsetMaxFront, 2f) * Mathf.Pow(Mathf.Sin(f), 2f);
		float num8 = Mathf.Pow(this.m_orbitOffsetMaxSide, 2f) * Mathf.Pow(Mathf.Cos(f), 2f);
		float num9 = this.m_orbitOffsetMaxFront * this.m_orbitOffsetMaxSide / Mathf.Sqrt(num7 + num8);
		// Offset grows with |pitch| / m_maxArmAngle, so level views orbit at the height node
		// itself.
		this.m_orbitNode.position = this.m_heightNode.position + Mathf.Abs(num5) * num9 * vector6.normalized;
		float num10 = Mathf.Clamp(this.m_pitch, -this.m_maxArmAngle, this.m_maxArmAngle);
		float num11 = Mathf.Cos(0.017453292f * num10);
		Vector3 normalized = new Vector3(num11 * Mathf.Sin(0.017453292f * this.m_yaw), Mathf.Sin(0.017453292f * num10), num11 * Mathf.Cos(0.017453292f * this.m_yaw)).normalized;
		this.m_cameraArm.position = this.m_orbitNode.position - normalized * this.m_armLength;
		this.m_cameraArm.rotation = Quaternion.LookRotation(this.m_orbitNode.position - this.m_cameraArm.position, Vector3.up);
		float num12 = 0f;
		if (Mathf.Abs(this.m_pitch) >= this.m_maxArmAngle)
		{
			// Remainder past the arm limit, as a fraction of m_maxExtraPitch, tilts the view
			// further.
			num12 = -Mathf.Clamp(this.m_pitch % this.m_maxArmAngle / this.m_maxExtraPitch, -1f, 1f);
		}
		this.m_cameraExtraPitchNodeArm.localRotation = Quaternion.AngleAxis(num12 * this.m_maxExtraPitch, Vector3.right);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawLine(base.transform.position, this.m_heightNode.position);
		Gizmos.DrawLine(this.m_heightNode.position, this.m_orbitNode.position);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(this.m_orbitNode.position, this.m_cameraArm.position);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(this.m_cameraExtraPitchNodeArm.position, this.m_cameraExtraPitchNodeArm.position + this.m_cameraExtraPitchNodeArm.forward * 15f);
	}

	[SerializeField]
	private Transform m_heightNode;

	[SerializeField]
	private Transform m_orbitNode;

	[SerializeField]
	private Transform m_cameraArm;

	[SerializeField]
	private Transform m_cameraExtraPitchNodeArm;

	[SerializeField]
	private float m_verticalOffset;

	[SerializeField]
	private float m_verticalOffsetWhenShipPitched;

	[SerializeField]
	private float m_orbitOffsetMaxSide;

	[SerializeField]
	private float m_orbitOffsetMaxFront;

	[SerializeField]
	private float m_armLength;

	[SerializeField]
	private float m_maxArmAngle;

	[SerializeField]
	private float m_maxExtraPitch;

	[SerializeField]
	private float m_heightTransitionForward;

	[SerializeField]
	private float m_heightTransitionSide;

	[SerializeField]
	private float m_heightTransitionSpeedThresholdDead;

	[SerializeField]
	private float m_heightTransitionSpeedThresholdMax;

	[SerializeField]
	private float m_heightTransitionTime;

	[SerializeField]
	private float m_heightTransitionTimeMid;

	[SerializeField]
	private float m_sensitivityVertical;

	[SerializeField]
	private float m_sensitivityHorizontal;

	[SerializeField]
	private float m_accelerationFactor;

	[SerializeField]
	private float m_maxAcceleration;

	[SerializeField]
	private float m_applyDampingThreshold;

	[SerializeField]
	private float m_damping;

	private float m_pitch;

	private float m_yaw;

	private Vector3 m_transitionVelocity;

	private Vector2 m_motion;

	private Vector2 m_acceleration;
}
