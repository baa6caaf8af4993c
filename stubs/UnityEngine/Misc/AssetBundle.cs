// Stand-in for the Unity engine's AssetBundle: bundles a host registers by file path, each holding named
// assets. Loading an unregistered file gives null. Loads finish at once; async forms return a completed request.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> s_registered = new Dictionary<string, AssetBundle>();

        private readonly List<string> m_assetNames = new List<string>();
        private readonly List<Object> m_assets = new List<Object>();

        // Host-facing: a bundle with the given bundle name; add its assets with AddAsset.
        public AssetBundle(string bundleName)
        {
            name = bundleName;
        }

        // Host-facing: adds an asset under its name in the bundle, e.g. "assets/catalogue/item.asset" or "item".
        public void AddAsset(string assetName, Object asset)
        {
            m_assetNames.Add(assetName);
            m_assets.Add(asset);
        }

        // Host-facing: LoadFromFile(path) and LoadFromFileAsync(path) will return this bundle.
        public static void Register(string filePath, AssetBundle bundle)
        {
            s_registered[Key(filePath)] = bundle;
        }

        private static string Key(string filePath)
        {
            try
            {
                return Path.GetFullPath(filePath).Replace('\\', '/');
            }
            catch (Exception)
            {
                return filePath;
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle bundle;
            if (path != null && s_registered.TryGetValue(Key(path), out bundle)) return bundle;
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        public void Unload(bool unloadAllLoadedObjects) { }

        public bool Contains(string name) { return IndexOf(name, typeof(Object)) >= 0; }

        // Matches the full asset name or its file name without extension, ignoring case.
        private static bool NameMatches(string assetName, string wanted)
        {
            if (string.Equals(assetName, wanted, StringComparison.OrdinalIgnoreCase)) return true;
            return string.Equals(Path.GetFileNameWithoutExtension(assetName), wanted, StringComparison.OrdinalIgnoreCase);
        }

        private int IndexOf(string name, Type type)
        {
            for (int i = 0; i < m_assets.Count; i++)
            {
                if (NameMatches(m_assetNames[i], name) && m_assets[i] != null && type.IsInstanceOfType(m_assets[i])) return i;
            }
            return -1;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            int i = IndexOf(name, type);
            return i < 0 ? null : m_assets[i];
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object found = LoadAsset(name, type);
            return new AssetBundleRequest(found == null ? new Object[0] : new Object[] { found });
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

        public T[] LoadAllAssets<T>() where T : Object
        {
            Object[] found = LoadAllAssets(typeof(T));
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)found[i];
            return result;
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (Object o in m_assets)
            {
                if (o != null && type.IsInstanceOfType(o)) result.Add(o);
            }
            return result.ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }

        public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }

        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            return new AssetBundleRequest(LoadAllAssets(type));
        }
    }

    // The result of AssetBundle.LoadFromFileAsync; here always complete. assetBundle is null for unknown files.
    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly AssetBundle m_bundle;

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            m_bundle = bundle;
            Complete();
        }

        public AssetBundle assetBundle { get { return m_bundle; } }
    }

    // The result of an asset load from a bundle; here always complete.
    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object[] m_assets;

        internal AssetBundleRequest(Object[] assets)
        {
            m_assets = assets;
            Complete();
        }

        public Object asset { get { return m_assets.Length > 0 ? m_assets[0] : null; } }

        public Object[] allAssets { get { return m_assets; } }
    }
}
