// Stand-in for the Unity engine's GameObject: holds components and a Transform, is active or not,
// and belongs to a scene (or is a prefab asset, which never wakes and is never found).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;
        private Transform m_transform;
        internal Scene m_scene;
        internal bool IsPrefabAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            IsPrefabAsset = prefab || EngineLoop.BuildingPrefab;
            m_scene = IsPrefabAsset ? default(Scene) : SceneManager.GetActiveScene();
            m_transform = new Transform();
            m_transform.Attach(this);
            m_components.Add(m_transform);
        }

        public Transform transform { get { return m_transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored as the layer here; Unity accepts only 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// A tag the project does not define simply compares unequal here, where Unity logs an
        /// error for it.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf) return false;
                Transform p = m_transform.parent;
                return p == null ? true : p.gameObject.activeInHierarchy;
            }
        }

        public bool isStatic { get; set; }

        public Scene scene { get { return m_transform.root.gameObject.m_scene; } }

        internal void SetScene(Scene s) { m_scene = s; }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Lifecycle.HierarchyActiveChanged(this, after);
        }

        // Components ---------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            m_components.Add(c);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && GetComponent(req) == null) AddComponent(req);
                }
            }
            Lifecycle.ComponentAdded(c);
            return c;
        }

        internal void RemoveComponent(Component c) { m_components.Remove(c); }

        internal IEnumerable<Component> LiveComponents { get { return m_components.Where(c => !c.m_destroyed); } }

        public T GetComponent<T>() { return m_transform.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_transform.GetComponent(type); }
        public Component GetComponent(string type) { return m_transform.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return m_transform.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_transform.GetComponents(results); }
        public Component[] GetComponents(Type type) { return m_transform.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_transform.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_transform.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_transform.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return m_transform.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_transform.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_transform.GetComponentsInChildren(includeInactive, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_transform.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_transform.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return m_transform.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_transform.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_transform.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_transform.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_transform.SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_transform.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_transform.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { m_transform.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_transform.BroadcastMessage(methodName, null, options); }

        // Finding ------------------------------------------------------------------------------

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject g in s_live.OfType<GameObject>())
            {
                if (g.m_destroyed || g.IsPrefabAsset || !g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; --i)
                {
                    t = t.parent;
                    // A path with a leading slash never matches here, because its empty first
                    // segment sets ok to false; Unity's Find takes a leading slash to mean the
                    // first named object has no parent.
                    ok = t != null && (path[i] == "" ? false : t.name == path[i]);
                }
                if (ok) return g;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return s_live.OfType<GameObject>().Where(g => !g.m_destroyed && !g.IsPrefabAsset && g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            // As in Unity, every script in the hierarchy is disabled before any is destroyed.
            Lifecycle.DisableForDestroy(this);
            foreach (Transform child in m_transform.Children.ToList()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in m_components.ToList()) Lifecycle.DestroyComponent(c, wasActive);
            m_transform.SetParent(null, false);
            base.DestroyNow();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
