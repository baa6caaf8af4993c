// Stand-in for the Unity engine's DynamicGI: realtime global illumination controls. The environment
// data handed in is kept; nothing is lit.
using System;

namespace UnityEngine
{
    public static class DynamicGI
    {
        private static float[] s_environmentData;

        // Unity wants six cube faces of RGBA values, 1536 floats.
        public static void SetEnvironmentData(float[] input)
        {
            if (input == null) throw new ArgumentNullException("input");
            if (input.Length != 1536) throw new ArgumentException("Input array must have 1536 elements.");
            s_environmentData = (float[])input.Clone();
        }

        public static void UpdateEnvironment() { }
    }
}
