using UnityEngine;

/// <summary>
/// Applies a gravity force to the particles
/// </summary>
[AddComponentMenu("selrolix-studios/Particles/Particle gravity point")]
[ExecuteInEditMode]
public class ParticleGravityPoint : CustomParticleEffect {
	public Transform	gravitateTowards;
	/// <summary>
	/// Is the gravity point in world space?
	/// </summary>
	public bool			useWorldSpace = true;
	/// <summary>
	/// Point to gravitate the particles
	/// - Use gravityForce negative for a repelling effect
	/// </summary>
	public Vector3		axisOrPoint = Vector.Zero;
	/// <summary>
	/// GravityForce * divergance * dt = velocity add in each frame
	/// </summary>
	public float		gravityForce = 1.0f;
	/// <summary>
	/// Force is constantly reduced by the distanceDamping factor. Zero means everywhere the same force.
	/// </summary>
	public float		distanceDamping = 0;

	/// <summary>
	/// Use "axisOrPoint" as an axis
	/// </summary>
	public bool			useAsAxisInstead = false;


	protected override void updateParticles(float dt, ref int count, ParticleSystem.Particle[] particles) {
		// point am Effekt lokal transformieren
		Vector3	gravityPoint = axisOrPoint;

		// use as axis
		if(useAsAxisInstead) {
			// As an axis only the direction matters, so it is normalized before transforming.
			gravityPoint.Normalize();
			if(useWorldSpace) {
				gravityPoint = transform.TransformDirection(gravityPoint);
			}
		} else { // use as point
			if(useWorldSpace) {
				gravityPoint = transform.TransformPoint(gravityPoint);
			}
		}

		// use transform as seek-point if defined
		if(gravitateTowards != null && !useAsAxisInstead) {
			gravityPoint = gravitateTowards.position;
			if(!useWorldSpace) {
				gravityPoint = transform.InverseTransformPoint(gravityPoint);
			}
		}

		for(int i = 0; i < count; i++) {
			float	distance = 1;
			Vector3	dir = Vector3.zero;

			if(useAsAxisInstead) {
				Vector3	s = (useWorldSpace) ? particles[i].position - transform.position : particles[i].position;
				// Negated component of s perpendicular to the axis, pulling toward the axis line.
				dir = -(s - Vector3.Dot(s, gravityPoint) * gravityPoint);
			}
			else {
				dir = gravityPoint - _particles[i].position;
			}


			distance = dir.magnitude;
			dir /= distance;

			// Damping caps at full force: e.g. damping 0.5 gives full force within 2 units and
			// half at 4.
			particles[i].velocity += dt * gravityForce * dir * (distanceDamping == 0 ? 1.0f : Mathf.Clamp01(1.0f / (distance * distanceDamping)));
		}
	}
}
