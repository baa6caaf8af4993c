using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This scriptable object stores a serialised asset bundle. This can be packed up separately and stored.
/// </summary>
[CreateAssetMenu(menuName = "GarvoFen/Asset Bundle File Pack")]
public class AssetBundleFilePack : ScriptableObject
{
    [SerializeField] private UnityEngine.Object[] m_allObjects;     // this is a slower data structure that the editor and runtime should rarely use
    /// <summary>
    /// Entries are keyed by object name, so with duplicate names the later object in the array
    /// wins.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> m_objectNameCache;   // use this one everywhere else. Be careful of name clashes.

    /// <summary>
    /// This checks through every object name in this scriptable object's m_allObjects array
    /// Very slow search, only to be used in the editor
    /// </summary>
    public bool ContainsObjectNameEditor(string name)
    {
        foreach(UnityEngine.Object o in m_allObjects)
        {
            if(o.name == name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This is used to create a Dictionary cache of all object names in m_allObjects. The cache is built on the first call.
    /// </summary>
    public bool ContainsObjectNameRuntime(string name)
    {
        // Built lazily on first call and never rebuilt, so changes to m_allObjects after that are
        // not seen.
        if(m_objectNameCache == null)
        {
            m_objectNameCache = new Dictionary<string, UnityEngine.Object>();
            foreach(UnityEngine.Object o in m_allObjects)
            {
                m_objectNameCache[o.name] = o;
            }
        }

        return m_objectNameCache.ContainsKey(name);
    }

    /// <summary>
    /// Retrieve a reference to an object stored in this scriptable.
    /// Use ContainsObjectNameRuntime first for speed
    /// Dictionary lookup
    /// </summary>
    public T GetObjectRuntime<T>(string name) where T : UnityEngine.Object
    {
        if (m_objectNameCache == null)
        {
            m_objectNameCache = new Dictionary<string, UnityEngine.Object>();
            foreach (UnityEngine.Object o in m_allObjects)
            {
                m_objectNameCache[o.name] = o;
            }
        }

        UnityEngine.Object outObject;
        m_objectNameCache.TryGetValue(name, out outObject);
        // Returns null for an unknown name; a wrong T makes the cast throw.
        return (T)outObject;
    }
}
