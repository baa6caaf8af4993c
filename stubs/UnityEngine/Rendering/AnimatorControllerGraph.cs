// Stand-in for what an animator controller asset holds (in Unity the editor's AnimatorController,
// AnimatorState, AnimatorStateTransition and AnimatorCondition, and the AnimationEvents of a state's
// clip): layers of states and the transitions between them, filled by a host and run by Animator.
// Transitions take no time; an any-state transition never re-enters the state already current.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorControllerLayer
    {
        internal readonly List<AnimatorControllerState> m_states = new List<AnimatorControllerState>();
        internal readonly List<AnimatorControllerTransition> m_transitions = new List<AnimatorControllerTransition>();

        internal AnimatorControllerLayer(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }

        /// The state the layer starts in; the first state added unless set.
        public AnimatorControllerState defaultState { get; set; }

        public AnimatorControllerState AddState(string name, float length = 1f, bool loop = false, string tag = null, params StateMachineBehaviour[] behaviours)
        {
            AnimatorControllerState state = new AnimatorControllerState(this.name, name, length, loop, tag, behaviours);
            m_states.Add(state);
            if (defaultState == null) defaultState = state;
            return state;
        }

        /// A transition from the named state (null: from any state), taken once every condition holds
        /// and, when exitTime is given, the state's normalized time has reached it.
        public AnimatorControllerLayer AddTransition(string from, string to, float? exitTime, params AnimatorCondition[] conditions)
        {
            m_transitions.Add(new AnimatorControllerTransition { m_from = from == null ? null : Find(from), m_to = Find(to), m_exitTime = exitTime, m_conditions = conditions });
            return this;
        }

        public AnimatorControllerLayer AddTransition(string from, string to, params AnimatorCondition[] conditions)
        {
            return AddTransition(from, to, null, conditions);
        }

        internal AnimatorControllerState Find(string name)
        {
            int hash = Animator.StringToHash(name);
            foreach (AnimatorControllerState s in m_states)
            {
                if (s.nameHash == hash || s.fullPathHash == hash) return s;
            }
            throw new System.ArgumentException("No state " + name + " in layer " + this.name);
        }

        internal AnimatorControllerState Find(int hash)
        {
            return m_states.Find(s => s.nameHash == hash || s.fullPathHash == hash);
        }
    }

    public class AnimatorControllerState
    {
        internal readonly List<KeyValuePair<float, string>> m_events = new List<KeyValuePair<float, string>>();

        internal AnimatorControllerState(string layer, string name, float length, bool loop, string tag, StateMachineBehaviour[] behaviours)
        {
            this.name = name;
            nameHash = Animator.StringToHash(name);
            fullPathHash = Animator.StringToHash(layer + "." + name);
            tagHash = Animator.StringToHash(tag ?? "");
            this.length = length;
            this.loop = loop;
            this.behaviours = behaviours;
        }

        public string name { get; private set; }
        public int nameHash { get; private set; }
        public int fullPathHash { get; private set; }
        public int tagHash { get; private set; }
        public float length { get; private set; }
        public bool loop { get; private set; }
        public StateMachineBehaviour[] behaviours { get; private set; }

        /// An animation event of the state's clip: the method SendMessage calls on the animator's
        /// object when the state's normalized time passes normalizedTime (each loop, if it loops).
        public AnimatorControllerState AddEvent(float normalizedTime, string functionName)
        {
            m_events.Add(new KeyValuePair<float, string>(normalizedTime, functionName));
            return this;
        }
    }

    internal class AnimatorControllerTransition
    {
        internal AnimatorControllerState m_from;
        internal AnimatorControllerState m_to;
        internal float? m_exitTime;
        internal AnimatorCondition[] m_conditions;
    }

    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7
    }

    /// A condition on a parameter: If/IfNot read a bool or trigger (a trigger an If meets is used
    /// up when the transition is taken); Greater/Less read a float, or an int once one is set;
    /// Equals/NotEqual read an int.
    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;

        public AnimatorCondition(AnimatorConditionMode mode, string parameter, float threshold = 0f)
        {
            this.mode = mode;
            this.parameter = parameter;
            this.threshold = threshold;
        }

        public static AnimatorCondition If(string parameter) { return new AnimatorCondition(AnimatorConditionMode.If, parameter); }

        public static AnimatorCondition IfNot(string parameter) { return new AnimatorCondition(AnimatorConditionMode.IfNot, parameter); }
    }
}
