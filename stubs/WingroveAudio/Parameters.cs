// Stand-in for the Wingrove audio package's parameter handles: a global parameter, a per-voice
// parameter (each just a name that WingroveRoot looks values up by) and the serialised name field
// the inspector fills in.
using System;

namespace WingroveAudio
{
    public class GlobalParameter
    {
        public GlobalParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class VoiceParameter
    {
        public VoiceParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    [Serializable]
    public class SerialisedParameter
    {
        public string m_parameterLookupName;
    }
}
