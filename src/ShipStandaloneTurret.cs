/*
 * Aims a turret each tick from UpdateList and sets all of its weapons firing or idle together.
 * When the turret is disabled or its enable animation is running, it returns to rest. Otherwise it
 * leads the best target, using a random point on the target plus a difficulty-scaled evasiveness
 * offset. Tick converts the aim point to yaw and pitch in local space. UpdateAim smooths those
 * angles, clamps them and writes them to the rotation nodes. Firing needs the target within 1000
 * units and the aim node pointing within about 26 degrees of it.
 */
using UnityEngine;

public class ShipStandaloneTurret : MonoBehaviour, UpdateList.ManualUpdateable
{
	[SerializeField]
	private float m_aimSpeedDegrees = 90f;

	[SerializeField]
	private float m_aimAcceleration = 180f;

	[SerializeField]
	private float m_damping = 10f;

	[SerializeField]
	private ShipTurretWeapon[] m_shipTurrets = null;

	[SerializeField]
	private TargetFinderBase m_targetFinder;

	[SerializeField]
	private float m_maxRotationY;

	[SerializeField]
	private float m_maxRotationX;

	[SerializeField]
	private float m_minRotationY;

	[SerializeField]
	private float m_minRotationX;

	[SerializeField]
	private Transform m_rotationNodeY;

	[SerializeField]
	private Transform m_rotationNodeX;

	[SerializeField]
	private Transform m_currentAimingDirectionNode;

	[SerializeField]
	private float m_fovDegrees;

	[SerializeField]
	private float m_angleX = 0f;

	[SerializeField]
	private float m_angleY = 0f;

	[SerializeField]
	private bool m_noFireZone = false;

	[SerializeField]
	private float m_noFireMinX = 0f;

	[SerializeField]
	private float m_noFireMaxX = 0f;

	[SerializeField]
	private float m_noFireMinY = 0f;

	[SerializeField]
	private float m_noFireMaxY = 0f;

	[SerializeField]
	private EvasivenessHelpers m_evasivenessHelper = null;

	[SerializeField]
	private bool m_useEnemyInaccuracyScaling = true;

	[SerializeField]
	private bool m_enabled = true;

	[SerializeField]
	private bool m_doEnableAnimation = false;

	[SerializeField]
	private Animator m_animator = null;

	[SerializeField]
	private string m_animatorEnabledFlag = "IsAttacking";

	[SerializeField]
	private float m_waitForAnimationLength = 1f;

	[SerializeField]
	private TargetIdentifier m_thisIdentifier = null;

	private float m_xRotateVelocity = 0f;

	private float m_yRotateVelocity = 0f;

	private float m_timeToNewRandomOffset = 0f;

	private Vector3 m_randomOffset = Vector3.zero;

	private TargetIdentifier m_previousTarget = null;

	private float m_animationCountdown = 0f;

	public void SetAttackEnabled(bool enabled)
	{
		if (m_enabled != enabled)
		{
			m_enabled = enabled;
			if (m_doEnableAnimation)
			{
				m_animationCountdown = m_waitForAnimationLength;
				m_animator.SetBool(m_animatorEnabledFlag, m_enabled);
			}
		}
	}

	private void UpdateAim(float aimXTarget, float aimYTarget)
	{
		// In this method, m_angleX holds yaw and drives m_rotationNodeY, and m_angleY holds pitch
		// and drives m_rotationNodeX. The min and max limits follow the same pairing.
		float deltaTime = Time.deltaTime;
		float angleX = m_angleX;
		float angleY = m_angleY;
		// Errors are wrapped into plus or minus 180 degrees, so the turret turns the short way
		// round.
		float yError = aimYTarget - m_angleY;
		if (yError > 180f)
		{
			yError -= 360f;
		}
		else if (yError < -180f)
		{
			yError += 360f;
		}
		// The acceleration grows with the error. A 90-degree error with an acceleration of 180 at
		// a deltaTime of 0.02 adds 3.6 degrees per second, capped at m_aimSpeedDegrees.
		m_yRotateVelocity += deltaTime * m_aimAcceleration * (yError / 90f);
		m_yRotateVelocity = Mathf.Clamp(m_yRotateVelocity, 0f - m_aimSpeedDegrees, m_aimSpeedDegrees);
		m_angleY += m_yRotateVelocity * deltaTime;
		float xError = aimXTarget - m_angleX;
		if (xError > 180f)
		{
			xError -= 360f;
		}
		else if (xError < -180f)
		{
			xError += 360f;
		}
		m_xRotateVelocity += deltaTime * m_aimAcceleration * (xError / 90f);
		m_xRotateVelocity = Mathf.Clamp(m_xRotateVelocity, 0f - m_aimSpeedDegrees, m_aimSpeedDegrees);
		m_angleX += m_xRotateVelocity * deltaTime;
		// Damping removes m_damping times deltaTime of the speed per frame: 20% at a damping of 10
		// and a deltaTime of 0.02.
		m_xRotateVelocity -= deltaTime * m_xRotateVelocity * m_damping;
		m_yRotateVelocity -= deltaTime * m_yRotateVelocity * m_damping;
		if (m_angleY > 180f)
		{
			m_angleY -= 360f;
		}
		if (m_angleY < -180f)
		{
			m_angleY += 360f;
		}
		if (m_angleX > 180f)
		{
			m_angleX -= 360f;
		}
		if (m_angleX < -180f)
		{
			m_angleX += 360f;
		}
		float easeRate = 5f;
		float remainingXError = aimXTarget - m_angleX;
		float remainingYError = aimYTarget - m_angleY;
		if (remainingXError > 180f)
		{
			remainingXError -= 360f;
		}
		else if (remainingXError < -180f)
		{
			remainingXError += 360f;
		}
		if (remainingYError > 180f)
		{
			remainingYError -= 360f;
		}
		else if (remainingYError < -180f)
		{
			remainingYError += 360f;
		}
		// A second easing moves the angle a further 5 times deltaTime of the remaining error (10%
		// at 0.02), which pulls it onto the target alongside the spring motion.
		m_angleX += remainingXError * Mathf.Clamp01(easeRate * deltaTime);
		m_angleY += remainingYError * Mathf.Clamp01(easeRate * deltaTime);
		m_angleX = Mathf.Clamp(m_angleX, m_minRotationX, m_maxRotationX);
		m_angleY = Mathf.Clamp(m_angleY, m_minRotationY, m_maxRotationY);
		// The nodes are written only when an angle changed, for example not while it is pinned at
		// a clamp limit.
		if (angleY != m_angleY)
		{
			m_rotationNodeX.localRotation = Quaternion.Euler(m_angleY, 0f, 0f);
		}
		if (angleX != m_angleX)
		{
			m_rotationNodeY.localRotation = Quaternion.Euler(0f, m_angleX, 0f);
		}
	}

