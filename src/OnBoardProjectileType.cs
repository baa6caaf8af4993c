/*
 * Asset describing one kind of on-board projectile: its damage, speed, projectile prefab and two
 * impact-effect prefabs. Each prefab getter also returns that prefab's instance ID through an out
 * value, cached on first request. Callers use that ID as the pool key for
 * PoolManager.GetFromPoolNoReparent.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Space Crew/On Board Projectile Type")]
public class OnBoardProjectileType : ScriptableObject
{
    [SerializeField] private int m_damage;

    [SerializeField] private GameObject m_prefab;

    [SerializeField] private GameObject m_impactWallPrefab;

    [SerializeField] private GameObject m_impactOtherPrefab;

    [SerializeField] private float m_speed;

    /// <summary>
    /// Cached instance IDs for the three prefabs. A value of 0 means the ID has not been looked up
    /// yet.
    /// </summary>
    private int m_orPrefab;

    private int m_orImpactWallPrefab;

    private int m_orImpactOtherPrefab;

    public float GetSpeed()
    {
        return m_speed;
    }

    public int GetDamge()
    {
        return m_damage;
    }

    public GameObject GetPrefab(out int instanceId)
    {
        if (m_orPrefab == 0)
        {
            m_orPrefab = m_prefab.GetInstanceID();
        }

        instanceId = m_orPrefab;

        return m_prefab;
    }

    public GameObject GetImpactWallPrefab(out int instanceId)
    {
        if (m_orImpactWallPrefab == 0)
        {
            m_orImpactWallPrefab = m_impactWallPrefab.GetInstanceID();
        }

        instanceId = m_orImpactWallPrefab;

        return m_impactWallPrefab;
    }

    public GameObject GetImpactOtherPrefab(out int instanceId)
    {
        if (m_orImpactOtherPrefab == 0)
        {
            m_orImpactOtherPrefab = m_impactOtherPrefab.GetInstanceID();
        }

        instanceId = m_orImpactOtherPrefab;

        return m_impactOtherPrefab;
    }
}
