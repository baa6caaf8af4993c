// Stand-in for the Unity engine's UnityEvent and UnityAction (UnityEngine.Events): events whose listeners
// are added in code and called in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_listeners.Add(call); }

        /// <summary>
        /// Only the first matching entry is removed, whereas Unity's RemoveListener drops every
        /// runtime listener with that target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }

        public void RemoveAllListeners() { m_listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in m_listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }

        public void RemoveAllListeners() { m_listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_listeners.ToArray()) call(arg0);
        }
    }
}
