// Stand-in for the Unity engine's Resources: objects a host registers by path; unknown paths load as null.
// Loads finish at once; the async forms return an already completed request.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> s_objects = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        // Host-facing: makes obj loadable at path (relative to a Resources folder, no extension,
        // forward slashes, e.g. "Textures/Livery1"). Several objects of different types may share a path.
        public static void Register(string path, Object obj)
        {
            List<Object> list;
            if (!s_objects.TryGetValue(Normalise(path), out list))
            {
                list = new List<Object>();
                s_objects[Normalise(path)] = list;
            }
            list.Add(obj);
        }

        // Host-facing: forgets every registered object.
        public static void Clear()
        {
            s_objects.Clear();
        }

        private static string Normalise(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            List<Object> list;
            if (!s_objects.TryGetValue(Normalise(path), out list)) return null;
            foreach (Object o in list)
            {
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(Load(path, type));
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] found = LoadAll(path, typeof(T));
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)found[i];
            return result;
        }

        // Everything registered at path or in folders below it.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string folder = Normalise(path);
            List<Object> result = new List<Object>();
            foreach (KeyValuePair<string, List<Object>> entry in s_objects)
            {
                bool inside = folder.Length == 0
                    || string.Equals(entry.Key, folder, StringComparison.OrdinalIgnoreCase)
                    || entry.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
                if (!inside) continue;
                foreach (Object o in entry.Value)
                {
                    if (o != null && systemTypeInstance.IsInstanceOfType(o)) result.Add(o);
                }
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    // The result of Resources.LoadAsync; here always complete.
    public class ResourceRequest : AsyncOperation
    {
        private readonly Object m_asset;

        internal ResourceRequest(Object asset)
        {
            m_asset = asset;
            Complete();
        }

        public Object asset { get { return m_asset; } }
    }
}
