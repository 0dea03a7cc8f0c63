/*
 * Plays pooled effects. playParticle takes the next system of a type, stops it if it is running,
 * moves it and plays it again.
 */
using UnityEngine;
public class ParticleHolder : MonoBehaviour {
	public static ParticleHolder instance;
	public ParticleSystem[] effects; // 0 for GravParticle2  1 for  bubble
	private ParticlePool particlePool;
	 
	void Awake () {
		instance = this;
	}

	void Start () {

		// Must follow Awake, since the pool parents its copies under ParticleHolder.instance.
		particlePool = new ParticlePool (effects [0], effects[1], 20);

	}


	public void playParticle (int particleType,Vector3 particlePos) {
		ParticleSystem newParticle = particlePool.getParticle (particleType);
		if (newParticle != null) {
			if (newParticle.isPlaying) {
				newParticle.Stop ();	
			}
			newParticle.transform.position = particlePos;
			newParticle.Play ();
		}
	}


}
