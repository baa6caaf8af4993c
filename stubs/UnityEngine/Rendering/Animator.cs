// Stand-in for the Unity engine's Animator: keeps parameters (by name and by hash) and the state
// last played on each layer, so the game can set and read them back. With a
// RuntimeAnimatorController that a host has filled with states (AnimatorControllerGraph.cs) it runs
// that state machine once a frame (EngineLoop): transitions, triggers used up, StateMachineBehaviour
// enter/exit calls, state times and animation events; no pose is animated. Without one there is no
// state machine: triggers stay set until reset, and nothing moves on unless Update is called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private const string c_baseLayer = "Base Layer";

        private Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private Dictionary<int, int> m_integers = new Dictionary<int, int>();
        private Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        private List<string> m_layerNames = new List<string> { c_baseLayer };
        private List<AnimatorStateInfo> m_states = new List<AnimatorStateInfo> { new AnimatorStateInfo() };
        private List<int> m_triggers = new List<int>();
        private RuntimeAnimatorController m_controller;
        // Each layer's current state, as its index in the layer (-1: none yet).
        private int[] m_current = new int[0];

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;

        // A controller's layers replace the known layers; each starts in its default state next step.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_controller; }
            set
            {
                m_controller = value;
                if (value == null) return;
                m_layerNames = value.m_layers.ConvertAll(l => l.name);
                m_states = value.m_layers.ConvertAll(l => new AnimatorStateInfo());
                m_current = value.m_layers.ConvertAll(l => -1).ToArray();
            }
        }

        // The CRC-32 of the name's UTF-8 bytes, as Unity computes it.
        public static int StringToHash(string name)
        {
            return (int)PngCodec.Crc32(Encoding.UTF8.GetBytes(name ?? ""));
        }

        // Parameters -------------------------------------------------------------------------

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }

        public void SetFloat(int id, float value) { m_floats[id] = value; }

        // Moves the value part of the way towards the target, as damping over dampTime would.
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f)
            {
                m_floats[id] = value;
                return;
            }
            float current = GetFloat(id);
            float t = 1f - (float)Math.Exp(-deltaTime / dampTime);
            m_floats[id] = current + (value - current) * t;
        }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

        public float GetFloat(int id)
        {
            float f;
            return m_floats.TryGetValue(id, out f) ? f : 0f;
        }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

        public void SetInteger(int id, int value) { m_integers[id] = value; }

        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }

        public int GetInteger(int id)
        {
            int i;
            return m_integers.TryGetValue(id, out i) ? i : 0;
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public void SetBool(int id, bool value) { m_bools[id] = value; }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id)
        {
            bool b;
            return m_bools.TryGetValue(id, out b) && b;
        }

        // A trigger is a bool that is set until reset; GetBool reads it.
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id) { m_bools[id] = true; if (!m_triggers.Contains(id)) m_triggers.Add(id); }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

        public void ResetTrigger(int id) { m_bools[id] = false; }

        // Layers -----------------------------------------------------------------------------

        // Without a controller the layers are not known in advance: a new name gets the next index.
        public int GetLayerIndex(string layerName)
        {
            if (layerName == null) return -1;
            int index = m_layerNames.IndexOf(layerName);
            if (index >= 0 || m_controller != null) return index;
            m_layerNames.Add(layerName);
            m_states.Add(new AnimatorStateInfo());
            return m_layerNames.Count - 1;
        }

        // Makes the layer known; the weight is not kept, as nothing reads it back.
        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex < 0 || (m_controller != null && layerIndex >= m_layerNames.Count)) return;
            while (m_layerNames.Count <= layerIndex) GetLayerIndex("Layer " + m_layerNames.Count);
        }

        // States -----------------------------------------------------------------------------

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        // A name with no layer prefix is taken as a state on the given layer (layer 0 for -1).
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName == null) return;
            int index = LayerFor(layer);
            int dot = stateName.LastIndexOf('.');
            string shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            string fullPath = dot >= 0 ? stateName : m_layerNames[index] + "." + stateName;
            SetState(index, StringToHash(fullPath), StringToHash(shortName), normalizedTime);
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            SetState(LayerFor(layer), stateNameHash, stateNameHash, normalizedTime);
        }

        public void PlayInFixedTime(string stateName) { Play(stateName, -1, 0f); }

        public void PlayInFixedTime(string stateName, int layer) { Play(stateName, layer, 0f); }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime) { Play(stateName, layer, fixedTime); }

        // Cross-fades finish at once.
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, float.NegativeInfinity); }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateName, layer, normalizedTimeOffset); }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration) { Play(stateHashName, -1, float.NegativeInfinity); }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) { Play(stateHashName, layer, float.NegativeInfinity); }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateHashName, layer, normalizedTimeOffset); }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(stateName, -1, 0f); }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) { Play(stateName, layer, 0f); }

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration) { Play(stateHashName, -1, 0f); }

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer) { Play(stateHashName, layer, 0f); }

        private int LayerFor(int layer)
        {
            if (layer < 0) return 0;
            while (m_layerNames.Count <= layer) GetLayerIndex("Layer " + m_layerNames.Count);
            return layer;
        }

        // Playing the state already current keeps its time unless a time is given.
        private void SetState(int layer, int fullPathHash, int shortNameHash, float normalizedTime)
        {
            AnimatorControllerState state = m_controller != null && layer < m_current.Length ? m_controller.m_layers[layer].Find(fullPathHash) : null;
            if (state != null)
            {
                if (state != Current(layer) || !float.IsNegativeInfinity(normalizedTime)) Enter(layer, state, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
                return;
            }
            AnimatorStateInfo info = m_states[layer];
            bool same = info.fullPathHash == fullPathHash;
            info.fullPathHash = fullPathHash;
            info.shortNameHash = shortNameHash;
            info.length = 1f;
            info.speed = 1f;
            info.speedMultiplier = 1f;
            if (!float.IsNegativeInfinity(normalizedTime)) info.normalizedTime = normalizedTime;
            else if (!same) info.normalizedTime = 0f;
            m_states[layer] = info;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < m_states.Count ? m_states[layerIndex] : new AnimatorStateInfo();
        }

        // Moves each layer's current state on by deltaTime (states last one second; a controller's
        // states last their length and run the state machine).
        public void Update(float deltaTime)
        {
            if (m_controller != null)
            {
                Step(deltaTime * speed);
                return;
            }
            for (int i = 0; i < m_states.Count; ++i)
            {
                AnimatorStateInfo info = m_states[i];
                if (info.fullPathHash == 0) continue;
                info.normalizedTime += deltaTime * speed * info.speed / (info.length > 0f ? info.length : 1f);
                m_states[i] = info;
            }
        }

        // The state machine ---------------------------------------------------------------------

        // One step of every layer: the default state entered if none is current, then at most one
        // transition (any-state ones first), then the state's time moved on and its events fired.
        private void Step(float deltaTime)
        {
            for (int layer = 0; layer < m_current.Length; ++layer)
            {
                AnimatorControllerLayer graph = m_controller.m_layers[layer];
                if (Current(layer) == null)
                {
                    if (graph.defaultState == null) continue;
                    Enter(layer, graph.defaultState, 0f);
                }
                foreach (AnimatorControllerTransition t in graph.m_transitions)
                {
                    if (t.m_from == null ? t.m_to == Current(layer) : t.m_from != Current(layer)) continue;
                    if (t.m_exitTime.HasValue && m_states[layer].normalizedTime < t.m_exitTime.Value) continue;
                    if (!Array.TrueForAll(t.m_conditions, Holds)) continue;
                    foreach (AnimatorCondition c in t.m_conditions)
                    {
                        int id = StringToHash(c.parameter);
                        if (c.mode == AnimatorConditionMode.If && m_triggers.Remove(id)) m_bools[id] = false;
                    }
                    Enter(layer, t.m_to, 0f);
                    break;
                }
                AnimatorControllerState state = Current(layer);
                AnimatorStateInfo info = m_states[layer];
                float from = info.normalizedTime;
                info.normalizedTime += deltaTime / (state.length > 0f ? state.length : 1f);
                m_states[layer] = info;
                foreach (KeyValuePair<float, string> e in state.m_events)
                {
                    if (Passes(from, info.normalizedTime, e.Key, state.loop) && Current(layer) == state)
                    {
                        gameObject.SendMessage(e.Value, null, SendMessageOptions.RequireReceiver);
                    }
                }
            }
        }

        private AnimatorControllerState Current(int layer)
        {
            return m_current[layer] < 0 ? null : m_controller.m_layers[layer].m_states[m_current[layer]];
        }

        // Whether time moving from..to passes at (at+n for each loop n, if the state loops).
        private static bool Passes(float from, float to, float at, bool loop)
        {
            if (!loop) return from < at && at <= to || from == 0f && at == 0f && to > 0f;
            for (float n = (float)Math.Floor(from); n <= to; n += 1f)
            {
                if ((from < n + at || from == 0f && at == 0f) && n + at <= to) return true;
            }
            return false;
        }

        // Makes the state current. As in Unity for a transition of no length, the new state's
        // behaviours hear OnStateEnter first, then the old state's OnStateExit.
        private void Enter(int layer, AnimatorControllerState state, float normalizedTime)
        {
            AnimatorControllerState old = Current(layer);
            AnimatorStateInfo oldInfo = m_states[layer];
            AnimatorStateInfo info = new AnimatorStateInfo
            {
                fullPathHash = state.fullPathHash, shortNameHash = state.nameHash, tagHash = state.tagHash,
                length = state.length, loop = state.loop, speed = 1f, speedMultiplier = 1f, normalizedTime = normalizedTime,
            };
            m_current[layer] = m_controller.m_layers[layer].m_states.IndexOf(state);
            m_states[layer] = info;
            foreach (StateMachineBehaviour b in state.behaviours) Tell(() => { b.OnStateEnter(this, info, layer); b.OnStateEnter(this, info, layer, Animations.AnimatorControllerPlayable.Null); });
            if (old == null) return;
            foreach (StateMachineBehaviour b in old.behaviours) Tell(() => { b.OnStateExit(this, oldInfo, layer); b.OnStateExit(this, oldInfo, layer, Animations.AnimatorControllerPlayable.Null); });
        }

        private bool Holds(AnimatorCondition c)
        {
            int id = StringToHash(c.parameter);
            float value = m_integers.ContainsKey(id) ? GetInteger(id) : GetFloat(id);
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return GetBool(id);
                case AnimatorConditionMode.IfNot: return !GetBool(id);
                case AnimatorConditionMode.Greater: return value > c.threshold;
                case AnimatorConditionMode.Less: return value < c.threshold;
                case AnimatorConditionMode.Equals: return GetInteger(id) == (int)c.threshold;
                default: return GetInteger(id) != (int)c.threshold;
            }
        }

        // A behaviour that throws is logged and the engine goes on, as Unity does.
        private static void Tell(Action call)
        {
            try { call(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                EngineLoop.Exceptions.Add(e);
            }
        }

        // Steps every live Animator that runs a controller, once a frame after Update.
        internal static void StepAll()
        {
            foreach (Animator a in Object.s_live.OfType<Animator>().ToList())
            {
                if (a.m_destroyed || a.m_controller == null || !Lifecycle.IsLive(a)) continue;
                a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return GetBehaviours<T>().FirstOrDefault(); }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            if (m_controller == null) return new T[0];
            return m_controller.m_layers.SelectMany(l => l.m_states).SelectMany(st => st.behaviours).OfType<T>().ToArray();
        }
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }
}
