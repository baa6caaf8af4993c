// Stand-in for the Unity engine's Animator: keeps parameters (by name and by hash), layer weights
// and the state last played on each layer, so the game can set and read them back. There is no
// state machine: triggers stay set until reset, and no animation runs.
using System;
using System.Collections.Generic;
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
        private List<float> m_layerWeights = new List<float> { 1f };
        private List<AnimatorStateInfo> m_states = new List<AnimatorStateInfo> { new AnimatorStateInfo() };

        public float speed { get; set; } = 1f;

        public bool applyRootMotion { get; set; }

        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;

        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        public bool fireEvents { get; set; } = true;

        public bool logWarnings { get; set; } = true;

        public bool isInitialized { get { return true; } }

        public bool isHuman { get { return false; } }

        public bool hasBoundPlayables { get { return false; } }

        public int layerCount { get { return m_layerNames.Count; } }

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

        public void SetTrigger(int id) { m_bools[id] = true; }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

        public void ResetTrigger(int id) { m_bools[id] = false; }

        // Layers -----------------------------------------------------------------------------

        // Without a controller the layers are not known in advance: a new name gets the next index.
        public int GetLayerIndex(string layerName)
        {
            if (layerName == null) return -1;
            int index = m_layerNames.IndexOf(layerName);
            if (index >= 0) return index;
            m_layerNames.Add(layerName);
            m_layerWeights.Add(0f);
            m_states.Add(new AnimatorStateInfo());
            return m_layerNames.Count - 1;
        }

        public string GetLayerName(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < m_layerNames.Count ? m_layerNames[layerIndex] : null;
        }

        public float GetLayerWeight(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < m_layerWeights.Count ? m_layerWeights[layerIndex] : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex < 0) return;
            while (m_layerNames.Count <= layerIndex) GetLayerIndex("Layer " + m_layerNames.Count);
            m_layerWeights[layerIndex] = weight;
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

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        public bool IsInTransition(int layerIndex) { return false; }

        public bool HasState(int layerIndex, int stateID)
        {
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(layerIndex);
            return stateID != 0 && (info.fullPathHash == stateID || info.shortNameHash == stateID);
        }

        // Moves each layer's current state on by deltaTime (states last one second).
        public void Update(float deltaTime)
        {
            for (int i = 0; i < m_states.Count; ++i)
            {
                AnimatorStateInfo info = m_states[i];
                if (info.fullPathHash == 0) continue;
                info.normalizedTime += deltaTime * speed * info.speed / (info.length > 0f ? info.length : 1f);
                m_states[i] = info;
            }
        }

        // Forgets parameter values and played states.
        public void Rebind()
        {
            m_floats.Clear();
            m_integers.Clear();
            m_bools.Clear();
            for (int i = 0; i < m_states.Count; ++i) m_states[i] = new AnimatorStateInfo();
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return null; }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return new T[0]; }
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }
}
