/*
 * Grenade detonation that deals one sphere of splash damage at the grenade's position, credited to
 * the given team and limited to m_damageToLayers.
 */
using UnityEngine;

public class OnBoardGrenadeDetonation_Explosion : IOnBoardGrenadeDetonation
{
    [SerializeField] private float m_damageMin;

    [SerializeField] private float m_damageMax;

    [SerializeField] private float m_splashRadius;

    [SerializeField] private LayerMask m_damageToLayers;

    public override void Detonate(DamageInformation.DamageTeam team)
    {
        // The constructor takes the maximum damage before the minimum here, with m_splashRadius as
        // the radius.
        DamageInformation info = new DamageInformation(DamageInformation.DamageType.InitialDoSplash, DamageInformation.DamageSource.InternalWeapon, m_splashRadius, m_damageMax, m_damageMin, team, DamageInformation.EffectHintType.ProjectileType);

        JalreFen.Singleton<DamageUtils>.Instance.DoSphereDamageSecondary(transform.position, info, 1f, null, m_damageToLayers);
    }
}
