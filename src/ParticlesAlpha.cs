/*
 * Fades a ParticleSystem on the same GameObject by the alpha field, applying changes in
 * LateUpdate. The start color of new particles gets the Awake-time alpha times alpha. Particles
 * already alive are scaled by the ratio of the new alpha to the previous one.
 */
using System;
using UnityEngine;


public class ParticlesAlpha : MonoBehaviour {

	private ParticleSystem particleSystem;
	private ParticleSystem.Particle[] particles;
	private Color startColor;
	
	[Range(0, 1)]
	public float alpha = 1.0f;
	private float lastAlpha = 1.0f;

	void Awake() {

		Init();
		
	}
	

    void Init()
    {
		if(particleSystem == null) {
			particleSystem = GetComponent<ParticleSystem>();
        }
        if(particleSystem != null) {
			startColor = particleSystem.startColor;

			// The buffer is sized to maxParticles so that GetParticles can return every live
			// particle.
			if(particles == null || particles.Length < particleSystem.maxParticles)
				particles = new ParticleSystem.Particle[particleSystem.maxParticles];
		}
    }

	void LateUpdate () {
		ExecuteCommit ();
	}

	void ExecuteCommit() {
		if(particleSystem != null) {
			if(lastAlpha != alpha) {
				Color color = startColor;
				color.a = color.a * alpha;
				particleSystem.startColor = color;

				// For example, alpha going from 1 to 0.5 gives changeDelta 0.5, so a live
				// particle's alpha of 200 becomes 100.
				float changeDelta = alpha / lastAlpha;
				int count = particleSystem.GetParticles(particles);
				for(int i = 0; i < count; i ++) {
					Color32 color2 = particles[i].color;
					color2.a = (byte)(color2.a * changeDelta);
					particles[i].color = color2;
				}
				particleSystem.SetParticles(particles, count);

                lastAlpha = alpha;
			}
		}
	}
}