	private void OnEnable()
	{
		UpdateList.RegisterUpdate(this);
	}

	private void OnDisable()
	{
		UpdateList.DeregisterUpdate(this);
	}

	public void Tick()
	{
		bool shouldFire = false;
		if (!m_enabled || m_animationCountdown > 0f)
		{
			if (m_enabled)
			{
				// The countdown only runs while the turret is enabled.
				m_animationCountdown -= Time.deltaTime;
			}
			UpdateAim(0f, 0f);
		}
		else
		{
			TargetIdentifier bestTarget = m_targetFinder.GetBestTarget();
			// A new target forces a fresh random offset at once.
			if (m_previousTarget != bestTarget)
			{
				m_timeToNewRandomOffset = 0f;
				m_previousTarget = bestTarget;
			}
			m_timeToNewRandomOffset -= Time.deltaTime;
			if (!bestTarget)
			{
				UpdateAim(0f, 0f);
			}
			else
			{
				Vector3 position = m_currentAimingDirectionNode.position;
				if (m_timeToNewRandomOffset < 0f)
				{
					m_randomOffset = bestTarget.GetRandomPositionWithin();
					// The offset is kept for 10 seconds and held in the target's local space, so
					// it turns with the target.
					m_timeToNewRandomOffset = 10f;
				}
				Vector3 worldRandomOffset = bestTarget.transform.TransformDirection(m_randomOffset);
				Vector3 origin = position;
				Vector3 targetPoint = FastVectors.Add(bestTarget.GetPosition(), in worldRandomOffset);
				Vector3 velocity = bestTarget.GetVelocity();
				Vector3 ownVelocity = m_thisIdentifier.GetVelocity();
				// The lead uses the relative velocity and the first weapon's projectile speed, so
				// m_shipTurrets needs at least one element.
				Vector3 aimPoint = JalreFen.AimingUtils.GetAimAheadTarget(origin, targetPoint, velocity - ownVelocity, m_shipTurrets[0].GetWeaponVelocity(), m_shipTurrets[0].GetAimAheadFrame());
				float accuracy = 1f;
				if (m_useEnemyInaccuracyScaling)
				{
					accuracy = JalreFen.Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_enemyAccuracy.GetKickResult();
				}
				if ((bool)m_evasivenessHelper)
				{
					aimPoint += m_evasivenessHelper.GetPhaseOffset(bestTarget, accuracy);
				}
				Vector3 toAimPoint = FastVectors.Subtract(aimPoint, in position);
				Vector3 aimDirection = toAimPoint;
				// Yaw is atan2 of local x over z: a local direction of (1, 0, 1) gives 45 degrees.
				// Pitch compares the negated height with the horizontal length, so (0, 1, 1) gives
				// -45 degrees.
				Vector3 localDirection = base.transform.worldToLocalMatrix.MultiplyVector(aimDirection);
				float x = 0f - localDirection.y;
				localDirection = new Vector3(localDirection.x, 0f, localDirection.z);
				// The pitch sign is flipped for the node.
				float pitch = Mathf.Atan2(x, localDirection.magnitude) * Mathf.Rad2Deg;
				float yaw = Mathf.Atan2(localDirection.x, localDirection.z) * Mathf.Rad2Deg;
				if (!float.IsNaN(yaw) && !float.IsNaN(pitch))
				{
					UpdateAim(yaw, pitch);
				}
				if (toAimPoint.magnitude < 1000f && Vector3.Dot(toAimPoint.normalized, m_currentAimingDirectionNode.forward) > 0.9f)
				{
					shouldFire = true;
				}
			}
		}
		// Every weapon gets the same flag, so they also stop when the turret is disabled or has no
		// target.
		ShipTurretWeapon[] shipTurrets = m_shipTurrets;
		foreach (ShipTurretWeapon shipTurretWeapon in shipTurrets)
		{
			shipTurretWeapon.SetIsFiring(shouldFire);
		}
	}
}
