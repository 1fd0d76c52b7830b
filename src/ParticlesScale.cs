/*
 * Scales a ParticleSystem on the same GameObject by particleScale in LateUpdate. startSize becomes
 * the Awake-time size times the scale. Each live particle's size is multiplied by the new scale
 * divided by the previous one.
 */
using UnityEngine;


public class ParticlesScale : MonoBehaviour {
	private ParticleSystem particleSystem;
	private ParticleSystem.Particle[] particles;
    private float startSize;
    public float particleScale = 1.0f;
	private float lastScale = 1.0f;
    void Awake() {

		Init();
		
	}

    void Init()
    {
        if(particleSystem == null) {
			particleSystem = GetComponent<ParticleSystem>();
		}
        startSize = particleSystem.startSize;
        if(particles == null || particles.Length < particleSystem.maxParticles)
			particles = new ParticleSystem.Particle[particleSystem.maxParticles];
    }
	void LateUpdate () {
		ExecuteCommit ();
	}

	void ExecuteCommit() {
		if(lastScale != particleScale) {
			particleSystem.startSize = startSize * particleScale;

			// For example, scale 1 to 2 and then 2 to 3 gives deltas of 2 and 1.5, so a live size
			// of 0.4 becomes 0.8 and then 1.2.
			float changeDelta = particleScale / lastScale;
			int count = particleSystem.GetParticles(particles);
			for(int i = 0; i < count; i ++) {
				particles[i].size = particles[i].size * changeDelta;
			}
			particleSystem.SetParticles(particles, count);

            lastScale = particleScale;
		}
	}
}
