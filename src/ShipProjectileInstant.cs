/*
 * Fires an instant beam. On the first frame, DoPreUpdate casts a 1000-unit ray along m_direction
 * and DoPostUpdate applies damage once, drawing the beam to the hit point or to full range. On
 * later frames the ray is cut to zero length, and the object drifts with a decaying inherited
 * velocity. It returns to the pool after m_timeToRemove seconds. SetUp clears m_doneInitial so
 * each pooled reuse fires again.
 */
using UnityEngine;

public class ShipProjectileInstant : ShipProjectile
{
	[SerializeField]
	private SimpleBeamDisplay m_beamDisplay = null;

	[SerializeField]
	private float m_timeToRemove = 0.5f;

	private TargetIdentifier m_target = null;

	private float m_removeTimer = 0f;

	private bool m_doneInitial = false;

	public override void SetUp(WeaponDefinition wd, Vector3 startPos, Vector3 direction, Vector3 inheritedVelocity, float damageMultiplier, DamageInformation.DamageTeam damageTeam, CharacterAvatar fromCharacter, float powerScaleNormalised)
	{
		base.SetUp(wd, startPos, direction, inheritedVelocity, damageMultiplier, damageTeam, fromCharacter, powerScaleNormalised);
		m_removeTimer = m_timeToRemove;
		// The damage is the weapon damage scaled by the multiplier and is set once per shot.
		m_damageInformation.SetDamageAmount(m_weaponDefinition.GetDamage() * m_damageMultiplier, 0f);
		m_doneInitial = false;
	}

	public override ShipProjectileBatch.RayInformation DoPreUpdate()
	{
		if (!m_doneInitial)
		{
			m_rayInformation.m_startPos = base.transform.position;
			m_rayInformation.m_maxLength = 1000f;
			m_rayInformation.m_direction = m_direction;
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
		}
		else
		{
			// Damage is applied only in the first DoPostUpdate, so later rays need no length.
			m_rayInformation.m_maxLength = 0f;
		}
		return m_rayInformation;
	}

	public override void DoPostUpdate(RaycastHit[] results, int startIndex, int max)
	{
		if (!m_doneInitial)
		{
			Vector3 hitPosition = Vector3.zero;
			if (!JalreFen.Singleton<DamageUtils>.Instance.DoRaycastDamageExternalFromList(results, startIndex, max, m_damageInformation, out hitPosition))
			{
				// On a miss, the beam ends at the same 1000-unit range the ray used.
				hitPosition = base.transform.position + m_direction * 1000f;
			}
			m_beamDisplay.SetUp(base.transform.position, hitPosition, 1f);
			m_doneInitial = true;
		}
		else
		{
			m_transform.localPosition += m_inheritedVelocity * Time.deltaTime;
			// The drift loses deltaTime's fraction of its speed each frame. At 0.02, it keeps 98%.
			m_inheritedVelocity -= m_inheritedVelocity * Time.deltaTime;
			m_removeTimer -= Time.deltaTime;
			// With the default 0.5, the beam stays visible for half a second after the shot.
			if (m_removeTimer < 0f)
			{
				JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
			}
		}
	}
}
