using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Class that handles the physics of the vehicles. I.e. everything related to the movement of the vehicle. (The direction
/// is handled elsewhere). This class handles the velocity. An easy but inaccurate way of understanding it is to view the
/// velocity as "how many meters per second the vehicle is in motion", and the steering direction
/// as "the direction of this motion".
/// </summary>
public class VehicleNPCMotor : GARRETRAMonoBehaviour {
	private static readonly WheelFrictionCurve noWheelFriction = new WheelFrictionCurve() { stiffness = 0 };

	private const float maxSpeed = 25;

	[Range(4, 25)]
	[SerializeField]
	[Tooltip("Time to reach 60km/h (63% of maxSpeedEver)")]
	private float accelerationTimeConstant = 25;

	[Tooltip("Maximum deceleration (braking) in m/s² (constant)")]
	[SerializeField]
	private float maxDeceleration = 10;

	[SerializeField]
	[Tooltip("When calculating the yPos from the spline, this offset is added.")]
	private float ySplineOffset = -0.05f;

	private Transform _trans;
	private Rigidbody _rb;
	private VehicleNPC _vehicle;
	private List<Transform> _wheelMeshes;
	private List<Transform> _wheelPivots;
	private List<WheelCollider> _wheelColliders;
	private Quaternion[] _pivotNeturals;
	private float _wheelRadius;

	private bool _performRaycasts = false;
	private float _lastRaycastYCoord;
	private Vector3 _lastGroundNormal = Vector.Up;

	private Smoother.Value<float> _wheelAngularSpeed;
	private Smoother.Value<float> _steeringAngle;
	private float _maxAcceleration = 1;
	private bool _wasBraking = false;
	private float _fwdSkidRatio = 0;
	private bool _updateWheelVisuals = true;
	/// <summary>
	/// Starts at -1 so the first move() adopts a measured speed above 1 m/s; a vehicle spawned
	/// slower starts from -1 and accelerates from there.
	/// </summary>
	private float _lastSpeed = -1;

	/// <summary>
	/// In radians/second.
	/// </summary>
	/// <returns></returns>
	public float getCurrWheelSpeed() {
		return _wheelAngularSpeed.curr;
	}

	/// <summary>
	/// The wheel speed in units.GameUnitScale()*rpm at maximum speed
	/// </summary>
	/// <returns></returns>
	public float getWheelRpmAtMaxSpeed() {
		// Revolutions per second times 60; e.g. radius 0.35 m gives 25 / 2.2 * 60 ≈ 682 rpm.
		return maxSpeed / (2 * Mathf.PI * _wheelRadius) * 60;
	}

	public float getFwdSkidRatio() {
		return _fwdSkidRatio;
	}

	protected override void onAwake() {
		_vehicle = GetComponent<VehicleNPC>();
		_trans = transform;
		_rb = GetComponent<Rigidbody>();
		_wheelAngularSpeed = new Smoother.Value<float>(0);
		_steeringAngle = new Smoother.Value<float>(0);

		// Find all the wheels.
		{
			_wheelColliders = new List<WheelCollider>(4);
			_wheelPivots = new List<Transform>(4);
			_wheelMeshes = new List<Transform>(4); // The meshes are the first-level children of the pivots.
			foreach(EVP.Wheel wheel in _vehicle.wheels) {
				// Zero-stiffness friction keeps the wheel colliders from fighting the velocity set
				// in move().
				wheel.wheelCollider.suspensionDistance = 0.01f; // Performance.
				wheel.wheelCollider.forwardFriction = noWheelFriction;
				wheel.wheelCollider.sidewaysFriction = noWheelFriction;

				_wheelColliders.Add(wheel.wheelCollider);
				_wheelPivots.Add(wheel.wheelTransform);
				_wheelRadius = wheel.wheelCollider.radius; // Will be the same for each wheel.

				// Find the child with the '_Mesh' prefix in the name.
				Transform meshT = HelperFunctions.findChildWithPrefix("_Mesh", wheel.wheelTransform);
				if(meshT != null) {
					_wheelMeshes.Add(meshT);
				} else {
					Debug.LogError("No '_Mesh' child found for wheel: "+wheel.wheelTransform, wheel.wheelTransform.gameObject);
				}
			}
		}

		// Only the first two pivots steer; updateWheels assumes four wheels, front pair first,
		// each with a '_Mesh' child so the lists stay index-aligned.
		_pivotNeturals = new Quaternion[] {
			_wheelPivots[0].localRotation,
			_wheelPivots[1].localRotation
		};

		// With the 4..25 range this is 6.25..1 m/s²; the default 25 gives 1 m/s².
		_maxAcceleration = maxSpeed / accelerationTimeConstant;
	}

	protected override void onEnable() {
		base.onEnable();
		InvokeRepeating(new Action(slowRaycasts), 0.1f);
	}

	void slowRaycasts() {
		slowRaycasts(false);
	}

	/// <summary>
	/// Also see updateYPos()
	/// </summary>
	void slowRaycasts(bool force) {
		if(!force && !_performRaycasts) return;
		Vector3 pos = _trans.position;

		RaycastHit hit;
		// The ray starts 1 m above the pivot and reaches 2 m, so ground within 1 m above or below
		// is found.
		if(Physics.Raycast(pos + Vector.Up, Vector.Down, out hit, 2, LayerMask.GetMask("Ground", "WalkableSurface"))) {
			_lastRaycastYCoord = hit.point.y;
			_lastGroundNormal = hit.normal;
		} else {
			// We don't know the height (terrain). Switch to dynamic and hope for the best.
			_lastRaycastYCoord = pos.y;
			if(_vehicle) _vehicle.makeDynamic(1);
		}
	}

	/// <summary>
	/// Also see slowRaycasts()
	/// </summary>
	public void updateYPos() {
		slowRaycasts();
	}

	/// <summary>
	/// Moves the vehicle in the steeringDir and increases its speed towards targetSpeed.
	/// </summary>
	/// <param name="dt">Delta-time</param>
	public void move(Vector3 steeringDir, float targetSpeed, float dt) {
		if(dt <= 0) return; // No movement.

		float currSpeed = _vehicle.getForwardSpeed();
		// Lerp clamps t, so reversing gets full acceleration; at 12.5 m/s the default allows 0.5
		// m/s².
		float maxAcc = Mathf.Lerp(_maxAcceleration, 0 /* No more acceleration at max speed */, currSpeed / maxSpeed);
		// Reaches 100% at 0.9 m/s; below -0.1 m/s the factor is 0.
		maxAcc *= Mathf.Clamp01(0.1f + currSpeed); // At speed=0, apply 10% of the acceleration
		_fwdSkidRatio = 0;

		// If the vehicle just spawned or otherwise made a huge jump, instantly adapt the speed.
		if(HelperFunctions.abs(_lastSpeed - currSpeed) > 2) {
			// If moving backwards -> skid.
			if(currSpeed < 0) {
				// Reversing at 0.5 m/s gives no skid, at 2 m/s full skid.
				_fwdSkidRatio = Mathf.InverseLerp(0.5f, 2, -currSpeed);
			} else {
				// When accelerating (from standing still or another reason), show skid.
				if(currSpeed > 0.5f) { // Don't 'skid' when braking from a very slow speed.
					if(currSpeed > _lastSpeed) {
						// Subtracts the gain this method would have applied itself, so only the
						// excess jump counts as skid.
						float deltaSpeedAfterAcceleration = (currSpeed <= targetSpeed || !_wasBraking)? (maxAcc * dt) : 0;
						_fwdSkidRatio = Mathf.InverseLerp(0.5f, 3, currSpeed - _lastSpeed - deltaSpeedAfterAcceleration);
					}
				}
				// When braking, ignore the skid-ratio.
			}
		} else {
			// (Else)
			// Ignore the new speed slightly (suppress relative speedup).
			currSpeed = _lastSpeed;
		}
		// Apply acceleration (or deceleration / braking)
		if(currSpeed <= targetSpeed && targetSpeed > 0.5f) {
			// The 0.5 floor keeps an accelerating vehicle above the movement threshold below, so
			// it never stalls.
			currSpeed = Mathf.Max(Mathf.Min(currSpeed + maxAcc * dt, targetSpeed), 0.5f);
			_wasBraking = false;
		} else {
			// A target at or below 0.5 always lands here; speed then snaps to the target and never
			// goes below it.
			currSpeed = Mathf.Max(currSpeed - maxDeceleration * dt, targetSpeed);
			_wasBraking = true;
		}
		_lastSpeed = currSpeed;

		// Do the moving.
		if(HelperFunctions.abs(currSpeed) >= 0.5f) {
			float distance = currSpeed * dt;
			if(steeringDir.sqrMagnitude <= 0.0001f) {
				steeringDir = _trans.forward; // falback if the steeringDir isn't valid.
			}
			Vector3 wantedFrontPos = _vehicle.getFrontCenterBottom() + steeringDir * distance;
			// Front follows the steering, rear the current heading, so the body turns like a
			// bicycle.
			Vector3 wantedRearPos = _vehicle.getRearCenterBottom() + _vehicle.getForwardDirection() * distance;
			Vector3 wantedPos;
			Vector3 wantedDir = (wantedFrontPos - wantedRearPos).normalized;
			if(HelperFunctions.abs(wantedDir.y) > 0.2f) { // Forward direction is not the effective foward motion direction if the road is too steep.
				// E.g. (0, 0.5, 0.866) becomes about (0, 0.22, 0.97), capping the slope near 13°.
				wantedDir.y = Mathf.Clamp(wantedDir.y, -0.2f, 0.2f);
				wantedDir = wantedDir.normalized;
			}
			wantedPos = wantedFrontPos - wantedDir * _vehicle.getSizeExtentFront();
			// Position uses the clamped direction; only the rotation follows the ground plane.
			wantedDir = wantedDir.projectOnPlane(_lastGroundNormal);

			_rb.MoveRotation(Quaternion.LookRotation(wantedDir, _lastGroundNormal));

			// Switch height raycasting on or off:
			if(_updateWheelVisuals) {
				_performRaycasts = true;
				slowRaycasts(true); // Update lastRaycastYCoord, regardless of the current value of performRaycasts
			} else {
				bool offSpline = !_vehicle.isOnRoadSpline();
				if(offSpline != _performRaycasts) {
					_performRaycasts = offSpline;
					if(offSpline) {
						// Raycast at once so the stale height from the spline is not used.
						slowRaycasts(true);
					}
				}
				if(!_performRaycasts) {
					float splineProgress = (wantedPos - _vehicle.getSampledStreetPos()).dot(_vehicle.getSampledStreetTangent());
					// Set to distance along spline from start
					float newDistance = _vehicle.getOnStreetDistance() + splineProgress;
					Street onStreet = _vehicle.getOnStreet();
					// Outside the street length the spline cannot be sampled, so height falls back
					// to raycasts.
					if(onStreet == null || newDistance < 0 || newDistance > onStreet.getLength()) {
						_performRaycasts = true;
					} else {
						wantedPos.y = onStreet.samplePosition(newDistance).y + ySplineOffset;
						Vector3 tangent = onStreet.sampleTangent(newDistance);
						_lastGroundNormal = tangent.cross(onStreet.calcBitangent(tangent));
					}
					// Keeps the height current so a later switch to raycasting starts from it.
					_lastRaycastYCoord = wantedPos.y;
				}
			}
			if(_performRaycasts) {
				wantedPos.y = _lastRaycastYCoord;
			}

			// Move
			if(_rb.isKinematic) {
				_rb.MovePosition(wantedPos);
			} else {
				// Removes 90% of sideways velocity per call.
				_rb.velocity -= 0.9f * HelperFunctions.project(_rb.velocity, _vehicle.getStrafeDirection());
				// Corrects only the velocity lying in the street plane, leaving motion along the
				// street normal to physics.
				_rb.velocity += (currSpeed*wantedDir-_rb.velocity).projectOnPlane(_vehicle.getSampledStreetTangent().cross(_vehicle.getSampledStreetBitangent()));
				Vector3 vel = _rb.angularVelocity;
				// World Y and Z spin damped to 20% per call; X is kept.
				vel.y *= 0.2f;
				vel.z *= 0.2f;
				_rb.angularVelocity = vel;
			}
		} else {
			// Update raycast: slowRaycasts(false) would set lastRaycastYCoord to the Y coord directly below the rigidbody. Setting it to the net
			// lastRaycastYCoord is more accurate and seems to set them at about the same position:
			// Note: 'dont apply y if not isKinematic' is handled underneath.
			if(_updateWheelVisuals && _rb.isKinematic) {
				// Snaps a stopped kinematic vehicle onto the ground.
				slowRaycasts(true);
				Vector3 fixPos = _rb.position;
				fixPos.y = _lastRaycastYCoord;
				_rb.position = fixPos;
			}

			if(!_rb.isKinematic) {
				// Keeps only motion along up, so a stopped dynamic vehicle can settle but not
				// drift.
				_rb.velocity = _rb.velocity.project(_trans.up);
				_rb.velocity -= 0.9f * HelperFunctions.project(_rb.velocity, _vehicle.getStrafeDirection());
				Vector3 vel = _rb.angularVelocity;
				vel.y *= 0.2f;
				vel.z *= 0.2f;
				_rb.angularVelocity = vel;
			}
		}
	}

	/// <summary>
	/// Default: true.
	/// </summary>
	public void enableWheelVisualUpdate(bool enable) {
		_updateWheelVisuals = enable;
	}

	public void updateWheels(VehicleNPC veh) {
		if(_wheelRadius <= 0) return;
		float currSpeed = veh.getForwardSpeed();
		// Degrees per second: 10 m/s on a 0.35 m wheel gives about 1637.
		float angularSpeedDeg = currSpeed * 360 / (2 * Mathf.PI * _wheelRadius);
		Smoother.exponential(ref _wheelAngularSpeed, angularSpeedDeg, 0.3f); // Interpolate to prevent jitter.

		if(!_updateWheelVisuals) return;
		Smoother.exponential(ref _steeringAngle, veh.getForwardDirection().signedAngle(veh.getSteeringDir(), Vector.Up), 0.3f);

		for (int n = 0; n < 4; n++) {
			if(n < 2 && _wheelPivots[n] != null) {
				// Reset to neutral first so the steering angle is not added onto last frame's.
				_wheelPivots[n].localRotation = _pivotNeturals[n];
			}
			VehicleWheelVisual.updateWheel(_trans, _wheelMeshes[n], _wheelPivots[n], _wheelColliders[n], (float)_wheelAngularSpeed * Time.deltaTime, n < 2? (float)_steeringAngle:0);
		}
	}
}
