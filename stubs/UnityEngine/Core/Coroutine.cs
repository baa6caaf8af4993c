// Stand-in for the Unity engine's coroutines and yield instructions: a coroutine steps once when
// started, then resumes each frame as what it yielded allows (null, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, a nested enumerator or coroutine,
// an AsyncOperation, a CustomYieldInstruction).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_waitingOn;
        private int m_yieldFrame;
        internal string m_methodName;
        internal string m_invokeName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        public bool IsDone { get; private set; }

        internal bool WaitsForEndOfFrame { get { return m_waitingOn is WaitForEndOfFrame; } }

        internal bool WaitsForFixedUpdate { get { return m_waitingOn is WaitForFixedUpdate; } }

        internal void Stop()
        {
            IsDone = true;
            m_stack.Clear();
            m_owner.m_coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame, bool fixedStep)
        {
            object w = m_waitingOn;
            if (w == null) return !endOfFrame && !fixedStep && Time.frameCount > m_yieldFrame;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (w is WaitForFixedUpdate) return fixedStep;
            if (endOfFrame || fixedStep || Time.frameCount <= m_yieldFrame) return false;
            WaitForSeconds ws = w as WaitForSeconds;
            if (ws != null) return Time.time >= ws.m_until;
            WaitForSecondsRealtime wr = w as WaitForSecondsRealtime;
            if (wr != null) return !wr.keepWaiting;
            Coroutine c = w as Coroutine;
            if (c != null) return c.IsDone;
            AsyncOperation op = w as AsyncOperation;
            if (op != null) return op.isDone;
            CustomYieldInstruction cy = w as CustomYieldInstruction;
            if (cy != null) return !cy.keepWaiting;
            return true;
        }

        internal void Step()
        {
            while (m_stack.Count > 0 && !IsDone)
            {
                IEnumerator top = m_stack.Peek();
                bool more = top.MoveNext();
                if (IsDone) return;
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null && !(current is CustomYieldInstruction))
                {
                    m_stack.Push(nested);
                    continue;
                }
                WaitForSeconds ws = current as WaitForSeconds;
                // The deadline is kept on the instance. Two coroutines yielding one shared
                // WaitForSeconds therefore both resume at the later deadline, while Unity keeps
                // the deadline per coroutine.
                if (ws != null) ws.m_until = Time.time + ws.m_seconds;
                WaitForSecondsRealtime wr = current as WaitForSecondsRealtime;
                if (wr != null) wr.Reset();
                m_waitingOn = current;
                m_yieldFrame = Time.frameCount;
                return;
            }
            if (!IsDone) Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        internal float m_until;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_until = -1.0f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0.0f) m_until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_until) return true;
                m_until = -1.0f;
                return false;
            }
        }

        public override void Reset() { m_until = Time.realtimeSinceStartup + waitTime; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting { get { return m_predicate(); } }
    }
}
