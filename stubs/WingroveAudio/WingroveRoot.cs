// Stand-in for the Wingrove audio package's WingroveRoot: the singleton the game posts audio events
// and parameters to. It plays nothing; it records every posted event (PostedEvents /
// PostedEventNames) and keeps global and per-voice parameter values (GlobalParameterValues), so a
// run can show which sounds and music the game asked for.
using System.Collections.Generic;
using UnityEngine;

namespace WingroveAudio
{
    public class WingroveRoot : MonoBehaviour
    {
        /// One event the game posted.
        public class PostedEvent
        {
            public string EventName;
            /// The voice the event was posted on, or null for a plain PostEvent.
            public IWingroveAudioVoice Target;
            /// The game object that voice belongs to, or null.
            public GameObject TargetObject;
            public float Time;
            public int Frame;

            public override string ToString()
            {
                return TargetObject == null ? EventName : EventName + " @ " + TargetObject.name;
            }
        }

        private static WingroveRoot s_instance;

        /// Every event posted, oldest first, across all roots (cleared by ClearLog).
        public static readonly List<PostedEvent> PostedEvents = new List<PostedEvent>();

        /// The names of every event posted, oldest first (cleared by ClearLog).
        public static readonly List<string> PostedEventNames = new List<string>();

        /// Current value of each global parameter, by parameter name (cleared by ClearLog).
        public static readonly Dictionary<string, float> GlobalParameterValues = new Dictionary<string, float>();

        private readonly Dictionary<string, GlobalParameter> m_globalParameters = new Dictionary<string, GlobalParameter>();
        private readonly Dictionary<string, VoiceParameter> m_voiceParameters = new Dictionary<string, VoiceParameter>();

        /// The root in the scene; if there is none, one is made (kept across scene loads) so posts
        /// are always recorded.
        public static WingroveRoot Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<WingroveRoot>();
                }
                if (s_instance == null)
                {
                    GameObject go = new GameObject("WingroveRoot");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<WingroveRoot>();
                }
                return s_instance;
            }
        }

        /// Forgets every recorded event and parameter value.
        public static void ClearLog()
        {
            PostedEvents.Clear();
            PostedEventNames.Clear();
            GlobalParameterValues.Clear();
        }

        private void Awake()
        {
            s_instance = this;
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        // Events -----------------------------------------------------------------------------

        public void PostEvent(string eventName)
        {
            Record(eventName, null, null);
        }

        public void PostEvent(string eventName, List<ActiveCue> cuesOut)
        {
            Record(eventName, null, cuesOut);
        }

        /// Posts an event that acts on the given cues (cuesIn) and adds any cue it starts to cuesOut.
        public void PostEventCL(string eventName, List<ActiveCue> cuesIn, List<ActiveCue> cuesOut)
        {
            Record(eventName, null, cuesOut);
        }

        public void PostEventGO(string eventName, IWingroveAudioVoice target)
        {
            Record(eventName, target, null);
        }

        public void PostEventGO(string eventName, IWingroveAudioVoice target, List<ActiveCue> cuesOut)
        {
            Record(eventName, target, cuesOut);
        }

        private void Record(string eventName, IWingroveAudioVoice target, List<ActiveCue> cuesOut)
        {
            PostedEvent e = new PostedEvent();
            e.EventName = eventName;
            e.Target = target;
            e.TargetObject = target == null ? null : target.GetGameObject();
            e.Time = UnityEngine.Time.time;
            e.Frame = UnityEngine.Time.frameCount;
            PostedEvents.Add(e);
            PostedEventNames.Add(eventName);
            if (cuesOut != null)
            {
                cuesOut.Add(new ActiveCue(eventName, target));
            }
        }

        // Parameters -------------------------------------------------------------------------

        public GlobalParameter GetGlobalParameter(string name)
        {
            GlobalParameter p;
            if (!m_globalParameters.TryGetValue(name, out p))
            {
                p = new GlobalParameter(name);
                m_globalParameters[name] = p;
            }
            return p;
        }

        public VoiceParameter GetVoiceParameter(string name)
        {
            VoiceParameter p;
            if (!m_voiceParameters.TryGetValue(name, out p))
            {
                p = new VoiceParameter(name);
                m_voiceParameters[name] = p;
            }
            return p;
        }

        public void SetParameterGlobal(GlobalParameter parameter, float value)
        {
            if (parameter == null)
            {
                return;
            }
            GlobalParameterValues[parameter.Name] = value;
        }

        public void SetParameterForGameObject(VoiceParameter parameter, IWingroveAudioVoice target, float value)
        {
            if (parameter == null || target == null)
            {
                return;
            }
            target.SetParameter(parameter.Name, value);
        }

        /// The parameter's value for the voice if it has one of its own, else its global value
        /// (0 when never set).
        public float GetParameterAll(GlobalParameter parameter, IWingroveAudioVoice target)
        {
            if (parameter == null)
            {
                return 0f;
            }
            float value;
            if (target != null && target.TryGetParameter(parameter.Name, out value))
            {
                return value;
            }
            return GlobalParameterValues.TryGetValue(parameter.Name, out value) ? value : 0f;
        }
    }
}
