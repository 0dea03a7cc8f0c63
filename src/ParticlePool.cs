/*
 * Round-robin pool of two particle effects. The constructor makes 20 copies of the first prefab
 * and 4 of the second under ParticleHolder.instance, so that instance must already be set.
 * getParticle hands out the front element and rotates it to the back, so a system is reused only
 * after all others of its kind.
 */
using UnityEngine;

public class ParticlePool  {
	private ParticleSystem[] particleGrav;
	private ParticleSystem[] particle;
 
	


	public ParticlePool(ParticleSystem particleGravPrefab, ParticleSystem particlePrefab, int amount = 20) {

		particleGrav = new ParticleSystem[20];
		particle = new ParticleSystem[4]; 
		for (int i = 0; i < 20; ++i) {
			particleGrav [i] = (ParticleSystem) GameObject.Instantiate (particleGravPrefab, Vector3.zero,  Quaternion.Euler (new Vector3 (270,0,0)),ParticleHolder.instance.transform);

		}
		for (int i = 0; i < 4; ++i) {
			particle [i] = (ParticleSystem) GameObject.Instantiate (particlePrefab, Vector3.zero,  Quaternion.Euler (new Vector3 (180,0,0)),ParticleHolder.instance.transform);

		}
	}

	public ParticleSystem getParticle(int particleType) {
		ParticleSystem particle = null;
		// Types other than 0 or 1 return null, which playParticle skips.
		if (particleType == 0) {
			particle = particleGrav [0];


			shiftUp (0);
		} else if (particleType == 1) {
			particle = this.particle [0];


			shiftUp (1);
		}

		return particle;
	}

	void shiftUp(int particleType) {
		ParticleSystem particle;
		if (particleType == 0) {
			particle = particleGrav [0];

			// Slides entries down one slot: [A,B,C,D] becomes [B,C,D,D], then the saved A goes
			// last, giving [B,C,D,A].
			System.Array.Copy (particleGrav, 1, particleGrav, 0, particleGrav.Length - 1);
			particleGrav[particleGrav.Length - 1] = particle;
		} else if (particleType==1) {
			particle = this.particle[0];
			System.Array.Copy (this.particle, 1, this.particle, 0, this.particle.Length - 1);
			this.particle[this.particle.Length - 1] = particle;
		} 
	}
}
