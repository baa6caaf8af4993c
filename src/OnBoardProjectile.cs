/*
 * Pooled on-board projectile whose flight direction is stored in the ship's nav-mesh local space,
 * so it keeps following the ship as the ship turns. It must be set up with SetUp after leaving the
 * pool. Each Tick from the fixed-early update list casts a ray that spans from one step behind to
 * one step ahead, then picks the nearest hit that is not an external collider. A damageable hit
 * takes direct damage and spawns the "other" impact effect. Any other hit spawns the wall impact
 * and a small splash. Either way the projectile then returns itself to the pool. With no usable
 * hit it simply advances by speed times deltaTime.
 */
using UnityEngine;

public class OnBoardProjectile : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField] private LayerMask m_playerSourceTeamLayerMask;

    [SerializeField] private LayerMask m_enemySourceTeamLayerMask;

    /// <summary>
    /// One buffer shared by every projectile's raycast. Up to 255 hits are kept per cast.
    /// </summary>
    private static RaycastHit[] s_tmpBuffer = new RaycastHit[255];

    private Vector3 m_directionLocal;

    private OnBoardTarget.TargetTeam m_team;

    private float m_damage;

    private float m_speed;

    private OnBoardProjectileType m_projectileType;

    private CharacterAvatar m_fromCharacter = null;

    private bool m_isFirstFrame;

    public void SetUp(OnBoardTarget.TargetTeam forTeam, OnBoardProjectileType projectileType, Vector3 localDirection, CharacterAvatar fromCharacter)
    {
        m_projectileType = projectileType;

        m_team = forTeam;

        // Scales base damage by the shooter's on-board defense boost, so fromCharacter must be
        // set. For example, base 10 with a boost of 0.2 gives 12.
        m_damage = m_projectileType.GetDamge() * (1 + fromCharacter.GetHealthState().GetOnBoardDefenseBoost());

        m_speed = m_projectileType.GetSpeed();

        m_directionLocal = localDirection;

        m_fromCharacter = fromCharacter;

        Vector3 worldDirection = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshDirectionToWorldDirection(m_directionLocal);

        Transform shipBase = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetBaseTransform();
        
        // Faces the flight direction with the ship's up. The impact effects later reuse this
        // rotation.
        transform.rotation = Quaternion.LookRotation(worldDirection, shipBase.up);

        // Makes the first Tick reach further back, as set in Tick.
        m_isFirstFrame = true;
    }

    private void OnEnable()
    {
        UpdateList.RegisterFixedEarlyUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterFixedEarlyUpdate(this);
    }

    public void Tick()
    {
        float rayDistanceAdjust = 0.0f;

        if (m_isFirstFrame)
        {
            rayDistanceAdjust = 0.6f;

            m_isFirstFrame = false;
        }

        // The direction is converted again every Tick, so a turning ship carries the projectile's
        // path with it.
        Vector3 worldDirection = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().NavMeshDirectionToWorldDirection(m_directionLocal);

        // The ray starts one step plus the adjustment behind, and is two steps plus the adjustment
        // long. For example, speed 20 with deltaTime 0.02 gives a step of 0.4. The ray then covers
        // 0.4 behind to 0.4 ahead, or 1.0 behind to 0.4 ahead on the first Tick.
        Vector3 rayOrigin = transform.position - (worldDirection * (((m_speed * Time.deltaTime) + rayDistanceAdjust)));

        // The team picks which of the two layer masks the ray tests against.
        LayerMask hitLayers = m_team == OnBoardTarget.TargetTeam.EnemyTeam ? m_enemySourceTeamLayerMask : m_playerSourceTeamLayerMask;

        int hits = Physics.RaycastNonAlloc(rayOrigin, worldDirection, s_tmpBuffer, rayDistanceAdjust + 2 * (m_speed * Time.deltaTime), hitLayers);

        if (hits > 0)
        {
            float bestDistance = float.MaxValue;
            int closestIndex = -1;

            // RaycastNonAlloc results are not sorted by distance, so the nearest is found by
            // scanning. Colliders whose DamageableCollider reports itself as external are never
            // chosen.
            for (int i = 0; i < hits; i++)
            {
                if (s_tmpBuffer[i].distance < bestDistance)
                {
                    DamageableCollider damageableCol = s_tmpBuffer[i].collider.GetComponent<DamageableCollider>();

                    if (damageableCol == null || !damageableCol.IsExternalCollider())
                    {
                        bestDistance = s_tmpBuffer[i].distance;

                        closestIndex = i;
                    }   
                }
            }

            if (closestIndex != -1)
            {
                // Moves the projectile to the hit point, so the damage source position and the
                // impact effects use that point.
                transform.position = rayOrigin + (worldDirection * s_tmpBuffer[closestIndex].distance);

                DamageableCollider damageCollider = s_tmpBuffer[closestIndex].collider.GetComponent<DamageableCollider>();

                if (damageCollider != null)
                {
                    DamageableCollider.DamageHitInfo hitInfo = new DamageableCollider.DamageHitInfo();

                    hitInfo.m_hasUVs = true;

                    hitInfo.m_uv = s_tmpBuffer[closestIndex].textureCoord;

                    hitInfo.m_sourcePosition = transform.position;

                    hitInfo.m_surfaceNormal = s_tmpBuffer[closestIndex].normal;

                    damageCollider.DoDirectDamage(ref hitInfo, new DamageInformation(
                        DamageInformation.DamageType.DirectOnly, 
                        DamageInformation.DamageSource.InternalWeapon, 
                        0.0f, 
                        m_damage, 
                        m_damage, 
                        m_team == OnBoardTarget.TargetTeam.EnemyTeam ? DamageInformation.DamageTeam.EnemySource : DamageInformation.DamageTeam.PlayerSource,
                        DamageInformation.EffectHintType.PulseType,
                        m_fromCharacter));

                    int instanceId;

                    // The out instance ID serves as the pool key for the impact effect.
                    GameObject prefab = m_projectileType.GetImpactOtherPrefab(out instanceId);

                    GameObject instance = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(prefab, instanceId);

                    // The effect shares the projectile's parent, so it moves with whatever the
                    // projectile was attached to.
                    instance.transform.parent = transform.parent;

                    instance.transform.SetPositionAndRotation(transform.position, transform.rotation);
                }
                else
                {
                    int instanceId;

                    GameObject prefab = m_projectileType.GetImpactWallPrefab(out instanceId);

                    GameObject instance = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(prefab, instanceId);

                    instance.transform.parent = transform.parent;

                    instance.transform.SetPositionAndRotation(transform.position, transform.rotation);

                    DamageInformation.DamageTeam damageTeam = m_team == OnBoardTarget.TargetTeam.EnemyTeam ? DamageInformation.DamageTeam.EnemySource : DamageInformation.DamageTeam.PlayerSource;

                    // A non-damageable hit still deals splash at the impact point. It uses radius
                    // 1.5, m_damage at most and 0 at least, with no effect hint, on the layers for
                    // the shooter's side.
                    JalreFen.Singleton<DamageUtils>.Instance.DoSphereDamageSecondary(
                        transform.position,
                        new DamageInformation(
                            DamageInformation.DamageType.DirectOnly, 
                            DamageInformation.DamageSource.InternalWeapon,
                            1.5f, 
                            m_damage, 
                            0.0f, 
                            damageTeam, 
                            DamageInformation.EffectHintType.NoEffect,
                            m_fromCharacter),
                        1.5f,
                        null,
                        damageTeam == DamageInformation.DamageTeam.EnemySource ? JalreFen.Singleton<DamageUtils>.Instance.GetDamageLayersEnemySource() : JalreFen.Singleton<DamageUtils>.Instance.GetDamageLayersPlayerSource());
                }
                
                // Both hit branches end here, so the projectile is handed back to the pool after
                // any chosen hit.
                JalreFen.Singleton<PoolManager>.Instance.ReturnToPool(gameObject);
            }
            else
            {
                // Every hit was an external collider, so the projectile flies on as if the ray had
                // hit nothing.
                transform.position += worldDirection * Time.deltaTime * m_speed;
            }
        }
        else
        {
            transform.position += worldDirection * Time.deltaTime * m_speed;
        }
    }
}
