// Stand-in for the Wingrove audio package's IWingroveAudioVoice: something events can be posted on,
// which keeps its own voice parameter values.
using UnityEngine;

namespace WingroveAudio
{
    public interface IWingroveAudioVoice
    {
        GameObject GetGameObject();

        void SetParameter(string name, float value);

        bool TryGetParameter(string name, out float value);
    }
}
