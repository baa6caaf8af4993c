using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of prefabs, keyed by the prefab's instance ID. Waiting copies are inactive children
/// of this object; each copy carries a PooledObject holding the key of the pool it belongs to.
/// </summary>
public class PoolManager : JalreFen.Singleton<PoolManager>
{
    private class Pool
    {
        // Every live copy made for the prefab, handed out or not.
        public List<PooledObject> m_allObjects = new List<PooledObject>();
        // The copies waiting to be handed out.
        public List<PooledObject> m_available = new List<PooledObject>();
    }

    private Dictionary<int, Pool> m_pools = new Dictionary<int, Pool>();

    /// <summary>
    /// Makes inactive copies until the pool holds count copies in total, counting those handed out.
    /// A pool already that size is left alone.
    /// </summary>
    public void PoolPrefab(GameObject prefab, int count)
    {
        int prefabInstanceId = prefab.GetInstanceID();
        Pool pool = GetOrCreatePool(prefabInstanceId);
        while (pool.m_allObjects.Count < count)
        {
            PooledObject po = CreateCopy(prefab, prefabInstanceId, pool, transform);
            po.gameObject.SetActive(false);
            pool.m_available.Add(po);
        }
    }

    /// <summary>
    /// Copies made for the prefab that still exist, both waiting and handed out.
    /// </summary>
    public int GetPoolCount(GameObject prefab)
    {
        Pool pool;
        if (m_pools.TryGetValue(prefab.GetInstanceID(), out pool))
        {
            return pool.m_allObjects.Count;
        }
        return 0;
    }

    /// <summary>
    /// Takes a waiting copy, or makes a new one if none is waiting, moves it to the scene root and
    /// activates it.
    /// </summary>
    public GameObject GetFromPool(GameObject prefab, int prefabInstanceId)
    {
        Pool pool = GetOrCreatePool(prefabInstanceId);
        PooledObject po = TakeAvailable(pool);
        if (po == null)
        {
            po = CreateCopy(prefab, prefabInstanceId, pool, null);
        }
        else
        {
            po.transform.parent = null;
        }
        po.gameObject.SetActive(true);
        return po.gameObject;
    }

    /// <summary>
    /// As GetFromPool, but the copy stays under the pool manager; the caller sets its parent.
    /// </summary>
    public GameObject GetFromPoolNoReparent(GameObject prefab, int prefabInstanceId)
    {
        Pool pool = GetOrCreatePool(prefabInstanceId);
        PooledObject po = TakeAvailable(pool);
        if (po == null)
        {
            po = CreateCopy(prefab, prefabInstanceId, pool, transform);
        }
        po.gameObject.SetActive(true);
        return po.gameObject;
    }

    /// <summary>
    /// Deactivates the object and puts it back under the pool manager to wait. An object that did
    /// not come from a pool, or whose pool has since been cleared, is destroyed instead.
    /// </summary>
    public void ReturnToPool(GameObject go)
    {
        PooledObject po = go.GetComponent<PooledObject>();
        Pool pool;
        if (po == null || !m_pools.TryGetValue(po.m_basePrefabInstanceId, out pool))
        {
            Destroy(go);
            return;
        }

        go.SetActive(false);
        go.transform.SetParent(transform, false);
        if (!pool.m_allObjects.Contains(po))
        {
            pool.m_allObjects.Add(po);
        }
        if (!pool.m_available.Contains(po))
        {
            po.m_objectVersion++;
            pool.m_available.Add(po);
        }
    }

    /// <summary>
    /// Forgets a copy that is being destroyed, so it is never handed out again.
    /// </summary>
    public void RevoveFromPool(int prefabInstanceId, PooledObject po)
    {
        Pool pool;
        if (m_pools.TryGetValue(prefabInstanceId, out pool))
        {
            pool.m_allObjects.Remove(po);
            pool.m_available.Remove(po);
        }
    }

    /// <summary>
    /// Destroys the waiting copies and drops the pool. Copies still handed out are destroyed when
    /// they are returned.
    /// </summary>
    public void ClearPool(int prefabInstanceId)
    {
        Pool pool;
        if (m_pools.TryGetValue(prefabInstanceId, out pool))
        {
            m_pools.Remove(prefabInstanceId);
            DestroyAvailable(pool);
        }
    }

    public void ClearAllPools()
    {
        foreach (Pool pool in m_pools.Values)
        {
            DestroyAvailable(pool);
        }
        m_pools.Clear();
    }

    /// <summary>
    /// Drops copies that no longer exist and makes every inactive copy under the pool manager
    /// available again.
    /// </summary>
    public void RefreshPool(GameObject prefab)
    {
        Pool pool;
        if (m_pools.TryGetValue(prefab.GetInstanceID(), out pool))
        {
            pool.m_allObjects.RemoveAll(po => po == null);
            pool.m_available.Clear();
            foreach (PooledObject po in pool.m_allObjects)
            {
                if (!po.gameObject.activeSelf && po.transform.parent == transform)
                {
                    pool.m_available.Add(po);
                }
            }
        }
    }

    private Pool GetOrCreatePool(int prefabInstanceId)
    {
        Pool pool;
        if (!m_pools.TryGetValue(prefabInstanceId, out pool))
        {
            pool = new Pool();
            m_pools[prefabInstanceId] = pool;
        }
        return pool;
    }

    private PooledObject CreateCopy(GameObject prefab, int prefabInstanceId, Pool pool, Transform parent)
    {
        GameObject go = parent != null ? Instantiate(prefab, parent) : Instantiate(prefab);
        PooledObject po = go.GetComponent<PooledObject>();
        if (po == null)
        {
            po = go.AddComponent<PooledObject>();
        }
        po.m_basePrefabInstanceId = prefabInstanceId;
        pool.m_allObjects.Add(po);
        return po;
    }

    /// <summary>
    /// The newest waiting copy, skipping any destroyed without being removed.
    /// </summary>
    private PooledObject TakeAvailable(Pool pool)
    {
        while (pool.m_available.Count > 0)
        {
            int last = pool.m_available.Count - 1;
            PooledObject po = pool.m_available[last];
            pool.m_available.RemoveAt(last);
            if (po != null)
            {
                return po;
            }
        }
        return null;
    }

    private void DestroyAvailable(Pool pool)
    {
        foreach (PooledObject po in pool.m_available)
        {
            if (po != null)
            {
                Destroy(po.gameObject);
            }
        }
        pool.m_available.Clear();
    }
}
