// Stand-in for the Wingrove audio package's inspector attributes, which mark string fields as audio
// event names and parameter names.
using UnityEngine;

namespace WingroveAudio
{
    public class AudioEventNameAttribute : PropertyAttribute
    {
    }

    public class AudioParameterNameAttribute : PropertyAttribute
    {
    }
}
