using UnityEngine;

/// <summary>
/// Basisklasse fuer alle Particle-Effekte, die die Partikel per Code steuern
/// </summary>
public abstract class CustomParticleEffect : GARRETRAMonoBehaviour {
	/// <summary>
	/// Partikelsystem
	/// </summary>
	protected ParticleSystem			_sys;
	protected ParticleSystem.Particle[]	_particles;
	protected Transform					_trans;
	protected float						_lastUpdateTime;

	/// <summary>
	/// Hier Particles direkt beeinflussen
	/// remarks: wir haben es am Ende so gelost, dass die particles-Abgefragt und direkt gesetzt werden
	/// - geht bei grosser Particle-Anzahl(unendlich Partikel) natuerlich nicht
	/// </summary>
	protected abstract void updateParticles(float dt, ref int particleCount, ParticleSystem.Particle[] particles);
	
	protected override void onAwake() {
		_trans = transform;
		_sys = GetComponent<ParticleSystem>();

		if(_sys) {
			// Initial buffer holds 1.5x the steady-state count, e.g. 2 s lifetime at 10 per second
			// gives 30.
			_particles = new ParticleSystem.Particle[(int)(_sys.startLifetime * _sys.getEmissionRate() * 1.5f)];
			_lastUpdateTime = _sys.time;
		}
	}

	private void Update() {
		if(Time.deltaTime <= 0) {
			return;
		}
		if(GetComponent<ParticleSystem>() == null) {
			return;
		}
		if(!_sys) {
			_sys = GetComponent<ParticleSystem>();
		}
		if(!_sys.isPlaying) {
			return;
		}
		// Regrow with 50% headroom when the live count exceeds the buffer.
		if(_particles == null || _particles.Length < _sys.particleCount) {
			_particles = new ParticleSystem.Particle[(int)(_sys.particleCount * 1.5f)];
		}

		int	c = _sys.GetParticles(_particles);

		_sys.SetParticles(_particles, c);
	}
	
	private void LateUpdate() {
		if(GetComponent<ParticleSystem>() == null) {
			return;
		}
		if(!_sys) {
			_sys = GetComponent<ParticleSystem>();
		}
		if(!_sys.isPlaying) {
			return;
		}

		if(_particles == null || _particles.Length < _sys.particleCount) {
			_particles = new ParticleSystem.Particle[(int)(_sys.particleCount * 1.5f)];
		}

		int	c = _sys.GetParticles(_particles);
		// dt is measured in particle-system time, not frame time, and clamped so a restart never
		// passes a negative step.
		float	dt = _sys.time - _lastUpdateTime;

		_lastUpdateTime = _sys.time;

		if(dt <= 0) {
			dt = 0;
		}

		// Subclasses may change particles and lower c; only the first c are written back.
		updateParticles(dt, ref c, _particles);

		_sys.SetParticles(_particles, c);
	}
}
