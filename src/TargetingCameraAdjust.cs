/*
 * Drives an orbiting targeting camera from pan input, accelerometer input and saved settings. The
 * two input overrides only store values; each Update turns them into yaw and pitch in degrees,
 * applying inversion, momentum, sensitivity and acceleration, and then calls SetPosition.
 * SetPosition places a chain of serialized transforms: a height node above or below the ship, an
 * orbit node pushed out along the view on an ellipse, the camera arm a fixed length behind that
 * node, and an extra-pitch child that tilts further once pitch passes the arm limit.
 * InheritPosition seeds yaw and pitch from the main camera and places the chain without smoothing.
 */
using UnityEngine;

public class TargetingCameraAdjust : ShipCamera
{
	/// <summary>
	/// Last large pan input, taken before the saved sensitivity and acceleration are applied; it is
	/// replayed and decayed while input stays small, which gives the camera momentum.
	/// </summary>
	private Vector2 m_moveVelocity = Vector2.zero;

	public override void OnPanInput(Vector2 motion)
	{
		// Stored as given and read every Update; nothing in this class resets it, so the last
		// value keeps turning the camera until a new one arrives.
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
		// the current view; Mathf.Rad2Deg converts radians to degrees.
		this.m_yaw = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
		this.m_pitch = Mathf.Asin(forward.y) * Mathf.Rad2Deg;
		// Passing false snaps the height node straight to its target instead of easing it from its
		// old spot.
		this.SetPosition(false);
	}

