/*
 * Loads a configured list of asset bundle files from the streaming assets folder and keeps each
 * one under its bundle name. StartLoad queues the paths. After that, each ContinueLoad call either
 * starts the next asynchronous load or stores a finished one, and the first call that finds
 * nothing queued or in flight marks loading complete. Start drives these calls itself when
 * m_manualLoad is set; otherwise Awake registers the manager with SystemLoader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the built-in asset bundles from the streaming assets folder and keeps them by name.
/// </summary>
public class AssetBundleManager : JalreFen.Singleton<AssetBundleManager>, LoadableSystem
{
    [Serializable]
    public class PlatformConfiguration
    {
        public string[] m_builtInStreamingAssetBundles;
    }

    [SerializeField] private PlatformConfiguration[] m_platformSpecificBuiltIns;

    [SerializeField] private bool m_manualLoad = false;

    private Dictionary<string, AssetBundle> m_assetBundles = new Dictionary<string, AssetBundle>();
    private List<string> m_toLoad = new List<string>();
    bool m_done = false;

    private AssetBundleCreateRequest m_currentlyLoadingBundle = null;

    /// <summary>
    /// Static, so it outlives this instance: a later instance sees it set, skips registration and
    /// reports the load as complete.
    /// </summary>
    private static bool m_loadIsDone;

    public bool IsLoadComplete()
    {
        return m_done || m_loadIsDone;
    }

    void Awake()
    {
        if (!m_manualLoad && !m_loadIsDone)
        {
            JalreFen.Singleton<SystemLoader>.Instance.RegisterLoadableSystem(this);
        }
    }

    IEnumerator Start()
    {
        if (m_manualLoad)
        {
            StartLoad();

            while (!IsLoadComplete())
            {
                ContinueLoad();
                yield return null;
            }
            SceneManager.LoadScene("InitialLoad");
        }
    }

    public void StartLoad()
    {
        foreach (PlatformConfiguration p in m_platformSpecificBuiltIns)
        {
            foreach (string s in p.m_builtInStreamingAssetBundles)
            {
                string path = Application.streamingAssetsPath + "/" + s;

                // Names whose file does not exist are dropped without notice, so the queue can be
                // shorter than the configured lists.
                if (System.IO.File.Exists(path))
                {
                    m_toLoad.Add(path);
                }
            }
        }
    }

    public AssetBundle GetAssetBundle(string assetBundle)
    {
        AssetBundle result = null;

        m_assetBundles.TryGetValue(assetBundle, out result);
        
        return result;
    }

    public void ContinueLoad()
    {
        // Each call advances one step. With two queued files: start A, poll until A is done and
        // store it, start B, poll and store it, then the next call finds the queue empty and sets
        // done. If StartLoad was never called, the first call marks loading done at once.
        if(m_currentlyLoadingBundle == null)
        {
            if(m_toLoad.Count == 0)
            {
                m_loadIsDone = true;
                m_done = true;
                return;
            }

            string path = m_toLoad[0];
            m_toLoad.RemoveAt(0);
            m_currentlyLoadingBundle = AssetBundle.LoadFromFileAsync(path);
        }
        else
        {
            if(m_currentlyLoadingBundle.isDone)
            {
                if (m_currentlyLoadingBundle.assetBundle != null)
                {
                    // Stored under the bundle's own name rather than its path, so a later bundle
                    // with the same name replaces an earlier one. A load that produced no bundle
                    // is skipped.
                    m_assetBundles[m_currentlyLoadingBundle.assetBundle.name] = m_currentlyLoadingBundle.assetBundle;
                }
                m_currentlyLoadingBundle = null;
            }
        }
    }

    public string GetName()
    {
        return "Asset Bundle Loader";
    }

    public LoadableSystem[] GetDependencies()
    {
        return null;
    }
}
