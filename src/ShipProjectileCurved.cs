/*
 * A projectile variant that spins one child transform around its forward axis and lifts an offset
 * child upward while it flies, so the visible part spirals and rises away from the flight line. It
 * replaces the base damage data with its own, explodes on a hit, and after a shorter lifetime than
 * the base deals sphere damage at the offset point while playing its explosion at the projectile's
 * position.
 */
using JalreFen;
using UnityEngine;

public class ShipProjectileCurved : ShipProjectile
{
    [SerializeField]
    private Transform m_rotateTransform;

    [SerializeField]
    private Transform m_offsetTransform;

    [SerializeField]
    private float m_rotateSpeed = 5f;

    [SerializeField]
    private float m_upSpeed = 2f;

    [SerializeField]
    private float m_maxUpMovement = 3f;

    [SerializeField]
    private CommonObjectPoolReferences.ExplosionType m_hitEffect;

    private float m_upMovement;

    public override void SetUp(WeaponDefinition wd, Vector3 startPos, Vector3 direction, Vector3 inheritedVelocity, float damageMultiplier, DamageInformation.DamageTeam damageTeam, CharacterAvatar fromCharacter, float powerScaleNormalised)
    {
        base.SetUp(wd, startPos, direction, inheritedVelocity, damageMultiplier, damageTeam, fromCharacter, powerScaleNormalised);
        // Replaces the damage data built by base.SetUp, with no secondary damage amount.
        m_damageInformation = new DamageInformation(DamageInformation.DamageType.InitialDoSplash, DamageInformation.DamageSource.ShipWeaponStandard, 15f, m_weaponDefinition.GetDamage() * m_damageMultiplier, 0f, damageTeam, m_weaponDefinition.GetEffectHintType(), fromCharacter);
        m_damageInformation.SetMultipliers(m_weaponDefinition.GetDamageMultiplierShield(), m_weaponDefinition.GetDamageMultiplierHull(), m_weaponDefinition.GetDamageMultiplierArmour());
        m_offsetTransform.localPosition = Vector3.zero;
        // Gives a random starting roll. The rotation adds to whatever the pooled transform already
        // had.
        m_rotateTransform.Rotate(Vector3.forward, Random.Range(0f, 360f), Space.Self);
        m_upMovement = 0f;
    }

    public override void DoPostUpdate(RaycastHit[] results, int startIndex, int max)
    {
        if (Singleton<DamageUtils>.Instance.DoRaycastDamageExternalFromList(results, startIndex, max, m_damageInformation, out _))
        {
            Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(m_hitEffect, base.transform.position);
            Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
            return;
        }
        // The raycast follows the straight path of the root transform, not the raised offset
        // child.
        m_transform.localPosition += m_movementDir;
        m_rotateTransform.Rotate(Vector3.forward, m_rotateSpeed * Time.deltaTime, Space.Self);
        // Climbs at m_upSpeed units per second while below m_maxUpMovement. The last step can
        // overshoot the limit by up to one frame's climb.
        if (m_upMovement < m_maxUpMovement)
        {
            m_offsetTransform.localPosition += Vector3.up * m_upSpeed * Time.deltaTime;
            m_upMovement += m_upSpeed * Time.deltaTime;
        }
        m_currentTime += Time.deltaTime;
        // At speed 50, the projectile bursts after 5 seconds.
        if (m_currentTime > 250f / m_weaponDefinition.GetMovementSpeed())
        {
            Singleton<DamageUtils>.Instance.DoSphereDamageSecondary(m_offsetTransform.position, m_damageInformation, 1f, null);
            Singleton<CommonObjectPoolReferences>.Instance.DoFxExplosion(m_hitEffect, base.transform.position);
            Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
        }
    }
}
