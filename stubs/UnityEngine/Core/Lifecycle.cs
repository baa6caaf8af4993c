// Part of the Unity engine stand-in: calls the messages Unity sends to scripts (Awake, OnEnable,
// Start, OnDisable, OnDestroy and the rest) by name, as Unity finds them, on any access level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private class State
        {
            public bool Awoken;
            public bool Started;
            public bool Live;
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Component, State> s_states =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Component, State>();
        private static readonly Dictionary<Tuple<Type, string>, MethodInfo> s_methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        internal static List<Behaviour> s_deferredAwake;

        private static State StateOf(Component c) { return s_states.GetOrCreateValue(c); }

        internal static bool IsStarted(Behaviour b) { return StateOf(b).Started; }

        internal static bool NeedsStart(Behaviour b)
        {
            State s = StateOf(b);
            return s.Awoken && !s.Started && s.Live;
        }

        internal static void MarkStarted(Behaviour b) { StateOf(b).Started = true; }

        internal static bool IsLive(Behaviour b) { return StateOf(b).Live; }

        internal static MethodInfo Find(Type type, string name)
        {
            Tuple<Type, string> key = Tuple.Create(type, name);
            MethodInfo m;
            if (s_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                if (t.Assembly == typeof(Lifecycle).Assembly && t.Namespace == "UnityEngine") break;
                foreach (MethodInfo cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (cand.Name == name && cand.GetParameters().Length <= 1 && !cand.IsGenericMethodDefinition) { m = cand; break; }
                }
            }
            s_methods[key] = m;
            return m;
        }

        internal static bool Invoke(Object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            InvokeMethod(target, m, arg);
            return true;
        }

        internal static object InvokeReturning(Object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            return m == null ? null : InvokeMethod(target, m, arg);
        }

        private static object InvokeMethod(Object target, MethodInfo m, object arg)
        {
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                object result = m.Invoke(target, args);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                // Besides being logged, an exception thrown by a message is also added to
                // EngineLoop.Exceptions, where Unity only logs it and carries on. The call then
                // gives null.
                EngineLoop.Exceptions.Add(e.InnerException);
                return null;
            }
        }

        // Calls a message, starting it as a coroutine where it returns an enumerator (as Start may).
        internal static void Send(Behaviour b, string name)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return;
            object result = InvokeMethod(b, m, null);
            IEnumerator e = result as IEnumerator;
            MonoBehaviour mb = b as MonoBehaviour;
            if (e != null && mb != null && !mb.m_destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
        }

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            GameObject go = c.gameObject;
            if (go.IsPrefabAsset || !go.activeInHierarchy) return;
            if (b == null)
            {
                Awake(c);
                return;
            }
            if (s_deferredAwake != null)
            {
                s_deferredAwake.Add(b);
                return;
            }
            Wake(b);
        }

        private static void Awake(Component c)
        {
            State s = StateOf(c);
            if (s.Awoken) return;
            s.Awoken = true;
            Behaviour b = c as Behaviour;
            if (b != null) Send(b, "Awake");
        }

        // Awake (once), then OnEnable if enabled.
        internal static void Wake(Behaviour b)
        {
            if (b.m_destroyed || b.gameObject.IsPrefabAsset || !b.gameObject.activeInHierarchy) return;
            Awake(b);
            if (b.m_destroyed) return;
            if (b.enabled && !StateOf(b).Live && b.gameObject.activeInHierarchy)
            {
                StateOf(b).Live = true;
                Send(b, "OnEnable");
            }
        }

        private static void GoDark(Behaviour b)
        {
            State s = StateOf(b);
            if (!s.Live) return;
            s.Live = false;
            Send(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b.gameObject == null || b.gameObject.IsPrefabAsset || !b.gameObject.activeInHierarchy) return;
            if (value)
            {
                if (s_deferredAwake != null && !StateOf(b).Awoken) return;
                Wake(b);
            }
            else GoDark(b);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.IsPrefabAsset) return;
            List<Component> all = go.transform.SelfAndDescendantsOf(true)
                .Where(t => t.gameObject.activeInHierarchy == active)
                .SelectMany(t => t.gameObject.m_components.ToList()).ToList();
            foreach (Component c in all)
            {
                if (c.m_destroyed) continue;
                Behaviour b = c as Behaviour;
                if (active)
                {
                    if (b == null) Awake(c);
                    else if (s_deferredAwake != null && !StateOf(b).Awoken) s_deferredAwake.Add(b);
                    else Wake(b);
                }
                else if (b != null)
                {
                    GoDark(b);
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                }
            }
        }

        internal static void DisableForDestroy(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendantsOf(true).ToList())
            {
                foreach (Component c in t.gameObject.m_components.ToList())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || b.m_destroyed) continue;
                    GoDark(b);
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                }
            }
        }

        internal static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.m_destroyed) return;
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                GoDark(b);
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
                if (StateOf(b).Awoken) Send(b, "OnDestroy");
            }
            c.MarkDestroyed();
        }
    }
}
