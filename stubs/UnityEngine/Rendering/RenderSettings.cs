// Stand-in for the Unity engine's RenderSettings: the scene's skybox, ambient light and fog,
// kept so they can be read back.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }

        public static Light sun { get; set; }

        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;

        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);

        public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);

        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);

        // In Unity the flat ambient colour and the sky colour are the same setting.
        public static Color ambientLight { get { return ambientSkyColor; } set { ambientSkyColor = value; } }

        public static float ambientIntensity { get; set; } = 1f;

        public static bool fog { get; set; }

        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;

        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);

        public static float fogDensity { get; set; } = 0.01f;

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; } = 300f;

        public static float reflectionIntensity { get; set; } = 1f;

        public static int reflectionBounces { get; set; } = 1;

        public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }
}
