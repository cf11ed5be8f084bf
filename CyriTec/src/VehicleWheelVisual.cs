using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class VehicleWheelVisual : GARRETRAMonoBehaviour {
	
	[System.Serializable]
	public class WheelData {
		public Transform mesh;
		public Transform pivot;
		public WheelCollider collider;
		/// <summary>
		/// Holds information about each visible wheel of a vehicle.
		/// </summary>
		/// <param name="wheelMesh">The visual mesh of the wheel.</param>
		/// <param name="wheelPivot">The pivot, which has the steering and rotation and is to be aligned with the wheelCollider.</param>
		/// <param name="wheelCollider">The wheels collider, uncessarry if the wheel either rotates or steers and is not to be aligned with the particular collider.</param>
		public WheelData (Transform wheelMesh, Transform wheelPivot, WheelCollider wheelCollider) {
			mesh = wheelMesh;
			pivot = wheelPivot;
			collider = wheelCollider;
		}
	}
	
	// must be set in inspector. defines the visible wheel meshes and raycast objects.
	public List<WheelData> wheels = new List<WheelData>();
	// private: caches
	private Transform _trans;
	private Rigidbody _rb;
	private Smoother.Value<float> _angularChange;
	private float _wheelRadius = 1;
	
	/// <summary>
	/// This is static and so shared by all vehicles. Each collider's offset is measured on first
	/// use and never measured again.
	/// </summary>
	private static Dictionary<WheelCollider, float> _colliderOffsets = new Dictionary<WheelCollider, float>();
	
	protected override void onStart(){
		_trans = transform;
		_rb = GetComponent<Rigidbody>();
		_angularChange = new Smoother.Value<float>(0, false);
        if (wheels.Count > 0 && wheels[0] != null && wheels[0].collider != null )
        {
            // Every wheel spins with this one radius. It stays 1 when there is no first collider.
            _wheelRadius = wheels[0].collider.radius;
        } 
	}

    protected void Update()
    {
        updateVis();
    }

	protected void FixedUpdate () {
	

		// we're using suspension spring data to generate a pseudo-spring offset while rigid
		foreach (VehicleWheelVisual.WheelData wd in wheels) {
		    if (wd != null  && wd.collider != null)
		    {
		        updateWheelCollider(wd.collider);
		    }
		}
		// we don't call the visual update here since performance issues.
	}
	
	private void updateWheelCollider (WheelCollider col) {
		// Disabled colliders keep their current spring.
		if (!col.enabled) {
			return;
		}
        
        // give the collider a sane suspension feeling.
        var spring = col.suspensionSpring;

        
        // we know: F_spring = d * spring.spring
        // we know: F_gravity = -(col.sprungMass * Physics.gravity.y)
        // we know: spring.targetPosition = Clamped01(F_gravity / F_spring)
        var gravityForce = -((col.sprungMass * Physics.gravity.y));
        // This uses the spring from before the overwrite below, so each step reads the previous
        // step's stiffness. With downward gravity, a zero spring gives infinity here, which
        // Clamp01 caps at 1.
        var targetPosition = gravityForce / spring.spring;
        spring.targetPosition = Mathf.Clamp01(targetPosition / col.suspensionDistance);
        
        // The stiffness is set so that the sprung weight compresses the spring to
        // suspensionTargetPos of its travel. For example, 300 kg * 9.81 = 2943 N; over 0.3 * 0.5 =
        // 0.15 m this gives 19620 N/m.
        spring.spring = gravityForce / (col.suspensionDistance * Config.data.suspensionTargetPos);
        // JointSpring is a struct, so the edited copy must be assigned back.
        col.suspensionSpring = spring;
	}
	
	public void updateVis () {

        // need turn accumulation
        float forwardSpeed = Vector3.Dot(_rb.velocity, _trans.forward);
        // This converts distance per frame to degrees: distance / circumference * 360. For
        // example, 10 m/s, dt 0.02 and radius 0.5 give 0.2 / 3.1416 * 360 ≈ 22.9°. A radius of
        // zero or less counts as 1 to avoid dividing by zero.
        Smoother.exponential(ref _angularChange, forwardSpeed * 360 * Time.deltaTime / (2 * Mathf.PI * (_wheelRadius <= 0 ? 1 : _wheelRadius)), 0.3f);
		foreach (WheelData w in wheels) {
			// A steer angle of 0 leaves the pivot's orientation unchanged.
			updateWheel(w, _angularChange, 0f);
		}
	}
	
	private void updateWheel (WheelData w, float deltaRotationAngle, float steerAngle) {
		updateWheel(this._trans, w.mesh, w.pivot, w.collider, deltaRotationAngle, steerAngle);
	}
	
	public static void updateWheel (Transform veh, Transform mesh, Transform pivot, WheelCollider coll, float deltaRotationAngle, float steerAngle) {
		// steer the wheel. this needs to happen on the pivot, otherwise we can't track the velocity correctly.
		// assumes pivot has steering axis attached
		rotateWheel(veh, mesh, deltaRotationAngle);
		if (pivot) {
			pivot.Rotate(Vector.Up, steerAngle, Space.Self);
			if (coll != null) {
				Transform xTransform = coll.transform;
				// store the up vector and the position of the wheel collider.
				Vector3 _vecUp = xTransform.up;
				Vector3 _transformPosition = xTransform.position;
				// for some reason the wheel contact point is not where the wheel center is. This offset position is being stored only once.
				float _offsetX;
				if (!_colliderOffsets.TryGetValue(coll, out _offsetX)) {
					// This is the pivot's sideways offset from the collider along the vehicle's
					// right axis.
					_offsetX = veh.InverseTransformDirection(pivot.position - xTransform.position).x;
					_colliderOffsets[coll] = _offsetX;
				}
				
				// With no ground hit, the pivot hangs at full suspension travel.
				float _radius = coll.suspensionDistance; // default length if there is no contact point.
				// if there's a contact point, move the pivot there.
				WheelHit _hit;
				if (coll.GetGroundHit(out _hit)) {
					// This is the depth of the hit below the collider minus the radius, which
					// gives the wheel centre. For example, a hit 0.8 below with radius 0.35 gives
					// 0.45.
					_radius = Vector3.Dot(_hit.point - _transformPosition, -_vecUp) - coll.radius;
				}
				Vector3 _wheelContact = _vecUp * _radius;

				// set the pivots position to that of the rest relative to the wheel collider transform, so it's aligned perfectly
				// note that veh.right is used here instead of the collider local axis to handle inverted vehicles.
				pivot.position = _transformPosition - _wheelContact + veh.right * _offsetX;
			}
		}
	}
	
	public static void rotateWheel (Transform veh, Transform mesh, float turnAngle) {
		// With no mesh, the spin is skipped, but the caller still aligns the pivot.
		if (veh == null || mesh == null) {
			return;
		}
		// dependend on the mesh orientation on the car we need to invert the angle to get a proper rotation
		Vector3 _globalRight = veh.right; 
		// A negative dot means the mesh is mirrored, as on the other side of the vehicle. Flipping
		// the angle makes both sides roll forward.
		float _vecOrientate = Vector3.Dot(mesh.right, _globalRight);
		// we have to invert the turn angle
		if (_vecOrientate < 0) {
			turnAngle = -turnAngle;
		}
		// using a local coordinate system.
		mesh.Rotate(Vector.Right, turnAngle, Space.Self);
	}
}
