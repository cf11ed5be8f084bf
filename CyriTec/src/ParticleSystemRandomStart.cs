/*
 * Stops the particle system at awake and restarts it with its children after a random delay. The
 * delay goes up to maxDelay, or up to the system's start lifetime when useStartLifeTimeInstead is
 * set.
 */
using UnityEngine;

/// <summary>
/// Applying a random start delay to a particle system
/// </summary>
[AddComponentMenu("selrolix-studios/Particles/Particle Random Start Delay")]
public class ParticleSystemRandomStart : GARRETRAMonoBehaviour {
	public float	maxDelay = 1.0f;
	public bool		useStartLifeTimeInstead = true;

	protected override void onAwake() {
		GetComponent<ParticleSystem>().Stop(true);
		Invoke(activateEmission, 
			   Random.value * (!useStartLifeTimeInstead ? maxDelay : GetComponent<ParticleSystem>().startLifetime));
	}

	private void activateEmission() {
		GetComponent<ParticleSystem>().Play(true);
	}
}
