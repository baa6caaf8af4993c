// Stand-in for the Wingrove audio package's WingroveAudioVoiceTarget: the voice of one game object,
// keeping the voice parameter values set on it.
using System.Collections.Generic;
using UnityEngine;

namespace WingroveAudio
{
    public class WingroveAudioVoiceTarget : IWingroveAudioVoice
    {
        private readonly GameObject m_gameObject;

        /// Voice parameter values set on this voice, by parameter name.
        public readonly Dictionary<string, float> ParameterValues = new Dictionary<string, float>();

        public WingroveAudioVoiceTarget(GameObject gameObject)
        {
            m_gameObject = gameObject;
        }

        public GameObject GetGameObject()
        {
            return m_gameObject;
        }

        public void SetParameter(string name, float value)
        {
            ParameterValues[name] = value;
        }

        public bool TryGetParameter(string name, out float value)
        {
            return ParameterValues.TryGetValue(name, out value);
        }
    }
}
