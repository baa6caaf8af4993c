// Stand-in for the Unity engine's QualitySettings: the quality level and shadow settings, kept so
// they can be read back. The project's quality levels (one, "Default", unless a host sets them) are
// project settings, which a host may set. ShadowQuality and ShadowResolution go with them.
using System;

namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_level = 0;

        public static string[] names { get; private set; } = { "Default" };

        // Host-facing: the project's quality levels, as its settings list them; the level is kept in range.
        public static void SetQualityLevelNames(params string[] levelNames)
        {
            names = levelNames;
            s_level = Math.Max(0, Math.Min(s_level, names.Length - 1));
        }

        public static int GetQualityLevel() { return s_level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_level = Math.Max(0, Math.Min(index, names.Length - 1));
        }

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;

        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;

        public static float shadowDistance { get; set; } = 150f;

        public static int shadowCascades { get; set; } = 4;

        public static float shadowCascade2Split { get; set; } = 1f / 3f;

        public static Vector3 shadowCascade4Split { get; set; } = new Vector3(0.067f, 0.2f, 0.467f);

        public static int antiAliasing { get; set; }
    }

    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2
    }

    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }
}