	private void Update()
	{
		Vector2 input = new Vector2(this.m_motion.x * this.m_sensitivityHorizontal, this.m_motion.y * this.m_sensitivityVertical);
		if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetInvert())
		{
			input.y = -input.y;
		}
		// Small input keeps momentum: the stored velocity is added, then it loses
		// Clamp01(deltaTime*damping*60) of itself. For example, damping 0.1 at 60 fps removes 10%
		// per frame, and any product of 1 or more stops it at once.
		if (input.magnitude < this.m_applyDampingThreshold)
		{
			input += this.m_moveVelocity;
			this.m_moveVelocity -= this.m_moveVelocity * Mathf.Clamp01(Time.deltaTime * this.m_damping * 60f);
		}
		else
		{
			// Large input becomes the new momentum.
			this.m_moveVelocity = input;
		}
		input *= JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSensitivityTargetingActual();
		// Fast input is amplified: with accelerationFactor 2, a magnitude of 6 is scaled by 3
		// (capped at maxAcceleration), while anything under 2 stays at ×1.
		input *= Mathf.Clamp(input.magnitude / this.m_accelerationFactor, 1f, this.m_maxAcceleration);
		if (JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().UseGyroAim())
		{
			// Gyro tilt is added after acceleration, so it is never amplified. Accelerometer y
			// drives yaw (×5) and x drives pitch (×4), with a separate inversion setting.
			Vector2 gyroInput = JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetSensitivityTargetingActual() * new Vector2(this.m_acceleration.y * 5f, this.m_acceleration.x * 4f * (float)((!JalreFen.Singleton<SaveTypeAccess>.Instance.GetSystemData().GetData().GetInvertYMotionAiming()) ? 1 : -1));
			input += gyroInput;
		}
		// A single wrap keeps yaw within -180..180, provided one frame moves it by less than 360
		// degrees.
		this.m_yaw += input.x;
		if (this.m_yaw < -180f)
		{
			this.m_yaw += 360f;
		}
		if (this.m_yaw > 180f)
		{
			this.m_yaw -= 360f;
		}
		// Pitch may pass the arm limit by up to maxExtraPitch; the extra-pitch node shows that
		// surplus, not the arm.
		float pitchLimit = this.m_maxArmAngle + this.m_maxExtraPitch;
		this.m_pitch = Mathf.Clamp(this.m_pitch + input.y, -pitchLimit, pitchLimit);
		this.SetPosition(true);
	}

	private void SetPosition(bool shouldSmooth)
	{
		Transform shipTransform = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
		Vector3 position = shipTransform.position;
		// Pitch threshold for the height switch. The blend weight is 0 at yaw 0 or ±180, giving
		// the forward value, and 1 at ±90, giving the side value.
		float heightThreshold = Mathf.Lerp(this.m_heightTransitionForward, this.m_heightTransitionSide, 1f - Mathf.Abs((Mathf.Abs(this.m_yaw) / 180f - 0.5f) * 2f));
		// 0 when the ship's forward is horizontal (90 degrees from up) and 1 when it points
		// straight up or down; this picks between the two vertical offsets.
		float levelFactor = Mathf.Abs(Vector3.Angle(Vector3.up, shipTransform.forward) / 180f * 2f - 1f);
		// The height node goes above the ship when pitch is at or over the threshold, and below it
		// otherwise.
		Vector3 heightTarget = position + Vector3.up * ((this.m_pitch >= heightThreshold) ? 1f : -1f) * Mathf.Lerp(this.m_verticalOffset, this.m_verticalOffsetWhenShipPitched, levelFactor);
		if (shouldSmooth)
		{
			Vector3 upperTarget = position + Vector3.up * 1f * Mathf.Lerp(this.m_verticalOffset, this.m_verticalOffsetWhenShipPitched, levelFactor);
			Vector3 lowerTarget = position + Vector3.up * -1f * Mathf.Lerp(this.m_verticalOffset, this.m_verticalOffsetWhenShipPitched, levelFactor);
			Vector3 toUpper = upperTarget - this.m_heightNode.position;
			Vector3 toLower = lowerTarget - this.m_heightNode.position;
			// 0 when the height node is midway between the upper and lower spots, 1 when it sits
			// on either one.
			float nearSpotFactor = Mathf.Clamp01(Mathf.Abs(toUpper.magnitude / (toUpper.magnitude + toLower.magnitude) - 0.5f) * 2f);
			float pitchFromThreshold = Mathf.Abs(this.m_pitch - heightThreshold);
			// 1 while pitch is within the dead band around the threshold, falling to 0 at the max
			// band.
			float speedFactor = 1f - Mathf.Clamp01(Mathf.InverseLerp(this.m_heightTransitionSpeedThresholdDead, this.m_heightTransitionSpeedThresholdMax, pitchFromThreshold));
			// The slow m_heightTransitionTime is used only when the node rests at a spot and pitch
			// is near the threshold; midway, or far from the threshold, m_heightTransitionTimeMid
			// is used. m_transitionVelocity carries SmoothDamp state between frames.
			float transitionTime = Mathf.Lerp(this.m_heightTransitionTimeMid, this.m_heightTransitionTime, Mathf.Clamp01(nearSpotFactor * speedFactor));
			this.m_heightNode.position = Vector3.SmoothDamp(this.m_heightNode.position, heightTarget, ref this.m_transitionVelocity, transitionTime * Time.timeScale);
		}
		else
		{
			this.m_heightNode.position = heightTarget;
		}
		float armFraction = Mathf.Clamp(this.m_pitch / this.m_maxArmAngle, -1f, 1f);
		float cosPitch = Mathf.Cos(Mathf.Deg2Rad * this.m_pitch);
		// Horizontal direction opposite the yaw heading, shortened by cos(pitch). It is normalized
		// below, so it only sets which way the orbit node is pushed.
		Vector3 viewDirection = new Vector3(-cosPitch * Mathf.Sin(Mathf.Deg2Rad * this.m_yaw), 0f, -cosPitch * Mathf.Cos(Mathf.Deg2Rad * this.m_yaw));
		float viewAngle = Vector3.Angle(shipTransform.forward, viewDirection) * Mathf.Deg2Rad;
		float frontTerm = Mathf.Pow(this.m_orbitOffsetMaxFront, 2f) * Mathf.Pow(Mathf.Sin(viewAngle), 2f);
		float sideTerm = Mathf.Pow(this.m_orbitOffsetMaxSide, 2f) * Mathf.Pow(Mathf.Cos(viewAngle), 2f);
		// Polar radius of an ellipse: it equals the front value when the view lies along the
		// ship's forward (sin 0) and the side value at 90 degrees.
		float orbitOffset = this.m_orbitOffsetMaxFront * this.m_orbitOffsetMaxSide / Mathf.Sqrt(frontTerm + sideTerm);
		// The push grows with |pitch|: zero at pitch 0 and the full radius at the arm limit.
		this.m_orbitNode.position = this.m_heightNode.position + Mathf.Abs(armFraction) * orbitOffset * viewDirection.normalized;
		float armPitch = Mathf.Clamp(this.m_pitch, -this.m_maxArmAngle, this.m_maxArmAngle);
		float cosArmPitch = Mathf.Cos(Mathf.Deg2Rad * armPitch);
		Vector3 armDirection = new Vector3(cosArmPitch * Mathf.Sin(Mathf.Deg2Rad * this.m_yaw), Mathf.Sin(Mathf.Deg2Rad * armPitch), cosArmPitch * Mathf.Cos(Mathf.Deg2Rad * this.m_yaw)).normalized;
		// The arm direction uses the same sin/cos convention as InheritPosition, so the camera
		// sits armLength behind the orbit node and looks at it.
		this.m_cameraArm.position = this.m_orbitNode.position - armDirection * this.m_armLength;
		this.m_cameraArm.rotation = Quaternion.LookRotation(this.m_orbitNode.position - this.m_cameraArm.position, Vector3.up);
		float extraPitchFraction = 0f;
		if (Mathf.Abs(this.m_pitch) >= this.m_maxArmAngle)
		{
			// C# % keeps the sign of the dividend. With maxArm 60 and maxExtra 20, pitch 70 gives
			// 10/20 = 0.5 and an angle of -10 degrees, which tilts the view further up in Unity's
			// left-handed axes; pitch -70 gives +10.
			extraPitchFraction = -Mathf.Clamp(this.m_pitch % this.m_maxArmAngle / this.m_maxExtraPitch, -1f, 1f);
		}
		this.m_cameraExtraPitchNodeArm.localRotation = Quaternion.AngleAxis(extraPitchFraction * this.m_maxExtraPitch, Vector3.right);
	}

	/// <summary>
	/// Editor-only lines that trace the node chain and the final view direction.
	/// </summary>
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

	/// <summary>
	/// Pitch in degrees at which the arm stops rotating. Pitch is divided by it, so it must not be
	/// zero.
	/// </summary>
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

	/// <summary>
	/// Degrees: yaw 0 looks along world +z, and positive pitch looks up.
	/// </summary>
	private float m_pitch;

	private float m_yaw;

	private Vector3 m_transitionVelocity;

	private Vector2 m_motion;

	private Vector2 m_acceleration;
}
