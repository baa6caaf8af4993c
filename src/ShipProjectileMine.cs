/*
 * Drives a mine with these phases: launch with a random spread, slow down by drag, and pull toward
 * a nearby target during a timed window. It sticks to the first damageable collider its own ray
 * query finds. Once stuck, it rides that object until its lifetime ends. The EMP controller
 * registry is kept in step with enable and disable. DisableFromEMP can knock a mine loose, blocks
 * it from sticking again, and shortens its remaining life. DoPreUpdate stores the step and ray
 * that DoPostUpdate then uses for the stick test and the movement. The batch raycast results
 * passed in are not read.
 */
using UnityEngine;
using WingroveAudio;

public class ShipProjectileMine : ShipProjectile
{
	[SerializeField]
	private TargetFinderTurret m_targetFinder = null;

	[SerializeField]
	private float m_maxRotateSpeed;

	[SerializeField]
	private float m_maxLifetime;

	[SerializeField]
	private float m_initialRandomAngle = 15f;

	[SerializeField]
	private float m_initialMovementTime;

	[SerializeField]
	private float m_maxMagnetTime = 3f;

	[SerializeField]
	private float m_magnetAcceleration;

	[SerializeField]
	private TrailRenderer m_trailRenderer = null;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	private TargetIdentifier m_target = null;

	private bool m_hasHit = false;

	private Vector3 m_velocity = Vector3.zero;

	private bool m_disabledByEmp;

	public override void SetUp(WeaponDefinition wd, Vector3 startPos, Vector3 direction, Vector3 inheritedVelocity, float damageMultiplier, DamageInformation.DamageTeam damageTeam, CharacterAvatar fromCharacter, float powerScaleNormalised)
	{
		base.SetUp(wd, startPos, direction, inheritedVelocity, damageMultiplier, damageTeam, fromCharacter, powerScaleNormalised);
		m_target = null;
		m_hasHit = false;
		// Yaw and pitch each get an independent random offset in plus or minus
		// m_initialRandomAngle, which is up to 15 degrees each by default.
		Quaternion randomSpread = Quaternion.AngleAxis(Random.Range(0f - m_initialRandomAngle, m_initialRandomAngle), Vector3.up) * Quaternion.AngleAxis(Random.Range(0f - m_initialRandomAngle, m_initialRandomAngle), Vector3.right);
		m_transform.rotation = randomSpread * m_transform.rotation;
		// The velocity is taken after the spread rotation, so the launch follows the randomised
		// heading.
		m_velocity = m_transform.forward * m_weaponDefinition.GetMovementSpeed();
		m_disabledByEmp = false;
		m_trailRenderer.emitting = true;
	}

