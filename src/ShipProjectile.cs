/*
 * A straight-moving pooled projectile driven by the shared projectile batch. SetUp places and
 * orients it, builds its damage data and registers it. On each tick, DoPreUpdate computes this
 * tick's step and a ray that reaches both behind and ahead of the current position. DoPostUpdate
 * then either damages what the ray hit and pools the object, or moves it on, pooling it once its
 * flight time passes 1000 divided by its speed. The members are virtual so subclasses can change
 * setup and hit handling.
 */
using JalreFen;
using UnityEngine;

public class ShipProjectile : MonoBehaviour, ShipProjectileBatch.IProjectile
{
    [SerializeField]
    protected ProjectileEffectScaler m_effectScaler;

    protected WeaponDefinition m_weaponDefinition;

    /// <summary>
    /// Unit direction of flight, normalised in SetUp.
    /// </summary>
    protected Vector3 m_direction;

    /// <summary>
    /// Velocity in units per second added from the firer. It moves the projectile but does not
    /// affect its facing.
    /// </summary>
    protected Vector3 m_inheritedVelocity;

    protected DamageInformation m_damageInformation;

    protected ShipProjectileBatch.RayInformation m_rayInformation = new ShipProjectileBatch.RayInformation();

    protected float m_damageMultiplier;

    protected float m_currentTime;

    protected Transform m_transform;

    /// <summary>
    /// This tick's displacement. It is computed in DoPreUpdate and applied in DoPostUpdate, so the
    /// two must be called in that order.
    /// </summary>
    protected Vector3 m_movementDir;

    public virtual void SetUp(WeaponDefinition wd, Vector3 startPos, Vector3 direction, Vector3 inheritedVelocity, float damageMultiplier, DamageInformation.DamageTeam damageTeam, CharacterAvatar fromCharacter, float powerScaleNormalised)
    {
        m_currentTime = 0f;
        m_damageMultiplier = damageMultiplier;
        m_direction = direction.normalized;
        m_weaponDefinition = wd;
        m_inheritedVelocity = inheritedVelocity;
        m_transform = base.transform;
        // Facing depends only on the direction: multiplying by a factor of at least 1 and
        // normalising again leaves it unchanged.
        m_transform.SetPositionAndRotation(startPos, Quaternion.LookRotation((direction.normalized * Mathf.Max(1f, m_weaponDefinition.GetMovementSpeed())).normalized));
        // Secondary damage is half the main damage (damage × multiplier × 0.5).
        m_damageInformation = new DamageInformation(DamageInformation.DamageType.InitialDoSplash, DamageInformation.DamageSource.ShipWeaponStandard, 2.5f, m_weaponDefinition.GetDamage() * m_damageMultiplier, m_weaponDefinition.GetDamage() * m_damageMultiplier * 0.5f, damageTeam, m_weaponDefinition.GetEffectHintType(), fromCharacter);
        m_damageInformation.SetMultipliers(m_weaponDefinition.GetDamageMultiplierShield(), m_weaponDefinition.GetDamageMultiplierHull(), m_weaponDefinition.GetDamageMultiplierArmour());
        m_effectScaler.SetEffectScale(powerScaleNormalised);
        Singleton<ShipProjectileBatch>.Instance.RegisterProjectile(this);
        // The ray direction and layer mask are set once here; only the start position and length
        // change on each tick.
        m_rayInformation.m_direction = m_direction;
        switch (m_damageInformation.GetDamageTeam())
        {
            case DamageInformation.DamageTeam.All:
                m_rayInformation.m_layerMask = Singleton<DamageUtils>.Instance.GetDamageLayersAll();
                break;
            case DamageInformation.DamageTeam.PlayerSource:
                m_rayInformation.m_layerMask = Singleton<DamageUtils>.Instance.GetDamageLayersPlayerSource();
                break;
            case DamageInformation.DamageTeam.EnemySource:
                m_rayInformation.m_layerMask = Singleton<DamageUtils>.Instance.GetDamageLayersEnemySource();
                break;
        }
    }

    protected virtual void OnDisable()
    {
        if (Singleton<ShipProjectileBatch>.Instance != null)
        {
            Singleton<ShipProjectileBatch>.Instance.RemoveProjectile(this);
        }
        // Returns the object to the pool only while its own active flag is still set and a pool
        // manager exists.
        if (base.gameObject.activeSelf && Singleton<PoolManager>.Instance != null)
        {
            Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
        }
    }

    public virtual ShipProjectileBatch.RayInformation DoPreUpdate()
    {
        float deltaTime = Time.deltaTime;
        // Step = inherited velocity × dt + direction × speed × dt. At speed 100, dt 0.02 and no
        // inherited velocity, that is 2 units forward.
        m_movementDir = FastVectors.Add(FastVectors.Multiply(m_inheritedVelocity, deltaTime), FastVectors.Multiply(m_direction, m_weaponDefinition.GetMovementSpeed() * deltaTime));
        // The ray starts 0.75 of a step behind and spans 1.75 steps. For a 2-unit step it begins
        // 1.5 units back and ends 2 units ahead, overlapping the previous position.
        m_rayInformation.m_startPos = FastVectors.Subtract(m_transform.position, FastVectors.Multiply(m_movementDir, 0.75f));
        m_rayInformation.m_maxLength = m_movementDir.magnitude * 1.75f;
        return m_rayInformation;
    }

    public virtual void DoPostUpdate(RaycastHit[] results, int startIndex, int max)
    {
        // Any damaging hit ends the projectile before it moves on this tick.
        if (Singleton<DamageUtils>.Instance.DoRaycastDamageExternalFromList(results, startIndex, max, m_damageInformation, out _))
        {
            Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
            return;
        }
        m_transform.localPosition = FastVectors.Add(m_transform.localPosition, m_movementDir);
        m_currentTime += Time.deltaTime;
        // At speed 100, the projectile is pooled after 10 seconds of flight. A speed of 0 gives an
        // infinite limit.
        if (m_currentTime > 1000f / m_weaponDefinition.GetMovementSpeed())
        {
            Singleton<PoolManager>.Instance.ReturnToPool(base.gameObject);
        }
    }
}
