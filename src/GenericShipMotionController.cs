/*
 * Moves a ship by way of a parallel transform job that has three modes: a forward intro glide, a
 * parented glide toward a local offset, and free flight. Free flight applies drag, angular
 * damping, roll correction, strafing, RCS thrust and optional blending toward another moving
 * target. Main-thread calls such as Accelerate, RotateTowards, Kick and the per-frame setters only
 * change the component's ShipInfo. DoRegularUpdateJob reads the ShipInfo and ShipInfoConstant
 * entries at each transform's index, moves that transform and writes the updated ShipInfo back to
 * the array, and SetShipInfoPost then replaces the component's copy. Tick, on the fixed update
 * list, drives engine exhaust and audio from the velocity.
 */
using WingroveAudio;
using JalreFen;
using UnityEngine.Jobs;
using UnityEngine;
using Unity.Collections;

public class GenericShipMotionController : ShipMotionControllerBase, UpdateList.ManualUpdateable {
	/// <summary>
	/// Per-transform job; entry i of both arrays must belong to transform i, and only m_shipInfo is
	/// written back.
	/// </summary>
	public struct DoRegularUpdateJob : IJobParallelForTransform
	{
		public NativeArray<ShipInfo> m_shipInfo;
		[ReadOnly]
		public NativeArray<ShipInfoConstant> m_shipInfoConstant;
		public float m_deltaTime;

		public void Execute(int index, TransformAccess transform)
		{
			ShipInfo shipInfo = m_shipInfo[index];
			ShipInfoConstant constantInfo = this.m_shipInfoConstant[index];

			// Mode 2 is checked first, so a ship in its intro glide ignores parented and
			// free-flight handling until the glide ends.
			if (shipInfo.m_inParentedMode == 2)
			{
				ExecuteIntroMovement(ref shipInfo, ref constantInfo, transform, index);
			} else if (shipInfo.m_inParentedMode == 1)
			{
				ExecuteParented(ref shipInfo, ref constantInfo, transform, index);
			} else
			{
				ExecuteRegular(ref shipInfo, ref constantInfo, transform, index);
			}
		}

		void ExecuteIntroMovement(ref ShipInfo thisShipInfo, ref ShipInfoConstant thisShipInfoConstant, TransformAccess transform, int index)
		{
			// Speed rises with the distance left: 400 or less gives 300, 800 or more gives 2000,
			// and 600 gives 1150, so the ship decelerates as it arrives.
			float speed = Mathf.Lerp(300f, 2000f, Mathf.Clamp01(Mathf.InverseLerp(400f, 800f, thisShipInfo.m_introMovementLength)));

			// Capping at the remaining length means the glide never overshoots; at 1150 units/s
			// and dt 0.02 it moves 23 units.
			float distToMove = Mathf.Min(thisShipInfo.m_introMovementLength, speed * m_deltaTime);
			thisShipInfo.m_introMovementLength -= distToMove;

			// Once nothing is left to move, the ship drops to free flight with the velocity
			// derived below. A zero deltaTime also gives zero here.
			if (distToMove <= 0f)
			{
				thisShipInfo.m_inParentedMode = 0;
			}

			// Moves along the ship's own forward axis, which DoIntroMovement first backed the ship
			// away along.
			Vector3 move = transform.rotation * Vector3.forward * distToMove;
			transform.localPosition += move;

			if (m_deltaTime != 0f)
				thisShipInfo.m_currentVelocity = move / m_deltaTime;
			thisShipInfo.m_lastFrameVelocity = thisShipInfo.m_currentVelocity;

			thisShipInfo.m_lastPosition = transform.position;

			m_shipInfo[index] = thisShipInfo;
		}

		void ExecuteParented(ref ShipInfo thisShipInfo, ref ShipInfoConstant thisShipInfoConstant, TransformAccess transform, int index)
		{
			// The approach ramps up; with the default rate 2 and max 10, the lerp speed reaches
			// its cap after 5 seconds of parenting.
			thisShipInfo.m_parentedModeLerpSpeed += m_deltaTime * thisShipInfoConstant.m_parentedModeLerpSpeedIncreaseRate;

			if (thisShipInfo.m_parentedModeLerpSpeed > thisShipInfoConstant.m_parentedModeLerpSpeedMax)
			{
				thisShipInfo.m_parentedModeLerpSpeed = thisShipInfoConstant.m_parentedModeLerpSpeedMax;
			}

			// The lerp fraction is dt times the ramped speed, clamped to 1. At speed 10 and dt 0.1
			// the ship snaps straight onto the target offset.
			transform.localPosition = Vector3.Lerp(transform.localPosition, thisShipInfo.m_parentedModeLocalPositionTarget, Mathf.Clamp01(m_deltaTime * thisShipInfo.m_parentedModeLerpSpeed));
			transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, Mathf.Clamp01(m_deltaTime * thisShipInfo.m_parentedModeLerpSpeed));