	private void OnEnable()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor()
			.GetEMPController()
			.RegisterMine(this);
	}

	/// <summary>
	/// Removal from the EMP registry mirrors the registration in OnEnable, and happens before the
	/// base cleanup.
	/// </summary>
	protected override void OnDisable()
	{
		JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor()
			.GetEMPController()
			.RemoveMine(this);
		base.OnDisable();
	}

	public void DisableFromEMP(Vector3 empSource, Vector3 velocity)
	{
		// This flag stops the stick test in DoPostUpdate from attaching the mine again.
		m_disabledByEmp = true;
		// Clearing the hit flag frees a stuck mine, so it moves and casts rays again.
		m_hasHit = false;
		Vector3 pushDirection = (m_transform.position - empSource).normalized;
		if (m_hasHit)
		{
			m_velocity = velocity * 0.25f + pushDirection * m_weaponDefinition.GetMovementSpeed();
		}
		else
		{
			m_velocity += pushDirection * m_weaponDefinition.GetMovementSpeed();
		}
		m_transform.rotation = Quaternion.LookRotation(pushDirection);
		m_trailRenderer.emitting = true;
		// At most one second of life remains. For example, with m_maxLifetime 10 and a current
		// time of 3, the time jumps to 9.
		m_currentTime = Mathf.Max(m_maxLifetime - 1f, m_currentTime);
		// Reparenting moves the mine out of whatever object it was stuck to.
		m_transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(isPickup: false);
	}

	public override ShipProjectileBatch.RayInformation DoPreUpdate()
	{
		// The magnet acts only between m_initialMovementTime and m_maxMagnetTime seconds after
		// launch.
		if (m_currentTime >= m_initialMovementTime && m_currentTime < m_maxMagnetTime)
		{
			m_target = m_targetFinder.GetBestTarget();
			if ((bool)m_target)
			{
				Vector3 toTarget = m_target.GetPosition() - m_transform.position;
				if (toTarget.magnitude < 200f)
				{
					// The pull falls off linearly, from full strength at zero distance to nothing
					// at 200 units. At 50 units the strength is 0.75, so 0.75 × deltaTime ×
					// m_magnetAcceleration is added toward the target.
					float pullStrength = 1f - toTarget.magnitude / 200f;
					m_velocity += toTarget.normalized * pullStrength * Time.deltaTime * m_magnetAcceleration;
				}
				else
				{
					m_target = null;
				}
			}
		}
		// Drag removes deltaTime's fraction of each velocity per frame. The clamp means a frame of
		// one second or longer stops the motion rather than reversing it.
		m_inheritedVelocity -= m_inheritedVelocity * Mathf.Clamp01(Time.deltaTime);
		m_velocity -= m_velocity * Mathf.Clamp01(Time.deltaTime);
		// The speed is capped at the weapon's movement speed after the magnet and drag are
		// applied.
		if (m_velocity.magnitude > m_weaponDefinition.GetMovementSpeed())
		{
			m_velocity = m_velocity.normalized * m_weaponDefinition.GetMovementSpeed();
		}
		// The zero check skips the facing update when the mine is at rest.
		if (m_velocity.magnitude > 0f)
		{
			m_transform.LookAt(m_velocity);
		}
		m_movementDir = (m_inheritedVelocity + m_velocity) * Time.deltaTime;
		// The sweep starts half a step back and is 1.5 steps long, so it overlaps the previous
		// frame's ray.
		m_rayInformation.m_startPos = m_transform.position - m_movementDir * 0.5f;
		m_rayInformation.m_direction = m_movementDir.normalized;
		m_rayInformation.m_maxLength = m_movementDir.magnitude * 1.5f;
		switch (m_damageInformation.GetDamageTeam())
		{
		case DamageInformation.DamageTeam.All:
		default:
			m_rayInformation.m_layerMask = JalreFen.Singleton<DamageUtils>.Instance.GetDamageLayersAll();
			break;
		case DamageInformation.DamageTeam.PlayerSource:
			m_rayInformation.m_layerMask = JalreFen.Singleton<DamageUtils>.Instance.GetDamageLayersPlayerSource();
			break;
		case DamageInformation.DamageTeam.EnemySource:
			m_rayInformation.m_layerMask = JalreFen.Singleton<DamageUtils>.Instance.GetDamageLayersEnemySource();
			break;
		}
		// A stuck mine keeps its layer mask but casts a zero-length ray.
		if (m_hasHit)
		{
			m_rayInformation.m_maxLength = 0f;
		}
		return m_rayInformation;
	}

	public override void DoPostUpdate(RaycastHit[] results, int startIndex, int max)
	{
		if (!m_hasHit)
		{
			Vector3 hitPosition = default(Vector3);
			Collider hitCollider;
			// The stick test uses the ray built in DoPreUpdate, not the batch results.
			DamageableCollider damageColliderFromRayStickOnly = JalreFen.Singleton<DamageUtils>.Instance.GetDamageColliderFromRayStickOnly(m_rayInformation.m_startPos, m_rayInformation.m_direction, m_rayInformation.m_maxLength, m_damageInformation.GetDamageTeam(), out hitPosition, out hitCollider);
			// A mine younger than half a second cannot stick. Nor can one disabled by EMP; it
			// passes through instead.
			if ((bool)damageColliderFromRayStickOnly && !m_disabledByEmp && m_currentTime > 0.5f)
			{
				m_hasHit = true;
				// The mine attaches to the collider's parent when there is one, so it follows the
				// whole object rather than a child collider.
				if ((bool)damageColliderFromRayStickOnly.transform.parent)
				{
					base.transform.parent = damageColliderFromRayStickOnly.transform.parent;
				}
				else
				{
					base.transform.parent = damageColliderFromRayStickOnly.transform;
				}
				Vector3 closestPoint = hitCollider.ClosestPointOnBounds(base.transform.position - m_movementDir);
				// A zero hit position is treated as having no point. The mine then snaps to the
				// collider bounds nearest its position one step back.
				if (hitPosition != Vector3.zero)
				{
					base.transform.position = hitPosition;
				}
				else
				{
					base.transform.position = closestPoint;
				}
				m_trailRenderer.emitting = false;
				WingroveRoot.Instance.PostEventGO("SHIPTOSHIP_WEAPON_MINE_HIT", m_audioVoice.GetAudioVoiceTarget());
				// Only a hit object with a rigidbody carrying a ship motion controller receives
				// the mine's velocity as a kick at the contact point.
				Rigidbody attachedRigidbody = hitCollider.attachedRigidbody;
				if ((bool)attachedRigidbody)
				{
					GenericShipMotionController motionController = attachedRigidbody.GetComponent<GenericShipMotionController>();
					if ((bool)motionController)
					{
						motionController.Kick(m_velocity, base.transform.position);
					}
				}
			}
			else
			{
				m_transform.localPosition += m_movementDir;
			}
		}
		// Time advances whether or not the mine is stuck, so stuck mines also expire at
		// m_maxLifetime.
		m_currentTime += Time.deltaTime;
		if (m_currentTime > m_maxLifetime)
		{
			JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
		}
	}
}
