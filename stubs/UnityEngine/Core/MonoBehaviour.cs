// Stand-in for the Unity engine's MonoBehaviour and ScriptableObject: script bases. The frame loop
// (EngineLoop) calls their messages; coroutines run as the engine runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>
        /// Unlike Unity, this stub starts the coroutine even when the game object is inactive;
        /// Unity refuses and logs an error in that case.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            m_coroutines.Add(c);
            try { c.Step(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                EngineLoop.Exceptions.Add(e);
                c.Stop();
            }
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Lifecycle.InvokeReturning(this, methodName, value);
            IEnumerator e = result as IEnumerator;
            if (e == null) return null;
            Coroutine c = StartCoroutine(e);
            c.m_methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_root == routine) c.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_methodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines.ToArray()) c.Stop();
        }

        /// <summary>
        /// Here Invoke runs as a coroutine, so StopAllCoroutines also cancels it. In Unity only
        /// CancelInvoke cancels an Invoke.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeLater(methodName, time));
        }

        public void CancelInvoke()
        {
            foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_invokeName != null) c.Stop();
        }

        public void CancelInvoke(string methodName)
        {
            foreach (Coroutine c in m_coroutines.ToArray()) if (c.m_invokeName == methodName) c.Stop();
        }

        private IEnumerator InvokeLater(string methodName, float time)
        {
            m_coroutines[m_coroutines.Count - 1].m_invokeName = methodName;
            if (time > 0.0f) yield return new WaitForSeconds(time);
            else yield return null;
            Lifecycle.Invoke(this, methodName, null);
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.Invoke(so, "Awake", null);
            Lifecycle.Invoke(so, "OnEnable", null);
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className);
                if (t != null) return CreateInstance(t);
            }
            return null;
        }
    }
}
