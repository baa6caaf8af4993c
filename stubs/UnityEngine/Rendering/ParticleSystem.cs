// Stand-in for the Unity engine's ParticleSystem: keeps its module settings, whether it is playing,
// and how many particles it holds (Emit adds them, up to main.maxParticles; clearing
// removes them). No particle moves or dies. Play, Stop and Clear include child systems by default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        // Playing starts out on, as with Unity's default "play on awake".
        private bool m_playing = true;
        private bool m_paused;
        private int m_particleCount;
        private float m_time;

        /// <summary>
        /// m_playing starts true whatever main.playOnAwake holds. In Unity, a system with play on
        /// awake turned off starts stopped.
        /// </summary>
        internal MainSettings m_main = new MainSettings();
        internal EmissionSettings m_emission = new EmissionSettings();

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return m_playing && !m_paused; } }

        public float time { get { return m_time; } set { m_time = value; } }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.m_playing) ps.m_time = 0f;
                ps.m_playing = true;
                ps.m_paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_playing) ps.m_paused = true;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        // Particles already made stay (nothing ages them) unless the behaviour clears them.
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_playing = false;
                ps.m_paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_particleCount = 0;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.m_particleCount = 0;
        }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_playing || ps.m_particleCount > 0) return true;
            }
            return false;
        }

        // Emitting works whether or not the system is playing.
        public void Emit(int count)
        {
            if (count <= 0) return;
            m_particleCount = Math.Min(m_main.maxParticles, m_particleCount + count);
        }

        public void Simulate(float t) { Simulate(t, true, true); }

        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                // Only the clock moves: nothing is emitted or aged, so the particle count stays as
                // it was. With restart, the time becomes t but the particles are kept, whereas
                // Unity starts the system over and runs emission across the span.
                ps.m_time = restart ? t : ps.m_time + t;
                ps.m_paused = true;
            }
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    public enum ParticleSystemScalingMode
    {
        Hierarchy = 0,
        Local = 1,
        Shape = 2
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }
}
