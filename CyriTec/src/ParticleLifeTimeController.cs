using UnityEngine;

/// <summary>
/// Holds constant life time
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("selrolix-studios/Particles/Particle lifetime Controller")]
public class ParticleLifeTimeController : CustomParticleEffect {
	/// <summary>
	/// Holds constant life time while emission of particles is active
	/// </summary>
	public bool	enableController = true;
	/// <summary>
	/// Usage of percentual life time: thus holdLifeTimeConstantAfter is between 0 resp. 1.
	/// Else it will be an offset (exact life time observation)
	/// </summary>
	public bool	usePercentualLifeTimeNotion = true;
	/// <summary>
	/// Life of all active particles is assured to have 
	/// the specified life as actual residual life time.
	/// 
	/// Useful feature for example with additive blended particle systems like fire emissions where fire is expected to hold its brightness 
	/// throughout the whole emission regardless of the actual emission duration.
	/// </summary>
	public float holdLifeTimeConstantAfter = 0.5f;

	protected override void updateParticles(
		float dt,
		ref int count, 
		ParticleSystem.Particle[] particles) {

		if(!enableController) {
			return;
		}

		for(int i = 0; i < count; i++) {
			float	f = particles[i].startLifetime;

			if(usePercentualLifeTimeNotion) {
				f -= holdLifeTimeConstantAfter * particles[i].startLifetime; 
			} else {
				// Absolute mode subtracts fixed seconds; a value above startLifetime makes f
				// negative, so it never applies.
				f -= holdLifeTimeConstantAfter; 
			}

			// Lifetime is remaining life; raising it to f keeps each particle at least f from
			// dying, e.g. start 4 and ratio 0.5 hold it at 2 s remaining.
			if(f > particles[i].lifetime) {
				particles[i].lifetime = f;
			}
		}
	}
}
