using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the registered systems at start-up, one at a time in registration order, each only once
/// the systems it depends on have finished. A system gets StartLoad once, then ContinueLoad each
/// frame until it reports IsLoadComplete. The object holding it (the system prefab) is kept across
/// scene loads; StartFromCorrectScene looks for it in every scene.
/// </summary>
public class SystemLoader : JalreFen.Singleton<SystemLoader>
{
    private List<LoadableSystem> m_systems = new List<LoadableSystem>();
    private List<LoadableSystem> m_started = new List<LoadableSystem>();
    private LoadableSystem m_current;
    private bool m_haveAllLoaded;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void RegisterLoadableSystem(LoadableSystem system)
    {
        if (!m_systems.Contains(system))
        {
            m_systems.Add(system);
            m_haveAllLoaded = false;
        }
    }

    public bool IsLoadComplete()
    {
        return m_haveAllLoaded;
    }

    /// <summary>
    /// Systems that no longer report complete are loaded again.
    /// </summary>
    public void ResetHaveAllLoaded()
    {
        m_haveAllLoaded = false;
        m_started.RemoveAll(s => !s.IsLoadComplete());
    }

    private bool DependenciesLoaded(LoadableSystem system)
    {
        LoadableSystem[] dependencies = system.GetDependencies();
        if (dependencies != null)
        {
            foreach (LoadableSystem dependency in dependencies)
            {
                if (dependency != null && !dependency.IsLoadComplete())
                {
                    return false;
                }
            }
        }
        return true;
    }

    void Update()
    {
        if (m_haveAllLoaded)
        {
            return;
        }

        if (m_current == null)
        {
            foreach (LoadableSystem system in m_systems)
            {
                if (!m_started.Contains(system) && DependenciesLoaded(system))
                {
                    m_current = system;
                    m_started.Add(system);
                    system.StartLoad();
                    break;
                }
            }
        }

        if (m_current != null)
        {
            if (!m_current.IsLoadComplete())
            {
                m_current.ContinueLoad();
            }
            if (m_current.IsLoadComplete())
            {
                m_current = null;
            }
        }

        if (m_current == null && m_started.Count == m_systems.Count && m_systems.TrueForAll(s => s.IsLoadComplete()))
        {
            m_haveAllLoaded = true;
        }
    }
}
