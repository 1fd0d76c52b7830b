// Stand-in for UnityEngine.ParticleSystem: start values are held; no particles are ever emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Color32 color;
            public float size;
        }

        public float startSize { get; set; }
        public Color startColor { get; set; }
        public float startDelay { get; set; }
        public int maxParticles { get; set; }

        public ParticleSystem()
        {
            startSize = 1f;
            startColor = Color.white;
            maxParticles = 1000;
        }

        // Number of live particles copied into the array: always none.
        public int GetParticles(Particle[] particles) { return 0; }

        public void SetParticles(Particle[] particles, int size)
        {
        }
    }
}
