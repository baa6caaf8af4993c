// Part of the Unity engine stand-in: the frame loop a host (the example or a test) calls, doing the
// engine's part. Each frame: Start for new scripts, FixedUpdate, Update, coroutines, animators, LateUpdate,
// end-of-frame coroutines, then pending destroys and scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private class PendingDestroy
        {
            public Object Target;
            public float At;
        }

        private static readonly List<PendingDestroy> s_destroyQueue = new List<PendingDestroy>();

        /// Exceptions thrown by scripts' messages and coroutines (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// The time one frame advances by, unscaled.
        public static float FrameTime = 1.0f / 60.0f;

        /// Called at the end of each frame (the Rewired stand-in keeps last frame's state through it).
        public static event Action FrameEnded;

        internal static bool BuildingPrefab;

        /// The project's script execution order, which a host fills: scripts of a listed type run
        /// their messages before (negative) or after (positive) the default 0, others in creation order.
        public static readonly Dictionary<Type, int> ScriptExecutionOrder = new Dictionary<Type, int>();

        /// Drops every object, scene and pending work, and starts again in one empty scene.
        public static void Reset(string firstSceneName = "Boot")
        {
            foreach (Object o in Object.s_live.ToList()) o.m_destroyed = true;
            Object.s_live.Clear();
            s_destroyQueue.Clear();
            Exceptions.Clear();
            Lifecycle.s_deferredAwake = null;
            BuildingPrefab = false;
            Time.Reset();
            SceneManager.Reset(firstSceneName);
        }

        /// Creates a prefab asset: it never wakes and is never found; Instantiate makes live copies.
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, true);
        }

        /// Builds a prefab's hierarchy: every GameObject created inside the action is part of the asset.
        public static GameObject BuildPrefab(string name, Action<GameObject> build)
        {
            GameObject root = NewPrefab(name);
            bool was = BuildingPrefab;
            BuildingPrefab = true;
            try { build(root); } finally { BuildingPrefab = was; }
            return root;
        }

        /// Creates objects as a scene load does: nothing wakes until the action has run (so serialized
        /// fields can be set first), then each script gets Awake and OnEnable in creation order.
        public static void LoadObjects(Action create)
        {
            List<Behaviour> outer = Lifecycle.s_deferredAwake;
            List<Behaviour> mine = new List<Behaviour>();
            Lifecycle.s_deferredAwake = mine;
            try { create(); }
            finally { Lifecycle.s_deferredAwake = outer; }
            if (outer != null)
            {
                outer.AddRange(mine);
                return;
            }
            foreach (Behaviour b in mine) Lifecycle.Wake(b);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; ++i) Frame();
        }

        /// Runs frames until the condition holds; false if it still doesn't after maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; ++i)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void Frame()
        {
            float unscaled = Mathf.Min(FrameTime, Time.maximumDeltaTime);
            Time.frameCount++;
            Time.unscaledDeltaTime = unscaled;
            Time.unscaledTime += unscaled;
            Time.realtimeSinceStartup += FrameTime;
            Time.s_deltaTime = unscaled * Time.timeScale;
            Time.time += Time.s_deltaTime;

            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.fixedDeltaTime > 0.0f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.s_inFixedUpdate = true;
                try { Broadcast("FixedUpdate"); } finally { Time.s_inFixedUpdate = false; }
                RunCoroutines(false, true);
            }
            Broadcast("Update");
            RunCoroutines(false, false);
            Animator.StepAll();
            Broadcast("LateUpdate");
            RunCoroutines(true, false);

            ProcessDestroys();
            SceneManager.ProcessRequests();
            ProcessDestroys();
            Input.EndFrame();
            Action ended = FrameEnded;
            if (ended != null) ended();
        }

        private static List<Behaviour> LiveBehaviours()
        {
            return Object.s_live.OfType<Behaviour>().Where(b => !b.m_destroyed && Lifecycle.IsLive(b))
                .OrderBy(b => { int order; return ScriptExecutionOrder.TryGetValue(b.GetType(), out order) ? order : 0; }).ToList();
        }

        /// Scripts made by another's Start start too, before this frame's updates.
        private static void RunStarts()
        {
            List<Behaviour> pending;
            while ((pending = Object.s_live.OfType<Behaviour>().Where(b => !b.m_destroyed && Lifecycle.NeedsStart(b)).ToList()).Count > 0)
            {
                foreach (Behaviour b in pending)
                {
                    if (b.m_destroyed || !Lifecycle.NeedsStart(b)) continue;
                    Lifecycle.MarkStarted(b);
                    Lifecycle.Send(b, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.m_destroyed || !Lifecycle.IsLive(b) || !Lifecycle.IsStarted(b)) continue;
                if (Lifecycle.Find(b.GetType(), message) == null) continue;
                Lifecycle.Send(b, message);
            }
        }

        private static void RunCoroutines(bool endOfFrame, bool fixedStep)
        {
            foreach (MonoBehaviour mb in Object.s_live.OfType<MonoBehaviour>().Where(m => m.m_coroutines.Count > 0).ToList())
            {
                foreach (Coroutine c in mb.m_coroutines.ToList())
                {
                    if (c.IsDone || mb.m_destroyed || !c.Ready(endOfFrame, fixedStep)) continue;
                    try { c.Step(); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Exceptions.Add(e);
                        c.Stop();
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new PendingDestroy { Target = obj, At = Time.time + delay });
        }

        private static void ProcessDestroys()
        {
            foreach (PendingDestroy p in s_destroyQueue.Where(p => p.At <= Time.time).ToList())
            {
                s_destroyQueue.Remove(p);
                if (p.Target) p.Target.DestroyNow();
            }
        }
    }
}
