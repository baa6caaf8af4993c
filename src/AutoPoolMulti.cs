/*
 * Pools a set of prefabs up to a fixed count per prefab, either at once or spread across frames by
 * a coroutine. With m_asLoadableSystem set, Awake registers the instance with SystemLoader and a
 * static list, and pooling waits for StartLoad; otherwise Awake pools straight away.
 * RepoolAllToSize marks listed instances whose pool has dropped below target as not loaded, so the
 * loader can run them again. OnDestroy clears each pool by the prefab instance ids cached in
 * Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoPoolMulti : MonoBehaviour, LoadableSystem
{
    [SerializeField]
    private GameObject[] m_prefabToPool;

    [SerializeField]
    private int m_numberToPool;

    [SerializeField]
    private bool m_instant;

    [SerializeField]
    private bool m_asLoadableSystem;

    /// <summary>
    /// Set true only when DoPool or the coroutine finishes; in coroutine mode it stays false across
    /// the frames pooling takes.
    /// </summary>
    private bool m_isLoaded;

    /// <summary>
    /// Index-aligned with m_prefabToPool; filled in Awake and read by OnDestroy to clear each pool.
    /// </summary>
    private int[] m_prefabInstanceId;

    private static List<AutoPoolMulti> s_allAutoPools = new List<AutoPoolMulti>();

    public static void RepoolAllToSize()
    {
        foreach(var pool in s_allAutoPools)
        {
            pool.ResetLoaded();
        }
        JalreFen.Singleton<SystemLoader>.Instance.ResetHaveAllLoaded();
    }

    /// <summary>
    /// Only ever clears the flag, never sets it. One prefab below m_numberToPool is enough to mark
    /// the whole instance unloaded.
    /// </summary>
    public void ResetLoaded()
    {
        foreach (var prefab in m_prefabToPool)
        {
            if (JalreFen.Singleton<PoolManager>.Instance.GetPoolCount(prefab) < m_numberToPool)
            {
                m_isLoaded = false;
            }
        }
    }

    public void ContinueLoad()
    {
    }

    public LoadableSystem[] GetDependencies()
    {
        return null;
    }

    public string GetName()
    {
        return "AutopoolMulti(" + name + ")";
    }

    public bool IsLoadComplete()
    {
        return m_isLoaded;
    }

    public void StartLoad()
    {
        DoPool();
    }

    void OnDestroy()
    {
        s_allAutoPools.Remove(this);
        // Pool clearing is skipped when no PoolManager instance is present.
        if (JalreFen.Singleton<PoolManager>.Instance != null)
        {
            foreach (int prefabInst in m_prefabInstanceId)
            {
                JalreFen.Singleton<PoolManager>.Instance.ClearPool(prefabInst);
            }
        }
    }

    void Awake()
    {
        m_prefabInstanceId = new int[m_prefabToPool.Length];
        for (int i=0; i < m_prefabToPool.Length; ++i)
        {
            m_prefabInstanceId[i] = m_prefabToPool[i].GetInstanceID();
        }

        if (m_asLoadableSystem)
        {
            s_allAutoPools.Add(this);
            JalreFen.Singleton<SystemLoader>.Instance.RegisterLoadableSystem(this);
        }
        else
        {
            DoPool();
        }
    }

    void DoPool()
    {
        if (m_instant)
        {
            // This deactivates the prefab object itself before it is handed to the pool manager.
            foreach (var prefab in m_prefabToPool)
            {
                prefab.SetActive(false);
                JalreFen.Singleton<PoolManager>.Instance.PoolPrefab(prefab, m_numberToPool);
            }
            m_isLoaded = true;
        }
        else
        {
            StartCoroutine(PoolPrefabsOverTime());
        }
    }

    /// <summary>
    /// The counter i runs across all prefabs, so the coroutine yields after every 20th PoolPrefab
    /// call in total; 45 calls yield after the 20th and 40th.
    /// </summary>
    IEnumerator PoolPrefabsOverTime()
    {
        int i = 0;
        foreach (var prefab in m_prefabToPool)
        {
            int startPool = JalreFen.Singleton<PoolManager>.Instance.GetPoolCount(prefab);
            prefab.SetActive(false);
            // Tops up from the current count, passing the running target each time: with startPool
            // 3 and target 5, PoolPrefab gets 4 then 5. A pool already at or above target gets no
            // calls.
            for (int pooled = startPool + 1; pooled <= m_numberToPool; ++pooled)
            {
                JalreFen.Singleton<PoolManager>.Instance.PoolPrefab(prefab, pooled);
                ++i;
                if (i % 20 == 0)
                {
                    yield return null;
                }
            }
            

            JalreFen.Singleton<PoolManager>.Instance.RefreshPool(prefab);
        }

        m_isLoaded = true;
    }
}
