using UnityEngine;

/// <summary>
/// Turret that leads its target, turns on two axes with acceleration and damping, and fires when
/// aimed close enough.
/// </summary>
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

	/// <summary>
	/// Changing state restarts the wait so the turret holds still while its enable animation plays.
	/// </summary>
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
		float deltaTime = Time.deltaTime;
		float angleX = m_angleX;
		float angleY = m_angleY;
		// Angle errors are wrapped into -180 to 180 so the turret turns the short way.
		float num = aimYTarget - m_angleY;
		if (num > 180f)
		{
			num -= 360f;
		}
		else if (num < -180f)
		{
			num += 360f;
		}
		// Acceleration grows with the error, full at 90 degrees, and speed is clamped to
		// m_aimSpeedDegrees.
		m_yRotateVelocity += deltaTime * m_aimAcceleration * (num / 90f);
		m_yRotateVelocity = Mathf.Clamp(m_yRotateVelocity, 0f - m_aimSpeedDegrees, m_aimSpeedDegrees);
		m_angleY += m_yRotateVelocity * deltaTime;
		float num2 = aimXTarget - m_angleX;
		if (num2 > 180f)
		{
			num2 -= 360f;
		}
		else if (num2 < -180f)
		{
			num2 += 360f;
		}
		m_xRotateVelocity += deltaTime * m_aimAcceleration * (num2 / 90f);
		m_xRotateVelocity = Mathf.Clamp(m_xRotateVelocity, 0f - m_aimSpeedDegrees, m_aimSpeedDegrees);
		m_angleX += m_xRotateVelocity * deltaTime;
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
		float num3 = 5f;
		float num4 = aimXTarget - m_angleX;
		float num5 = aimYTarget - m_angleY;
		if (num4 > 180f)
		{
			num4 -= 360f;
		}
		else if (num4 < -180f)
		{
			num4 += 360f;
		}
		if (num5 > 180f)
		{
			num5 -= 360f;
		}
		else if (num5 < -180f)
		{
			num5 += 360f;
		}
		// A direct ease of 5 per second toward the target is added on top of the velocity, so
		// small errors settle.
		m_angleX += num4 * Mathf.Clamp01(num3 * deltaTime);
		m_angleY += num5 * Mathf.Clamp01(num3 * deltaTime);
		m_angleX = Mathf.Clamp(m_angleX, m_minRotationX, m_maxRotationX);
		m_angleY = Mathf.Clamp(m_angleY, m_minRotationY, m_maxRotationY);
		// m_angleY is pitch and drives the X node; m_angleX is yaw and drives the Y node.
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
		bool flag = false;
		// Disabled, or while the enable animation runs, the turret returns to rest and does not
		// fire.
		if (!m_enabled || m_animationCountdown > 0f)
		{
			if (m_enabled)
			{
				m_animationCountdown -= Time.deltaTime;
			}
			UpdateAim(0f, 0f);
		}
		else
		{
			TargetIdentifier bestTarget = m_targetFinder.GetBestTarget();
			// A new target forces a fresh random aim point at once.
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
					// The random point inside the target is kept for 10 seconds.
					m_timeToNewRandomOffset = 10f;
				}
				Vector3 v = bestTarget.transform.TransformDirection(m_randomOffset);
				Vector3 position2 = position;
				Vector3 add = FastVectors.Add(bestTarget.GetPosition(), in v);
				Vector3 velocity = bestTarget.GetVelocity();
				Vector3 subtract = m_thisIdentifier.GetVelocity();
				// The lead uses relative velocity and only the first weapon's projectile speed.
				Vector3 b = JalreFen.AimingUtils.GetAimAheadTarget(position2, add, velocity - subtract, m_shipTurrets[0].GetWeaponVelocity(), m_shipTurrets[0].GetAimAheadFrame());
				float num = 1f;
				if (m_useEnemyInaccuracyScaling)
				{
					num = JalreFen.Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_enemyAccuracy.GetKickResult();
				}
				if ((bool)m_evasivenessHelper)
				{
					b += m_evasivenessHelper.GetPhaseOffset(bestTarget, num);
				}
				Vector3 vector = FastVectors.Subtract(b, in position);
				Vector3 v2 = vector;
				Vector3 vector2 = base.transform.worldToLocalMatrix.MultiplyVector(v2);
				float x = 0f - vector2.y;
				vector2 = new Vector3(vector2.x, 0f, vector2.z);
				// 57.29578 converts radians to degrees; the pitch sign is flipped for the node.
				float num2 = Mathf.Atan2(x, vector2.magnitude) * 57.29578f;
				float num3 = Mathf.Atan2(vector2.x, vector2.z) * 57.29578f;
				if (!float.IsNaN(num3) && !float.IsNaN(num2))
				{
					UpdateAim(num3, num2);
				}
				// Firing needs the target under 1000 units and within about 26 degrees of the
				// barrel (dot 0.9).
				if (vector.magnitude < 1000f && Vector3.Dot(vector.normalized, m_currentAimingDirectionNode.forward) > 0.9f)
				{
					flag = true;
				}
			}
		}
		ShipTurretWeapon[] shipTurrets = m_shipTurrets;
		foreach (ShipTurretWeapon shipTurretWeapon in shipTurrets)
		{
			shipTurretWeapon.SetIsFiring(flag);
		}
	}
}
