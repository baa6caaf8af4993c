/*
 * Moves a railgun slug whose visible beam stretches behind it. SetLength scales
 * m_beamScalePosition along local z and shifts it back by half the scaled length. DoPreUpdate
 * stores the step, and DoPostUpdate reads the batch results to apply damage, move the slug and
 * grow the beam by the distance it gained. After a hit, or after a time limit without one, the
 * beam shrinks until m_timer runs out and the object returns to the pool.
 */
using UnityEngine;

public class ShipProjectileRailgunScale : ShipProjectile
{
	[SerializeField]
	private float m_maxLength = 300f;

	[SerializeField]
	private Transform m_beamScalePosition = null;

	[SerializeField]
	private float m_postHitCountdown = 0.75f;

	[SerializeField]
	private float m_scaleAdjust = 0.1f;

	private bool m_hasHit = false;

	private float m_timer = 0f;

	private float m_currentLength = 0f;

	private float m_totalLength = 0f;

	private bool m_hasDoneInitial = false;

	public override void SetUp(WeaponDefinition wd, Vector3 startPos, Vector3 direction, Vector3 inheritedVelocity, float damageMultiplier, DamageInformation.DamageTeam damageTeam, CharacterAvatar fromCharacter, float powerScaleNormalised)
	{
		base.SetUp(wd, startPos, direction, inheritedVelocity, damageMultiplier, damageTeam, fromCharacter, powerScaleNormalised);
		m_hasHit = false;
		m_timer = m_postHitCountdown;
		m_totalLength = 0f;
		m_currentLength = 0f;
		m_beamScalePosition.localPosition = new Vector3(0f, 0f, 0f);
		m_beamScalePosition.localScale = new Vector3(1f, 1f, 1f);
		m_movementDir = Vector3.zero;
		m_hasDoneInitial = false;
		// The slug faces its combined inherited and launch velocity.
		m_transform.rotation = Quaternion.LookRotation((m_inheritedVelocity + m_weaponDefinition.GetMovementSpeed() * m_direction).normalized);
	}

	public void SetLength(float lenTarget)
	{
		m_currentLength = lenTarget;
		// m_currentLength keeps the unclamped value, and only the drawn length is capped and
		// scaled. For example, 500 with a cap of 300 and an adjust of 0.1 gives a z scale of 30,
		// offset by -15.
		float scaledLength = Mathf.Min(m_currentLength, m_maxLength) * m_scaleAdjust;
		m_beamScalePosition.localPosition = new Vector3(0f, 0f, (0f - scaledLength) / 2f);
		m_beamScalePosition.localScale = new Vector3(1f, 1f, scaledLength);
	}

	public override ShipProjectileBatch.RayInformation DoPreUpdate()
	{
		// The first ray starts at the spawn point and is exactly one step long, so it does not
		// reach behind the muzzle.
		if (!m_hasDoneInitial)
		{
			m_movementDir = m_inheritedVelocity * Time.deltaTime + m_weaponDefinition.GetMovementSpeed() * Time.deltaTime * m_direction;
			m_rayInformation.m_startPos = m_transform.position;
			m_rayInformation.m_maxLength = m_movementDir.magnitude;
			return m_rayInformation;
		}
		m_movementDir = m_inheritedVelocity * Time.deltaTime + m_weaponDefinition.GetMovementSpeed() * Time.deltaTime * m_direction;
		m_rayInformation.m_startPos = m_transform.position - m_movementDir * 0.5f;
		m_rayInformation.m_maxLength = m_movementDir.magnitude * 1.5f;
		return m_rayInformation;
	}

	public override void DoPostUpdate(RaycastHit[] results, int startIndex, int max)
	{
		if (!m_hasHit)
		{
			Vector3 hitPosition = default(Vector3);
			bool hasHitTarget = JalreFen.Singleton<DamageUtils>.Instance.DoRaycastDamageExternalFromList(results, startIndex, max, m_damageInformation, out hitPosition);
			m_transform.localPosition += m_movementDir;
			// The length gained leaves out the inherited motion, so the beam tracks only the
			// slug's own travel. At speed 100 with a deltaTime of 0.02 and no inherited velocity,
			// it gains 2 units.
			float lengthGained = m_movementDir.magnitude - m_inheritedVelocity.magnitude * Time.deltaTime;
			m_totalLength += lengthGained;
			bool shouldStretchBeam = true;
			if (hasHitTarget)
			{
				m_hasHit = true;
				// A hit on the very first frame draws the beam at half the distance to the hit
				// point.
				if (!m_hasDoneInitial)
				{
					SetLength((hitPosition - base.transform.position).magnitude * 0.5f);
				}
				m_transform.position = hitPosition;
				// This scales the inherited velocity by one minus its cosine with the fire
				// direction. Motion parallel to the shot is removed, and perpendicular motion is
				// kept.
				m_inheritedVelocity -= m_inheritedVelocity * Vector3.Dot(m_inheritedVelocity.normalized, m_direction.normalized);
				shouldStretchBeam = false;
			}
			else
			{
				m_currentTime += Time.deltaTime;
				// After 2000 units' worth of time at weapon speed with no hit (4 seconds at speed
				// 500), the slug keeps moving while its beam fades.
				if (m_currentTime > 2000f / m_weaponDefinition.GetMovementSpeed())
				{
					m_timer -= Time.deltaTime;
					if (m_timer < 0f)
					{
						JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
					}
					// Each frame shrinks the length by ten times deltaTime's fraction: 20% at
					// 0.02.
					SetLength(m_currentLength - m_currentLength * Mathf.Clamp01(Time.deltaTime * 10f));
					shouldStretchBeam = false;
				}
			}
			if (shouldStretchBeam)
			{
				SetLength(m_totalLength);
			}
			// This flag switches DoPreUpdate to the overlapping sweep once the first step is done.
			m_hasDoneInitial = true;
		}
		else
		{
			// After a hit, the slug only drifts with the inherited velocity left over.
			m_transform.localPosition += m_inheritedVelocity * Time.deltaTime;
			m_timer -= Time.deltaTime;
			SetLength(m_currentLength - m_currentLength * Mathf.Clamp01(Time.deltaTime * 10f));
			if (m_timer < 0f)
			{
				JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
			}
		}
	}
}
