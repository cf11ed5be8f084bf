/*
 * Emits particles by hand from a list of points, picking one at random per particle and jittering
 * it within emissionPointRadius. Each Update turns elapsed particle-system time into a fractional
 * emission count. It then emits whole particles with the system's start lifetime, rotation,
 * colour, size and speed, moving either along the normalised direction or in a random one. Points
 * are taken in world space and converted to local space when particlesAreInLocalSpace is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Multiple emission points for dynamic emiters
/// - to be used with non-direct-emitting particle systems!
/// 
/// remarks:
/// need to be applied after the particle-emission!
/// </summary>
[AddComponentMenu("selrolix-studios/Particles/Multiple Dynamic Emission Points")]
[ExecuteInEditMode]
public class MultipleEmissionPoints : GARRETRAMonoBehaviour {
	public float			emissionRate = 10;
	public List<Vector3>	emissionPoints = new List<Vector3>(new[] { Vector.Zero });
	public float			emissionPointRadius = 0;
	public Vector3			emissionDirection = Vector.Up;
	public bool				randomDirection = false;
	public bool				particlesAreInLocalSpace = false;

	protected ParticleSystem		_sys;
	private float					_emitNumber;
	protected Transform				_trans;
	private float					_lastUpdateTime;

	protected override void onAwake() {
		_trans = transform;
		_sys = GetComponent<ParticleSystem>();
		emissionDirection.Normalize();
		
		_lastUpdateTime = _sys.time;
	}

	private void Update() {
		if(GetComponent<ParticleSystem>() == null) {
			return;
		}
		if(!_sys) {
			_sys = GetComponent<ParticleSystem>();
		}

		if(!_sys.isPlaying && emissionRate > 0) {
			_sys.Play();
		}

		// The direction is a public field, so it is renormalised whenever its squared length
		// drifts from 1 by more than 0.001.
		if(Mathf.Abs(emissionDirection.sqrMagnitude - 1.0f) > 0.001f) {
			emissionDirection.Normalize();
		}

		if(emissionPoints.Count <= 0) {
			return;
		}

		float	deltaTime = _sys.time - _lastUpdateTime;

		_lastUpdateTime = _sys.time;

		if(deltaTime <= 0) {
			deltaTime = 0;
		}            

		// The fraction carries over between frames: rate 10 with 0.25 s elapsed adds 2.5, so two
		// particles are emitted and 0.5 remains.
		_emitNumber += deltaTime * emissionRate;

		ParticleSystem.Particle p = new ParticleSystem.Particle();
		while(_emitNumber > 1) {
			float	f = _sys.startLifetime;

			p.startLifetime = f;
			p.lifetime = f;
			p.rotation = _sys.startRotation;
			p.color = _sys.startColor;
			p.size = _sys.startSize;

			// R - Richtung
			if (randomDirection) {
				p.velocity = Random.onUnitSphere * _sys.startSpeed;
			} else {
				p.velocity = emissionDirection * _sys.startSpeed;
			}
			// A - Position
			p.position = emissionPoints[Random.Range(0, emissionPoints.Count)] + Random.onUnitSphere * emissionPointRadius;

			if(particlesAreInLocalSpace) {
				p.position = _trans.InverseTransformPoint(p.position);
			}

			p.angularVelocity = 0;

			_sys.Emit(p);
			
			_emitNumber--;
		}        
	}
}
