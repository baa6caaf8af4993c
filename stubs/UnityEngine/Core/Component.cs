// Stand-in for the Unity engine's Component and Behaviour: a part attached to a GameObject, found by
// type on it, its children or its parents; a Behaviour can be enabled and disabled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject m_gameObject;

        internal void Attach(GameObject go) { m_gameObject = go; }

        public GameObject gameObject { get { return m_gameObject; } }

        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject == null ? base.name : m_gameObject.name; }
            set { if (m_gameObject == null) base.name = value; else m_gameObject.name = value; }
        }

        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }

        private static bool Matches(Component c, Type type) { return !c.m_destroyed && type.IsInstanceOfType(c); }

        private IEnumerable<Component> Own(Type type) { return m_gameObject.m_components.Where(c => Matches(c, type)); }

        private IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            Transform t = transform;
            if (!includeInactive && !t.gameObject.activeInHierarchy) yield break;
            yield return t;
            foreach (Transform child in t.Children.ToList())
            {
                foreach (Transform d in child.SelfAndDescendantsOf(includeInactive)) yield return d;
            }
        }

        internal IEnumerable<Transform> SelfAndDescendantsOf(bool includeInactive) { return SelfAndDescendants(includeInactive); }

        private IEnumerable<Transform> SelfAndAncestors()
        {
            for (Transform t = transform; t != null; t = t.parent) yield return t;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return Own(type).FirstOrDefault(); }

        public Component GetComponent(string type) { return m_gameObject.m_components.FirstOrDefault(c => !c.m_destroyed && c.GetType().Name == type); }

        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public T[] GetComponents<T>() { return Own(typeof(T)).Cast<T>().ToArray(); }

        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component[] GetComponents(Type type) { return Own(type).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return SelfAndDescendants(includeInactive).SelectMany(t => t.Own(type)).ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            return SelfAndAncestors().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.Own(type)).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return SelfAndAncestors().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.Own(typeof(T))).Cast<T>().ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_gameObject.m_components.ToList())
            {
                if (c.m_destroyed) continue;
                received |= Lifecycle.Invoke(c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        /// <summary>
        /// The options argument is ignored: each object is sent the message with
        /// DontRequireReceiver, so nothing is logged when no object in the hierarchy has the
        /// method, while Unity logs a no-receiver error under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Transform t in SelfAndDescendants(false).ToList())
            {
                t.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            // Destroying a Transform silently does nothing in this stub; Unity logs an error
            // telling the caller to destroy the GameObject instead.
            if (this is Transform) return;
            Lifecycle.DestroyComponent(this, m_gameObject != null && m_gameObject.activeInHierarchy);
        }

        internal void MarkDestroyed()
        {
            base.DestroyNow();
            if (m_gameObject != null) m_gameObject.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Lifecycle.EnabledChanged(this, value);
            }
        }

        internal void SetEnabledSilently(bool value) { m_enabled = value; }

        public bool isActiveAndEnabled { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy && !m_destroyed; } }
    }
}
