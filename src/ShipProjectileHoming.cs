/*
 * Moves a projectile that turns toward a target, and sweeps a ray over each frame's step to find
 * hits. DoPreUpdate picks the best target and limits how fast the projectile turns toward it. It
 * then stores this frame's step in m_movementDir and builds the ray for the batch raycast.
 * DoPostUpdate reads the batch results for that ray and either applies damage and returns the
 * object to the pool, or advances by the same stored step. DoPreUpdate must therefore run before
 * DoPostUpdate each frame.
 */
using UnityEngine;

public class ShipProjectileHoming : ShipProjectile
{
	[SerializeField]
	private TargetFinderTurret m_targetFinder = null;

	[SerializeField]
	private float m_maxRotateSpeed;

	[SerializeField]
	private TrailRenderer m_trailRenderer = null;

	[SerializeField]
	private bool m_doHitEffect;

	[SerializeField]
	private CommonObjectPoolReferences.ExplosionType m_hitEffectType;

	[SerializeField]
	private float m_effectScale;

	private TargetIdentifier m_target = null;

	public override void SetUp(WeaponDefinition wd, Vector3 startPos, Vector3 direction, Vector3 inheritedVelocity, float damageMultiplier, DamageInformation.DamageTeam damageTeam, CharacterAvatar fromCharacter, float powerScaleNormalised)
	{
		base.SetUp(wd, startPos, direction, inheritedVelocity, damageMultiplier, damageTeam, fromCharacter, powerScaleNormalised);
		// Clearing the trail drops the points left over from the last pooled use. Without it, the
		// trail would draw a streak back to the old position.
		m_trailRenderer.Clear();
	}

	public override ShipProjectileBatch.RayInformation DoPreUpdate()
	{
		// The target is chosen again every frame rather than kept.
		m_target = m_targetFinder.GetBestTarget();
		if ((bool)m_target)
		{
			Vector3 toTarget = m_target.GetPosition() - base.transform.position;
			// A dot product above 0.1 keeps targets within about 84 degrees of forward. A target
			// behind the projectile is dropped for this frame, so the projectile flies straight.
			if (Vector3.Dot(toTarget.normalized, base.transform.forward) > 0.1f)
			{
				Quaternion targetRotation = Quaternion.LookRotation(toTarget.normalized);
				// Turning is capped per frame. For example, 90 degrees per second at a deltaTime
				// of 0.02 allows 1.8 degrees.
				base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, targetRotation, m_maxRotateSpeed * Time.deltaTime);
			}
			else
			{
				m_target = null;
			}
		}
		m_movementDir = base.transform.forward * m_weaponDefinition.GetMovementSpeed() * Time.deltaTime + m_inheritedVelocity * Time.deltaTime;
		// The ray starts half a step behind and is 1.5 steps long, so it overlaps the last frame's
		// sweep. For a 2-unit step, it starts 1 unit back and is 3 units long.
		m_rayInformation.m_startPos = base.transform.position - m_movementDir * 0.5f;
		// The ray direction follows this frame's travel step, including the steered forward.
		m_rayInformation.m_direction = m_movementDir.normalized;
		m_rayInformation.m_maxLength = m_movementDir.magnitude * 1.5f;
		// Unlisted teams fall back to the layers used for All.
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
		return m_rayInformation;
	}

	public override void DoPostUpdate(RaycastHit[] results, int startIndex, int max)
	{
		// On a hit, the projectile is pooled without moving. The effect plays at its current
		// position, not at the hit point.
		if (JalreFen.Singleton<DamageUtils>.Instance.DoRaycastDamageExternalFromList(results, startIndex, max, m_damageInformation, out var _))
		{
			if (m_doHitEffect)
			{
				JalreFen.Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(m_hitEffectType, base.transform.position, m_effectScale);
			}
			JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
			return;
		}
		m_transform.localPosition += m_movementDir;
		m_currentTime += Time.deltaTime;
		// The lifetime is the time to cover 1200 units at weapon speed: speed 100 gives 12
		// seconds. A speed of zero gives an infinite limit, so only a hit ends the projectile.
		if (m_currentTime > 1200f / m_weaponDefinition.GetMovementSpeed())
		{
			JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
		}
	}
}
