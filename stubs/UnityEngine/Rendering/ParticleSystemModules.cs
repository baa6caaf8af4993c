// Part of the Unity engine stand-in for ParticleSystem: the main and emission modules (handles that
// read and write the system's settings, as in Unity) and the MinMaxCurve / MinMaxGradient values.
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        /// <summary>
        /// Apart from maxParticles, which caps Emit, no ParticleSystem method here reads these
        /// settings; they are only stored and read back. Unity's simulation runs on duration, loop,
        /// lifetimes, speeds, simulation speed and the rest.
        /// </summary>
        internal sealed class MainSettings
        {
            public float duration = 5f;
            public bool loop = true;
            public bool prewarm;
            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startRotation = 0f;
            public MinMaxGradient startColor = new Color(1f, 1f, 1f, 1f);
            public MinMaxCurve gravityModifier = 0f;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
            public Transform customSimulationSpace;
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
        }

        /// <summary>
        /// Nothing here emits particles over time or distance, so these rates change no particle
        /// count. Only Emit does that, whereas Unity emits from them while the system plays.
        /// </summary>
        internal sealed class EmissionSettings
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system) { m_system = system; }

            private MainSettings S { get { return m_system.m_main; } }

            public float duration { get { return S.duration; } set { S.duration = value; } }
            public bool loop { get { return S.loop; } set { S.loop = value; } }
            public bool prewarm { get { return S.prewarm; } set { S.prewarm = value; } }
            public MinMaxCurve startDelay { get { return S.startDelay; } set { S.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return S.startLifetime; } set { S.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return S.startSpeed; } set { S.startSpeed = value; } }
            public MinMaxCurve startSize { get { return S.startSize; } set { S.startSize = value; } }
            public MinMaxCurve startRotation { get { return S.startRotation; } set { S.startRotation = value; } }
            public MinMaxGradient startColor { get { return S.startColor; } set { S.startColor = value; } }
            public MinMaxCurve gravityModifier { get { return S.gravityModifier; } set { S.gravityModifier = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return S.simulationSpace; } set { S.simulationSpace = value; } }
            public Transform customSimulationSpace { get { return S.customSimulationSpace; } set { S.customSimulationSpace = value; } }
            public float simulationSpeed { get { return S.simulationSpeed; } set { S.simulationSpeed = value; } }
            public bool useUnscaledTime { get { return S.useUnscaledTime; } set { S.useUnscaledTime = value; } }
            public ParticleSystemScalingMode scalingMode { get { return S.scalingMode; } set { S.scalingMode = value; } }
            public bool playOnAwake { get { return S.playOnAwake; } set { S.playOnAwake = value; } }
            public int maxParticles { get { return S.maxParticles; } set { S.maxParticles = value < 0 ? 0 : value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system) { m_system = system; }

            private EmissionSettings S { get { return m_system.m_emission; } }

            public bool enabled { get { return S.enabled; } set { S.enabled = value; } }
            public MinMaxCurve rateOverTime { get { return S.rateOverTime; } set { S.rateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get { return S.rateOverDistance; } set { S.rateOverDistance = value; } }
        }

        // A number that may instead be a random pick between two numbers or a curve over time.
        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_mode;
            private float m_multiplier;
            private float m_min;
            private float m_max;
            private AnimationCurve m_curveMin;
            private AnimationCurve m_curveMax;

            public MinMaxCurve(float constant)
            {
                m_mode = ParticleSystemCurveMode.Constant;
                m_multiplier = 1f;
                m_min = 0f;
                m_max = constant;
                m_curveMin = null;
                m_curveMax = null;
            }

            public MinMaxCurve(float min, float max)
            {
                m_mode = ParticleSystemCurveMode.TwoConstants;
                m_multiplier = 1f;
                m_min = min;
                m_max = max;
                m_curveMin = null;
                m_curveMax = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                m_mode = ParticleSystemCurveMode.Curve;
                m_multiplier = multiplier;
                m_min = 0f;
                m_max = 0f;
                m_curveMin = null;
                m_curveMax = curve;
            }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max)
            {
                m_mode = ParticleSystemCurveMode.TwoCurves;
                m_multiplier = multiplier;
                m_min = 0f;
                m_max = 0f;
                m_curveMin = min;
                m_curveMax = max;
            }

            public ParticleSystemCurveMode mode { get { return m_mode; } set { m_mode = value; } }
            public float constant { get { return m_max; } set { m_max = value; } }
            public AnimationCurve curve { get { return m_curveMax; } set { m_curveMax = value; } }

            // lerpFactor picks between the two values or curves; time is 0..1 through the system's duration.
            public float Evaluate(float time) { return Evaluate(time, 1f); }

            /// <summary>
            /// Neither time nor lerpFactor is clamped here. With TwoConstants min 2 and max 6, a
            /// lerpFactor of 0.5 gives 4, but 1.5 gives 8, where Unity clamps both arguments to
            /// 0..1 and would give 6.
            /// </summary>
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_max;
                    case ParticleSystemCurveMode.TwoConstants: return m_min + (m_max - m_min) * lerpFactor;
                    case ParticleSystemCurveMode.Curve: return m_curveMax == null ? 0f : m_curveMax.Evaluate(time) * m_multiplier;
                    default:
                    {
                        float a = m_curveMin == null ? 0f : m_curveMin.Evaluate(time);
                        float b = m_curveMax == null ? 0f : m_curveMax.Evaluate(time);
                        return (a + (b - a) * lerpFactor) * m_multiplier;
                    }
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // A colour that may instead be a gradient.
        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode m_mode;
            private Color m_color;
            private Gradient m_gradient;

            public MinMaxGradient(Color color)
            {
                m_mode = ParticleSystemGradientMode.Color;
                m_color = color;
                m_gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                m_mode = ParticleSystemGradientMode.Gradient;
                m_color = new Color(0f, 0f, 0f, 0f);
                m_gradient = gradient;
            }

            public ParticleSystemGradientMode mode { get { return m_mode; } set { m_mode = value; } }
            public Color color { get { return m_color; } set { m_color = value; } }
            public Gradient gradient { get { return m_gradient; } set { m_gradient = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }

            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }
}
