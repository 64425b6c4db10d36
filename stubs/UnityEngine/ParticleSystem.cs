// Part of the Unity engine stand-in: a particle system simulates nothing; it holds its settings and the particles set on it.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] private Particle[] m_particles = new Particle[0];
        [NonSerialized] internal Burst[] bursts = new Burst[0];

        public int maxParticles { get; set; } = 1000;

        public EmissionModule emission => new EmissionModule(this);

        // No particles are emitted here, so only those handed to SetParticles are alive.
        public int GetParticles(Particle[] particles)
        {
            if (particles == null) throw new ArgumentNullException(nameof(particles));
            int n = Math.Min(particles.Length, m_particles.Length);
            Array.Copy(m_particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            int n = Math.Max(0, Math.Min(Math.Min(size, particles?.Length ?? 0), maxParticles));
            m_particles = new Particle[n];
            if (n > 0) Array.Copy(particles, m_particles, n);
        }

        public struct Particle
        {
            public Vector3 velocity { get; set; }
        }

        public struct Burst
        {
            public Burst(float _time, short _minCount, short _maxCount)
            {
                time = _time;
                minCount = _minCount;
                maxCount = _maxCount;
            }

            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system) { m_system = system; }

            public void SetBursts(Burst[] bursts) => m_system.bursts = bursts != null ? (Burst[])bursts.Clone() : new Burst[0];
        }
    }
}