			// Velocity is measured from world-space movement, so it includes the parent's own
			// motion. That velocity carries into free flight after ExitParentedMode.
			Vector3 posMove = transform.position - thisShipInfo.m_lastPosition;
			if (m_deltaTime != 0f)
				thisShipInfo.m_currentVelocity = posMove / m_deltaTime;

			thisShipInfo.m_lastFrameVelocity = thisShipInfo.m_currentVelocity;
			thisShipInfo.m_lastPosition = transform.position;

			m_shipInfo[index] = thisShipInfo;
		}

		void ExecuteRegular(ref ShipInfo thisShipInfo, ref ShipInfoConstant thisShipInfoConstant, TransformAccess transform, int index)
		{
			Vector3 resultPos = transform.position;
			Quaternion targetRot = transform.rotation;

			Vector3 curVel = thisShipInfo.m_currentVelocity;
			float slowDown = thisShipInfoConstant.m_slowdown;
			// Drag: each call made by AimingUtils.Do60FPS scales velocity by 1 - clamp01(slowdown
			// * dt); slowdown 3 with dt 1/60 keeps 95% per call.
			AimingUtils.Do60FPS((dt) =>
			{
				FastVectors.MultiplyModify(ref curVel, 1f - Mathf.Clamp01(slowDown * dt));
			}, m_deltaTime);

			thisShipInfo.m_currentVelocity = curVel;

			float tgtTurnMag;
			Vector3 tgtTurnDir;
			// Angular velocity is a quaternion whose angle is read as degrees per second;
			// ToAngleAxis yields 0..360, wrapped below into -180..180.
			thisShipInfo.m_currentAngularVelocity.ToAngleAxis(out tgtTurnMag, out tgtTurnDir);

			if (Mathf.Abs(tgtTurnMag) > 0f)
			{
				if (tgtTurnMag > 180f)
				{
					tgtTurnMag = -360f + tgtTurnMag;
				}
				if (tgtTurnMag < -180f)
				{
					tgtTurnMag = 360f + tgtTurnMag;
				}

				float rotSlow = thisShipInfoConstant.m_rotateSlowdown;
				AimingUtils.Do60FPS((dt) =>
				{
					tgtTurnMag -= Mathf.Clamp01(dt * tgtTurnMag) * rotSlow;
				}, m_deltaTime);

				// Damped spin is then capped at ±m_maxRotateVel before being stored back.
				tgtTurnMag = Mathf.Clamp(tgtTurnMag, -thisShipInfoConstant.m_maxRotateVel, thisShipInfoConstant.m_maxRotateVel);

				thisShipInfo.m_currentAngularVelocity = Quaternion.AngleAxis(tgtTurnMag, tgtTurnDir);
			}

			Vector3 point = targetRot * Vector3.forward;
			float dotPoint = Vector3.Dot(point, Vector3.up);
			// |dot| < 0.95 skips roll correction when the nose is within about 18 degrees of
			// straight up or down, where LookRotation with world up becomes unstable.
			if (Mathf.Abs(dotPoint) < 0.95f && thisShipInfo.m_ignoreRealignThisFrame == 0)
			{
				Quaternion currentRotation = targetRot;
				Quaternion finalRotation = Quaternion.LookRotation(point, Vector3.up);
				// Turns toward the same forward direction with no roll, at m_returnToUpSpeed
				// degrees per second.
				targetRot = Quaternion.RotateTowards(currentRotation, finalRotation, thisShipInfoConstant.m_returnToUpSpeed * m_deltaTime);
			}
			// IgnoreRealign therefore lasts for one regular-mode job run only.
			thisShipInfo.m_ignoreRealignThisFrame = 0;

			if (thisShipInfo.m_alignBlendFactor == 0f)
			{
				thisShipInfo.m_blendedLastFrame = 0;
				Vector3 finalOffsetSpeed = FastVectors.Multiply(thisShipInfo.m_currentVelocity, m_deltaTime);
				FastVectors.AddModify(ref resultPos, finalOffsetSpeed);

				thisShipInfo.m_lastFrameVelocity = thisShipInfo.m_currentVelocity;

				// regular mode rotation
				float angle = tgtTurnMag;
				Vector3 axis = tgtTurnDir;
				if (Mathf.Abs(angle) > 0f)
				{
					// The angle is degrees per second, so 90 at dt 0.02 turns 1.8 degrees this
					// frame.
					targetRot = Quaternion.AngleAxis(angle * m_deltaTime, axis) * targetRot;
				}
				point = targetRot * Vector3.forward;
				float strafeValue = thisShipInfo.m_strafeSpeed;

				// alternate strafing system, apply a local sideways force based on current forward dir
				if (strafeValue != 0f)
				{
					float curMag = thisShipInfo.m_currentVelocity.magnitude;
					// Strafe direction is the horizontal sideways vector cross(forward, up) unless
					// the nose is near vertical, where the ship's local right is used instead.
					if (Mathf.Abs(Vector3.Dot(point, Vector3.up)) < 0.95f)
					{
						// Strafe speed is a fraction of current speed: strafe 0.5 at speed 40 and
						// dt 0.1 shifts 2 units sideways.
						Vector3 tempVec = FastVectors.Multiply(Vector3.Cross(point, Vector3.up), strafeValue * curMag * m_deltaTime);
						resultPos = FastVectors.Add(resultPos, tempVec);
					} else
					{
						Vector3 tempVec = FastVectors.Multiply(targetRot * Vector3.right, strafeValue * curMag * m_deltaTime);
						resultPos = FastVectors.Add(resultPos, tempVec);
					}
				}
				
				// RCS THRUSTER MODE
				float curMovementMagn = thisShipInfo.m_rcsMovementTarget.magnitude;
				Vector3 movementNorm = FastVectors.SafeNormalized(thisShipInfo.m_rcsMovementTarget.normalized);
				Vector3 speedVec = FastVectors.Multiply(movementNorm, thisShipInfo.m_currentRcsSpeed);
				Vector3 rcsMove = FastVectors.Multiply(speedVec, m_deltaTime);
				FastVectors.AddModify(ref resultPos, rcsMove);

				// RCS motion is added to the reported velocity but not to m_currentVelocity, so
				// drag never acts on it.
				FastVectors.AddModify(ref thisShipInfo.m_lastFrameVelocity, speedVec);

				// recycle value to use for any vec
				curMovementMagn = curMovementMagn - thisShipInfo.m_currentRcsSpeed;
				// Speed steps toward the target magnitude by at most acceleration*dt and never
				// overshoots: target 10, current 4, acceleration 20, dt 0.1 gives 4 + min(2, 6) =
				// 6.
				thisShipInfo.m_currentRcsSpeed += Mathf.Clamp(Mathf.Sign(curMovementMagn) * thisShipInfoConstant.m_rcsSpeedAcceleration * m_deltaTime, -Mathf.Abs(curMovementMagn), Mathf.Abs(curMovementMagn));

				thisShipInfo.m_currentRcsSpeed = Mathf.Clamp(thisShipInfo.m_currentRcsSpeed, 0f, thisShipInfoConstant.m_rcsSpeedMax);
			}
			else
			{
				thisShipInfo.m_blendedLastFrame = 1;

				// Blend mode: velocity is mixed toward the target's velocity by the blend factor,
				// and normal motion is added back scaled by m_regularMotionAmount.
				Vector3 blendVelocity = FastVectors.Lerp(thisShipInfo.m_currentVelocity, thisShipInfo.m_alignToVelocity, thisShipInfo.m_alignBlendFactor);

				Vector3 posFinal = FastVectors.Multiply(blendVelocity, m_deltaTime);
				FastVectors.AddModify(ref resultPos, posFinal);

				posFinal = FastVectors.Multiply(thisShipInfo.m_currentVelocity, m_deltaTime * thisShipInfo.m_regularMotionAmount);

				FastVectors.AddModify(ref resultPos, posFinal);

				thisShipInfo.m_lastFrameVelocity = FastVectors.Add((FastVectors.Multiply(thisShipInfo.m_currentVelocity, thisShipInfo.m_regularMotionAmount)), blendVelocity);

				Vector3 posTarget = thisShipInfo.m_alignToBlendTargetPosition;
				Vector3 posGoBack = resultPos;
				// Then position is pulled toward the world-space target point; the pull is folded
				// into the reported velocity so predictions match the actual movement.
				resultPos = FastVectors.Lerp(resultPos, posTarget, Mathf.Clamp01(thisShipInfo.m_alignBlendFactor * m_deltaTime * thisShipInfo.m_alignStrength * 3f));

				Vector3 deltaThis = FastVectors.Subtract(resultPos, posGoBack);

				if (m_deltaTime > 0f)
					FastVectors.AddModify(ref thisShipInfo.m_lastFrameVelocity, FastVectors.Divide(deltaThis, m_deltaTime));

				// Rotation is pulled toward the target rotation at two thirds of the position pull
				// rate.
				targetRot = Quaternion.Lerp(targetRot, thisShipInfo.m_targetBlendRotation, Mathf.Clamp01(thisShipInfo.m_alignBlendFactor * m_deltaTime * thisShipInfo.m_alignStrength * 2f));

				// multiply in the rotation too, in case we move to meet target (will look prettier this way)
				float angle = tgtTurnMag;
				Vector3 axis = tgtTurnDir;
				if (Mathf.Abs(angle) > 0f)
				{
					targetRot = Quaternion.AngleAxis(angle * m_deltaTime * thisShipInfo.m_regularMotionAmount, axis) * targetRot;
				}
				// RCS speed is dropped so that thrust restarts from zero when free flight resumes.
				thisShipInfo.m_currentRcsSpeed = 0f;
			}

			// These are per-frame inputs: they are cleared after each free-flight step, so callers
			// must set them again before every job run.
			thisShipInfo.m_alignBlendFactor = 0f;
			thisShipInfo.m_regularMotionAmount = 1f;
			thisShipInfo.m_alignStrength = 0f;
			thisShipInfo.m_rcsMovementTarget = Vector3.zero;
			thisShipInfo.m_strafeSpeed = 0f;

			transform.position = resultPos;
			transform.rotation = targetRot;

			m_shipInfo[index] = thisShipInfo;
		}
	};

    /// <summary>
    /// Per-ship state the job reads and writes; int fields act as flags.
    /// </summary>
    public struct ShipInfo
	{
		public Vector3 m_currentVelocity;
		public Quaternion m_currentAngularVelocity;
		public int m_ignoreRealignThisFrame;
		/// <summary>
		/// Zero selects plain free flight; any other value selects the blend branch for the frame.
		/// </summary>
		public float m_alignBlendFactor;
		public float m_regularMotionAmount;
		public float m_strafeSpeed;
		public float m_alignStrength;
		public Vector3 m_lastFrameVelocity;
		public Vector3 m_alignToVelocity;
		public Vector3 m_alignToBlendTargetPosition;
		public Quaternion m_targetBlendRotation;

		public int m_inParentedMode; // 0 = not, 1 = parented, 2 = intro moving
		public float m_introMovementLength;
		public float m_parentedModeLerpSpeed;
		public Vector3 m_parentedModeLocalPositionTarget;
		public Vector3 m_lastPosition;

		public Vector3 m_rcsMovementTarget;
		public float m_currentRcsSpeed;

		/// <summary>
		/// Set to 1 when the last free-flight step blended, which makes GetPredictVelocity return
		/// the raw velocity.
		/// </summary>
		public int m_blendedLastFrame;
	};

	/// <summary>
	/// Tuning values copied once in Awake; the job reads them but never writes them.
	/// </summary>
	public struct ShipInfoConstant
	{
		public float m_slowdown;
		public float m_rotateSlowdown;
		public float m_maxRotateVel;
		public float m_returnToUpSpeed;
		public float m_parentedModeLerpSpeedIncreaseRate;
		public float m_parentedModeLerpSpeedMax;
		public float m_rcsSpeedMax;
		public float m_rcsSpeedAcceleration;
	};

	[SerializeField] float m_maxSpeed;
	[SerializeField] float m_slowdown;
	[SerializeField] float m_acceleration;
	[SerializeField] float m_rotateAcceleration;
	[SerializeField] float m_rotateSlowdown;
	[SerializeField] float m_maxRotateVel;
	[SerializeField] float m_returnToUpSpeed;
	[SerializeField] float m_angRotMaxNorm;
	[SerializeField] float m_parentedModeLerpSpeedMax = 10f;
	[SerializeField] float m_parentedModeLerpSpeedIncreaseRate = 2f;

	[SerializeField] float m_angularVelocityKickMultiplier = 4f;
	[SerializeField] float m_velocityKickMultiplier = 4f;
	[SerializeField] float m_velocityOrAngularDistance = 20f;

	[SerializeField] WingroveAudioVoice m_engineVoice;
	[SerializeField] EffectEngineExhaustController m_leftEngine;
	[SerializeField] EffectEngineExhaustController m_rightEngine;

	[SerializeField] bool m_canDoIntroMovement = true;

	[SerializeField] ReactorDrivenSystem m_reactorSettingOptional;

	[SerializeField] ShipEngineNacelle[] m_engineNacelles;
	[SerializeField] SetParameterDegradeOverTime m_engineChangeDegrade;

	[SerializeField] float m_rcsMovementMaxSpeed;
	[SerializeField] float m_rcsMovementAcceleration;

	/// <summary>
	/// Main-thread copy of the job state that the setters below modify.
	/// </summary>
	ShipInfo m_shipInfo;
	ShipInfoConstant m_shipInfoConstant;

	bool m_useReactorSettingForMotion;

	bool m_hasEngineEffect;
	float m_previousEngineValue;
	bool m_hasEngineVoice;

	Transform m_transform;

	void Awake()
	{
		// With no reactor set, IsFunctionalMultiplier always returns 1.
		m_useReactorSettingForMotion = m_reactorSettingOptional != null;

		m_transform = transform;
		// Copied once here; later edits to these serialized fields do not reach the job.
		// m_maxSpeed and m_acceleration are used only on the main thread.
		m_shipInfoConstant = new ShipInfoConstant();
		m_shipInfoConstant.m_maxRotateVel = m_maxRotateVel;
		m_shipInfoConstant.m_parentedModeLerpSpeedIncreaseRate = m_parentedModeLerpSpeedIncreaseRate;
		m_shipInfoConstant.m_parentedModeLerpSpeedMax = m_parentedModeLerpSpeedMax;
		m_shipInfoConstant.m_returnToUpSpeed = m_returnToUpSpeed;
		m_shipInfoConstant.m_rotateSlowdown = m_rotateSlowdown;
		m_shipInfoConstant.m_slowdown = m_slowdown;
		m_shipInfoConstant.m_rcsSpeedMax = m_rcsMovementMaxSpeed;
		m_shipInfoConstant.m_rcsSpeedAcceleration = m_rcsMovementAcceleration;

		m_shipInfo = new ShipInfo();
		m_shipInfo.m_currentAngularVelocity = Quaternion.identity;
		m_shipInfo.m_targetBlendRotation = Quaternion.identity;
		m_shipInfo.m_introMovementLength = 0f;

		if (m_leftEngine != null)
		{
			m_hasEngineEffect = true;
		}

		if (m_engineVoice != null)
		{
			m_hasEngineVoice = true;
		}
	}

	public void DoIntroMovement(float dist)
	{
		if (m_canDoIntroMovement)
		{
			// Backs the ship off by dist along its forward axis, and mode 2 then glides it forward
			// the same distance to where it started.
			transform.position -= transform.forward * dist;
			m_shipInfo.m_introMovementLength = dist;
			m_shipInfo.m_inParentedMode = 2;
		}
	}

	public override Transform GetTransform()
	{
		return m_transform;
	}

	public void SetManeuverValues(float maxSpeed, float rotateAcceleration)
	{
		m_maxSpeed = maxSpeed;
		m_rotateAcceleration = rotateAcceleration;
	}

	public void SetEngine(bool right, EffectEngineExhaustController engineEffect)
	{
		if (right)
			m_rightEngine = engineEffect;
		else
		{
			m_leftEngine = engineEffect;

			if (m_leftEngine != null)
			{
				m_hasEngineEffect = true;
			}
		}
	}

	public void Kick(Vector3 forceWorldDirection, Vector3 forceWorldPos)
	{
		// Uses the hit point in local space and the force in local space; their cross product
		// gives the spin axis.
		Vector3 otherDir = transform.worldToLocalMatrix.MultiplyPoint(forceWorldPos);
		Vector3 dir = transform.worldToLocalMatrix.MultiplyVector(forceWorldDirection);

		Vector3 addRotAxis = Vector3.Cross(otherDir.normalized, dir.normalized);

		float dirMag = forceWorldDirection.magnitude;
		// The split depends on force size: with distance 20 and force magnitude 5, change is 0.25,
		// so 25% goes to spin and 75% to linear velocity.
		float change = Mathf.Clamp01(dirMag / m_velocityOrAngularDistance);
		// With the default multiplier 4, that force adds 5 * 4 * 0.25 = 5 degrees per second of
		// spin.
		Quaternion addRot = Quaternion.AngleAxis(forceWorldDirection.magnitude * m_angularVelocityKickMultiplier * change, addRotAxis);
		m_shipInfo.m_currentAngularVelocity = addRot * m_shipInfo.m_currentAngularVelocity;

		// and 0.75 * 4 = 3 times the force vector as linear velocity; Accelerate's speed cap does
		// not apply here.
		m_shipInfo.m_currentVelocity += forceWorldDirection * (1f - change) * m_velocityKickMultiplier;
	}

	public bool DoAvoidIfNecessary(float evasiveness)
    {
		bool needToAvoid = false;
		// Bit mask for the single collision-damage layer.
		int layer = 1 << LayerMask.NameToLayer("CollisionBasedDamage");

		RaycastHit info;
		// Evasiveness widens the probe: 1 gives a 150-unit range and a 20-unit radius.
		float maxRaycastDist = 100f + (evasiveness * 50f);
		float sphereWidth = 15f + (5f * evasiveness);

		if (Physics.SphereCast(transform.position, sphereWidth, transform.forward, out info, maxRaycastDist, layer))
		{
			needToAvoid = true;
			Quaternion rotR = UnityEngine.Quaternion.AngleAxis(30f, UnityEngine.Vector3.up);
			Quaternion rotL = UnityEngine.Quaternion.AngleAxis(-30f, UnityEngine.Vector3.up);

			Quaternion rotU = UnityEngine.Quaternion.AngleAxis(-30f, UnityEngine.Vector3.forward);
			Quaternion rotD = UnityEngine.Quaternion.AngleAxis(30f, UnityEngine.Vector3.forward);

			// Probes at 30 degrees right, then left, then around the world forward axis, and
			// steers toward the first clear one; if all three are blocked, it uses the last
			// rotation.
			if (Physics.Raycast(transform.position, rotR * transform.forward, maxRaycastDist, layer))
			{
				if (Physics.Raycast(transform.position, rotL * transform.forward, maxRaycastDist, layer))
				{
					if (Physics.Raycast(transform.position, rotU * transform.forward, maxRaycastDist, layer))
					{
						RotateTowards(rotD * transform.rotation);
					} else
					{
						RotateTowards(rotU * transform.rotation);
					}
				}
				else
				{
					RotateTowards(rotL * transform.rotation);
				}
			}
			else
			{
				RotateTowards(rotR * transform.rotation);
			}

			// Avoidance always asks for full speed, so Accelerate moves by its per-frame
			// acceleration limit.
			Accelerate(m_maxSpeed);
		}

		return needToAvoid;
    }

	public override void Accelerate(float delta)
	{
		if (delta > 0f)
		{
			// Thrust is along the nose, limited to acceleration*dt and to |delta|, using the
			// main-thread Time.deltaTime rather than the job's.
			m_shipInfo.m_currentVelocity += transform.forward * Mathf.Clamp(Time.deltaTime * GetAcceleration(), 0f, Mathf.Abs(delta));
		}
		else
		{
			// A zero or negative delta brakes against the current velocity at one eighth of the
			// acceleration, never past zero speed.
			m_shipInfo.m_currentVelocity -= m_shipInfo.m_currentVelocity.normalized * Mathf.Clamp(Time.deltaTime * GetAcceleration(), 0f, Mathf.Abs(m_shipInfo.m_currentVelocity.magnitude)) * 0.125f;
		}
		if (m_shipInfo.m_currentVelocity.magnitude > m_maxSpeed)
			m_shipInfo.m_currentVelocity = m_maxSpeed * m_shipInfo.m_currentVelocity.normalized;
	}

	public void AccelerateBeyond()
	{
		// Ten times normal thrust with no speed cap and no reactor gating; the next Accelerate
		// call clamps speed back to m_maxSpeed.
		m_shipInfo.m_currentVelocity += transform.forward * Time.deltaTime * m_acceleration * 10f;
	}

	public override void RotateTowards(Quaternion towards)
	{
		Quaternion cur = transform.rotation;

		// World-space rotation still needed to reach the target, wrapped to -180..180 so that the
		// shorter way round is taken.
		Quaternion change = towards * Quaternion.Inverse(cur);
		float mag;
		Vector3 axis;
		change.ToAngleAxis(out mag, out axis);

		if (mag > 180f)
		{
			mag = -360f + mag;
		}
		if (mag < -180f)
		{
			mag = 360f + mag;
		}

		if (mag != 0f)
		{
			// The added spin scales with how far there is left to turn: acceleration 90, dt 0.02,
			// 30 of m_angRotMaxNorm 60 gives 0.9 degrees per second, clamped to the remaining
			// angle.
			Quaternion rot = Quaternion.AngleAxis(Mathf.Clamp(GetAngularAcceleration() * Time.deltaTime * Mathf.Clamp(mag / m_angRotMaxNorm, -1f, 1f), -Mathf.Abs(mag), Mathf.Abs(mag)), axis);

			// accelerate towards
			m_shipInfo.m_currentAngularVelocity = rot * m_shipInfo.m_currentAngularVelocity;
		}
	}

	public override void RotateTowards(Quaternion towards, float maneuverMultiply)
	{
		Quaternion cur = transform.rotation;

		Quaternion change = towards * Quaternion.Inverse(cur);
		float mag;
		Vector3 axis;
		change.ToAngleAxis(out mag, out axis);

		if (mag > 180f)
		{
			mag = -360f + mag;
		}
		if (mag < -180f)
		{
			mag = 360f + mag;
		}

		if (mag != 0f)
		{
			// Same as the overload above, but maneuverMultiply scales the spin before the clamp to
			// the remaining angle.
			Quaternion rot = Quaternion.AngleAxis(Mathf.Clamp(GetAngularAcceleration() * Time.deltaTime * Mathf.Clamp(mag / m_angRotMaxNorm, -1f, 1f) * maneuverMultiply, -Mathf.Abs(mag), Mathf.Abs(mag)), axis);
			m_shipInfo.m_currentAngularVelocity = rot * m_shipInfo.m_currentAngularVelocity;
		}
	}

	// need to call this before rotating or accelerating when you want to avoid an asteroid for example
	public void IgnoreRealign()
	{
		m_shipInfo.m_ignoreRealignThisFrame = 1;
	}

	public float GetAcceleration()
	{
		return IsFunctionalMultiplier() * m_acceleration;
	}

	public float GetAngularAcceleration()
	{
		return IsFunctionalMultiplier() * m_rotateAcceleration;
	}

	public override float GetMaxSpeed()
	{
		return m_maxSpeed;
	}

	public override Vector3 GetVelocity()
	{
		return m_shipInfo.m_lastFrameVelocity;
	}

	public override Vector3 GetPredictVelocity()
	{
		// While parented or blending, heading does not drive motion, so raw velocity is returned.
		if (m_shipInfo.m_inParentedMode == 1 || m_shipInfo.m_blendedLastFrame == 1)
		{
			return m_shipInfo.m_lastFrameVelocity;
		}
		// Otherwise 90% actual velocity and 10% the same speed along the nose, biasing the
		// prediction toward the ship's heading.
		return Vector3.Lerp(m_shipInfo.m_lastFrameVelocity.magnitude * transform.forward, m_shipInfo.m_lastFrameVelocity, 0.9f);
	}

	public void SetStrafeSpeedForFrame(float sA)
	{
		m_shipInfo.m_strafeSpeed = sA;
	}

	public override void SetBlendStateForFrame(IBlendableMotionTarget toBlendWith, float blendAmt, float regularMotionAmount, Vector3 blendTargetLocalSpacePosition, Quaternion targetRotation, float alignStrength)
	{
		m_shipInfo.m_alignStrength = alignStrength;
		m_shipInfo.m_alignToVelocity = toBlendWith.GetVelocity();
		// The target point is converted to world space using the target's transform at the time of
		// this call.
		m_shipInfo.m_alignToBlendTargetPosition = toBlendWith.GetTransform().localToWorldMatrix.MultiplyPoint(blendTargetLocalSpacePosition);
		m_shipInfo.m_alignBlendFactor = blendAmt;
		m_shipInfo.m_regularMotionAmount = regularMotionAmount;
		m_shipInfo.m_targetBlendRotation = targetRotation;
	}

	private void OnEnable()
	{
		// Awake runs first, so the engine flags used below are already set.
		Singleton<ShipMotionBatch>.Instance.RegisterShip(this);

		if (m_hasEngineEffect || m_hasEngineVoice)
		{
			UpdateList.RegisterFixedUpdate(this);
		}
	}

	private void OnDisable()
	{
		Singleton<ShipMotionBatch>.Instance.RemoveShip(this);

		if (m_hasEngineEffect || m_hasEngineVoice)
		{
			UpdateList.DeregisterFixedUpdate(this);
		}
	}

	public void Tick()
	{
		// Normalized forward speed: speed 50 of max 100 straight ahead gives 0.5, and flying
		// backwards gives a negative value that the clamps below turn to 0.
		float overallMagn = m_maxSpeed == 0f ? 0f : m_shipInfo.m_currentVelocity.magnitude / m_maxSpeed * Vector3.Dot(m_shipInfo.m_currentVelocity.normalized, transform.forward);

		if (m_hasEngineEffect)
		{
			m_leftEngine.SetAmount(Mathf.Clamp01(overallMagn));
			m_rightEngine.SetAmount(Mathf.Clamp01(overallMagn));
		}

		if (m_hasEngineVoice)
		{
			if (m_engineChangeDegrade != null)
			{
				// The degrade timer is refreshed only when the value drifts more than 0.25 from
				// the last refresh point.
				if (Mathf.Abs(m_previousEngineValue - overallMagn) > 0.25f)
				{
					m_engineChangeDegrade.Refresh();
					m_previousEngineValue = overallMagn;
				}
			}
			WingroveRoot.Instance.SetParameterForGameObject(AudioNames.GameSFXAudioEvents.VoiceParameters.CacheVal_EngineSpeed(), m_engineVoice.GetAudioVoiceTarget(), Mathf.Clamp01(overallMagn));
		}
	}

	public override bool IsInParentedMode()
	{
		return m_shipInfo.m_inParentedMode == 1;
	}

	public Quaternion GetAngularVelocity()
	{
		if (m_shipInfo.m_inParentedMode == 1)
		{
			return Quaternion.identity;
		}
		return m_shipInfo.m_currentAngularVelocity;
	}

	/// <summary>
	/// Returns a reference, so callers can change the state in place without a copy.
	/// </summary>
	public ref ShipInfo GetShipInfo()
	{
		return ref m_shipInfo;
	}

	public ShipInfoConstant GetConstantInfo()
	{
		return m_shipInfoConstant;
	}

	/// <summary>
	/// Overwrites the whole state, so setter changes made after the job's input was copied are
	/// lost.
	/// </summary>
	public void SetShipInfoPost(ref ShipInfo shipInfo)
	{
		m_shipInfo = shipInfo;
	}

	public void SetRCSMove(Vector3 dirNorm)
	{
		// Magnitudes above 1 are still capped in the job by m_rcsSpeedMax, which Awake sets from
		// the same field.
		m_shipInfo.m_rcsMovementTarget = dirNorm * m_rcsMovementMaxSpeed;
	}

	public void EnterParentedMode(Transform parent, Vector3 targetLocalOffset)
	{
		// Only from free flight, so a ship mid-intro cannot be parented.
		if (m_shipInfo.m_inParentedMode == 0)
		{
			m_shipInfo.m_parentedModeLerpSpeed = 0f;
			transform.parent = parent;
			// Seeds the last position so that the first parented velocity is measured from here.
			m_shipInfo.m_lastPosition = transform.position;
			m_shipInfo.m_inParentedMode = 1;
			m_shipInfo.m_parentedModeLocalPositionTarget = targetLocalOffset;
		}
	}

	public void SetParentedModeOffset(Vector3 targetLocalOffset)
	{
		// Restarting the ramp makes the move to a new offset start slowly.
		m_shipInfo.m_parentedModeLerpSpeed = 0f;
		m_shipInfo.m_parentedModeLocalPositionTarget = targetLocalOffset;
	}

	public float GetParentedModeDelta()
	{
		return (transform.localPosition - m_shipInfo.m_parentedModeLocalPositionTarget).magnitude;
	}

	public void ExitParentedMode()
	{
		if (m_shipInfo.m_inParentedMode == 1)
		{
			m_shipInfo.m_parentedModeLerpSpeed = 0f;
			// Returns the ship to the current spawning hierarchy, whereas
			// ExitParentedModePlayerShip puts the ship at the scene root.
			transform.parent = Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(true);
			m_shipInfo.m_inParentedMode = 0;
		}
	}

	public void ExitParentedModePlayerShip()
	{
		if (m_shipInfo.m_inParentedMode == 1)
		{
			m_shipInfo.m_parentedModeLerpSpeed = 0f;
			transform.parent = null;
			m_shipInfo.m_inParentedMode = 0;
		}
	}

	public float IsFunctionalMultiplier()
	{
		if (m_useReactorSettingForMotion)
		{
			if (m_reactorSettingOptional.GetCurrentFunctionalPowerUnits() <= 0)
			{
				// A reactor without power disables acceleration and turning entirely.
				return 0;
			}
		}
		return 1f;
	}
}
