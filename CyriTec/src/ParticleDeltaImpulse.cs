/*
 * Adds a one-off velocity kick to every live particle, either when applyImpulse is called or when
 * clickToStartImpulse is ticked, which Update then clears.
 */
using UnityEngine;

/// <summary>
/// Applies a one time impulse to a running particle system
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("selrolix-studios/Particles/Particle delta impulse")]
public class ParticleDeltaImpulse : GARRETRAMonoBehaviour {
	public Vector3 direction = Vector.Forward;
	public float impulse = 1.0f;
	public bool clickToStartImpulse;
	public float randomDirectionRatio = 0.0f;
	public bool resetLifetime = false;
	public float newLifetime = 0.0f;
	
	private ParticleSystem				_sys;
	private ParticleSystem.Particle[]	_particles;

	protected override void onAwake() {
		_sys = GetComponent<ParticleSystem>();
		if(_sys) {
			_particles = new ParticleSystem.Particle[(int)(_sys.startLifetime * _sys.getEmissionRate() * 1.5f)];
		}
	}

	private void Update() {
		if(clickToStartImpulse) {
			applyImpulse();
			clickToStartImpulse = false;
		}
	}
	
	/// <summary>
	/// Applies the impulse.
	/// </summary>
	public void applyImpulse() {
		if(GetComponent<ParticleSystem>() == null) {
			return;
		}
		if(!_sys) {
			_sys = GetComponent<ParticleSystem>();
		}
		// When too small, the buffer grows to 1.5 times the live count; for example, 100 particles
		// gives 150 slots.
		if(_particles == null || _particles.Length < _sys.particleCount) {
			_particles = new ParticleSystem.Particle[(int)(_sys.particleCount * 1.5f)];
		}

		int					c	= _sys.GetParticles(_particles);
		Vector3				dir	= Vector3.Normalize(transform.TransformDirection(direction));

		for(int i = 0; i < c; i++) {
			// Each particle gets the world-space direction plus a random unit vector scaled by
			// randomDirectionRatio, all multiplied by impulse; ratio 0 gives every particle the
			// same push.
			_particles[i].velocity += (dir + Random.onUnitSphere * randomDirectionRatio) * impulse;

			if(resetLifetime) {
				_particles[i].lifetime = newLifetime;
			}
		}
		_sys.SetParticles(_particles, c);
	}
}
