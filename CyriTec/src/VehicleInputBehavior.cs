/*
 * Input behavior for a driven vehicle. executeBehavior reads the forward and steering axes, shapes
 * them and writes them to the puppet. executeOnVehicle then handles steering smoothing, gears,
 * handbrake, indicators, the action cam, bus doors and ignition cycling. updateCameraFor places
 * the camera for a Bus in one of three ways: an action cam, a mirror glance or the base camera.
 * Fields carry state between ticks, and addedToPuppet resets part of it.
 */
using System;
using Rewired;
using UnityEngine;
using Random = UnityEngine.Random;

public class VehicleInputBehavior : DefaultInputBehavior {

	private const float INDICATOR_STRAFE_THRESHOLD = 0.5f;
	private const float FULL_BREAK_DURATION = 0.8f;

	private float _lastForwardInput;
	private float _brakeStart;

	private float _currStrafe;
	private float _lastStrafeDirChange;
	private float _lastStrafeInput;
	/// <summary>
	/// The ignition state before the last cycle press; it decides whether the next press goes up or
	/// down.
	/// </summary>
	private int _lastIgnitionState = -1;

	private int _activeMirrorView;
	private Transform _leftMirror;
	private Transform _rightMirror;

	private bool _gearChangedManually;

	private float _indicatorMinStrafe;

	public VehicleInputBehavior() : base(1000) {
		setRequireExecutionTickets(true);
	}
	public override void addedToPuppet(Puppet pup) {
		Vehicle puppetVehicle = pup as Vehicle;
		// An ignition state of zero or below forces first-person camera mode.
		if(puppetVehicle != null && puppetVehicle.getIgnitionState() <= 0) {
			CustomSettings.data.cameraMode = CustomSettings.Settings.CameraMode.FirstPerson;
		}

		base.addedToPuppet(pup);
		_currStrafe = 0f;
		_leftMirror = _rightMirror = null;
		_activeMirrorView = 0;
		_lastIgnitionState = puppetVehicle.getIgnitionState();
	}

	public override bool executeBehavior(Puppet pup, float dt) {
		base.executeBehavior(pup, dt);

		float forwardInput = InputSetup.GetAxis("Forward Axis");

		Vehicle vehPup = pup as Vehicle;
		int gear = 0;
		float breakDamper;
		if(vehPup != null) {
			
			gear = vehPup.getGearInput();			
			// Braking means the input opposes the gear. Normally that is forwardInput*gear < 0,
			// e.g. gear 1 with input -0.5. In realistic mode the extra gear factor makes the sign
			// that of the input alone, so any negative input brakes in either gear. Gear 0 never
			// brakes.
			bool isBreaking = forwardInput * gear * (CustomSettings.data.realisticDriveMode ? gear : 1) < 0f;
			if(isBreaking) {

				// An input at either extreme ramps the damper in linearly from when braking
				// started, e.g. 0.4 s in gives 0.4/0.8 = 0.5. Partial inputs get the full value.
				if(forwardInput < -0.99f || forwardInput > -0.01f) {
					if(_brakeStart < 0f) {
						_brakeStart = Time.time;
					}
					breakDamper = Mathf.Clamp01((Time.time - _brakeStart) / FULL_BREAK_DURATION);
				}
				else {
					breakDamper = 1f;
					// Still negative, so going back to an extreme restarts the ramp from now.
					_brakeStart = -FULL_BREAK_DURATION;
				}
				forwardInput = CustomSettings.Settings.getExponentialAxis(forwardInput, InputSetup.ExpAxis.brake) * breakDamper;
			}
			else {
				// A negative value marks that no braking is in progress, so the next braking tick
				// records its start.
				_brakeStart = -1f;
				forwardInput = InputSetup.getExponentialAxis(InputSetup.ExpAxis.forward);
			}	
		}
		pup.setForwardInput(forwardInput);

		float lateral = InputSetup.getExponentialAxis(InputSetup.ExpAxis.lateral);
		float steeringWheel = InputSetup.getExponentialAxis(InputSetup.ExpAxis.steeringWheel);
		// The axis with the larger magnitude wins, with ties going to lateral. Choosing lateral
		// also turns on smoothing in executeOnVehicle.
		bool wasLateral = HelperFunctions.abs(lateral) >= HelperFunctions.abs(steeringWheel);
		float steering = wasLateral ? lateral : steeringWheel;
		pup.setStrafeInput(steering);

		executeOnVehicle(vehPup, wasLateral);
		Bus bus = vehPup as Bus;
		if(bus) {
			InputSetup.ExpAxis usedAxis = wasLateral ? InputSetup.ExpAxis.lateral : InputSetup.ExpAxis.steeringWheel;
			// The wheel model shows the smoothed strafe, converted back to the raw value of the
			// axis that was used.
			bus.setVisualSteeringWheelAngle(CustomSettings.Settings.getRawFromExponentialAxis(bus.getStrafeInput(), usedAxis));
		}
		return true;
	}

	private void executeOnVehicle(Vehicle vehicle, bool smoothSteeringInput) {
		if(vehicle == null) {
			return;
		}

		if(smoothSteeringInput) {
			// A jump of more than 0.1 in target steering since the last tick restarts the
			// steer-speed ramp.
			if(Mathf.Abs(_lastStrafeInput - vehicle.getStrafeInput()) > 0.1f) {
				_lastStrafeDirChange = Time.time;
			}

			// When both the target and the current steering are near zero, the current value snaps
			// straight to the target.
			if(Mathf.Abs(vehicle.getStrafeInput()) <= 0.01f && Mathf.Abs(_currStrafe) < 0.05f) {
				_currStrafe = vehicle.getStrafeInput();
			}
			else {
				_currStrafe = vehicle.getLastRealSteerInput();
				float completionDuration = Time.fixedTime - _lastStrafeDirChange;
				// Speed rises from the min to the max over maxSteeringSpeedReachDuration after the
				// last direction change. Halfway through that time gives the midpoint.
				float steerSpeed = Mathf.Lerp(Config.data.minMaxSteerSpeed.x, Config.data.minMaxSteerSpeed.y, Mathf.Clamp01(completionDuration / Config.data.maxSteeringSpeedReachDuration));
				// The 1.01 factor means that when current equals a nonzero target, the step points
				// toward the target's sign and is then clamped to the target.
				float dir = Mathf.Sign(vehicle.getStrafeInput() * 1.01f - _currStrafe) * _dt * steerSpeed;
				// When the target and current lie on opposite sides or near zero, the step is
				// scaled by steeringResetFactor.
				if(vehicle.getStrafeInput() * _currStrafe <= 0.01f) {
					dir *= Config.data.steeringResetFactor;
				}
				// Clamped so it never overshoots the target or leaves [-1, 1], e.g. current 0.2,
				// step 0.1, target 0.5 gives 0.3.
				if(dir > 0f) {
					_currStrafe = Mathf.Min(_currStrafe + dir, vehicle.getStrafeInput(), +1f);
				}
				else {
					_currStrafe = Mathf.Max(_currStrafe + dir, vehicle.getStrafeInput(), -1f);
				}
			}
			_lastStrafeInput = vehicle.getStrafeInput();
			// Overwrites the raw steering set in executeBehavior with the smoothed value.
			vehicle.setStrafeInput(_currStrafe);
		}

		// Releasing the gear axis re-arms it, so each push moves one gear.
		if(HelperFunctions.abs(InputSetup.GetAxis("Gear")) < 0.1f) {
			_gearChangedManually = false;
		}

		int gearInput = vehicle.getGearInput();
		if(CustomSettings.data.realisticDriveMode && !GARRETRASingleton<QuickMenuController>.inst.isMenuShowing()) {
			if(!_gearChangedManually && HelperFunctions.abs(InputSetup.GetAxis("Gear")) >= 0.1f) {
				_gearChangedManually = true;
				if(InputSetup.GetAxis("Gear")  > 0) {
					// Clamped to -1..1, e.g. gear 1 pushed up stays 1.
					gearInput = Mathf.Clamp(gearInput + 1, -1, 1);
				}
				else {
					gearInput = Mathf.Clamp(gearInput - 1, -1, 1);
				}
			}
		}
		else {
			float forwardSpeed = Vector3.Dot(vehicle.getVelocity(), vehicle.getForwardDirection());
			// Gear is picked from the input's sign when in neutral, or when nearly stopped with
			// the previous input released.
			if(((Mathf.Abs(forwardSpeed) < 0.2f) && (HelperFunctions.abs(_lastForwardInput) < 0.01f)) || (gearInput == 0)) {
				if(vehicle.getForwardInput() < -0.01f) {
					gearInput = -1;
				}
				else if(vehicle.getForwardInput() > 0.01f) {
					gearInput = 1;
				}
			}
			_lastForwardInput = vehicle.getForwardInput();
			if(gearInput == -1) {
				// In reverse the input is negated, e.g. -1 held becomes +1 throttle.
				vehicle.setForwardInput(-vehicle.getForwardInput());
			}
		}

		vehicle.setGearInput(gearInput);
		vehicle.setHandbrakeInput(InputSetup.GetButton("Hand brake") ? 1f : 0f);
		int indicatorDir = 0;
		if(InputSetup.GetButtonDown("Left Indicator")) {
			indicatorDir = -1;
		}
		if(InputSetup.GetButtonDown("Right Indicator")) {
			indicatorDir = +1;
		}
		int indicatorState = vehicle.getIndicatorState();
		float currStrafe = vehicle.getStrafeInput();
		// Pressing the opposite side while an indicator is on turns it off. Pressing while off
		// turns it on and records the current strafe as its reference.
		if(indicatorDir != 0 && indicatorDir != indicatorState) {
			if(indicatorState != 0) {
				vehicle.setIndicator(0);
			}
			else {
				vehicle.setIndicator(indicatorDir);
				_indicatorMinStrafe = currStrafe;
			}
			indicatorState = vehicle.getIndicatorState();
		}
		if(indicatorState != 0 && vehicle.getForwardSpeed() > 2.5f) {
			bool dirLeft = indicatorState < 0;
			// For a positive state the reference tracks the largest strafe seen; a negative state
			// tracks the smallest. The indicator cancels once strafe moves back more than 0.5,
			// e.g. 0.8 back to 0.2.
			_indicatorMinStrafe = !dirLeft ? Mathf.Max(_indicatorMinStrafe, currStrafe) : Mathf.Min(_indicatorMinStrafe, currStrafe);
			float distance = (!dirLeft ? (_indicatorMinStrafe - currStrafe) : (currStrafe - _indicatorMinStrafe));
			if(distance > INDICATOR_STRAFE_THRESHOLD) {
				vehicle.setIndicator(0);
				_indicatorMinStrafe = 0f;
			}
		}
		if(InputSetup.GetButtonDown("Action Cam")) {
			Registry.Session.isActionCamActive = !Registry.Session.isActionCamActive;
			if(Registry.Session.isActionCamActive) {
				Registry.Session.wasActionCamActiveOnce = true;
				Messenger<GameObject>.InvokeAnonymously(MsgEvent.onEnterActionCam, vehicle.gameObject);
			}
			resetCameraTransition();
			updateSmoothedPivotNow(vehicle);
		}

		Bus bus = vehicle as Bus;
		if(bus != null) {
			if(InputSetup.GetButtonDown("Open All Doors")) {
				// If any door is open all close; otherwise all open.
				bool allOpen = !bus.areAnyDoorsOpen();
				bus.setDoorsOpen(allOpen, Bus.DoorType.Front);
				bus.setDoorsOpen(allOpen, Bus.DoorType.Mid);
				bus.setDoorsOpen(allOpen, Bus.DoorType.Rear);
			}
		}

		if(InputSetup.GetButtonDown("Cycle Ignition")) {
			int currState = vehicle.getIgnitionState();
			// Cycling ping-pongs between 0 and the max. With a max of 2, states run 0→1→2→1→0→1.
			if((currState > _lastIgnitionState || currState <= 0) && currState < vehicle.getIgnitionMaxState()) {
				currState++;
			}
			else if((currState <= _lastIgnitionState || currState >= vehicle.getIgnitionMaxState()) && currState > 0) {
				currState--;
			}
			_lastIgnitionState = vehicle.getIgnitionState();
			vehicle.setIgnitionState(currState);
		}
	}

	protected override Vector3 getCursorDelta() {
		Vehicle veh = _puppet as Vehicle;
		if(veh == null) {
			return base.getCursorDelta();
		}
		Driver driver = veh.getDriver();
		// While the driver is driving, the look axes scaled by 4 replace the base cursor delta.
		if(driver.isDriving()) {
			const float speedFactor = 4f;
			return new Vector3(InputSetup.GetAxis("LookX"), InputSetup.GetAxis("LookY"), 0f) * speedFactor;
		}
		return base.getCursorDelta();
	}

	private void updateMirrorRefs(Bus bus) {
		// Mirrors are cached once both are found; until then, each call retries.
		if(_leftMirror != null && _rightMirror != null) {
			return;
		}
		if(bus == null) {
			return;
		}
		VehicleMirrorSystem mirrorSystem = bus.GetComponent<VehicleMirrorSystem>();
		if(mirrorSystem == null) {
			return;
		}
		MeshRenderer left = mirrorSystem.getMirrorMesh(MirrorType.Left);
		_leftMirror = left == null ? null : left.transform;
		MeshRenderer right = mirrorSystem.getMirrorMesh(MirrorType.Right);
		_rightMirror = right == null ? null : right.transform;
	}

	public override void updateCameraFor(Puppet p) {
		Bus bus = p as Bus;
		if(bus == null) {
			return;
		}
		updateMirrorRefs(bus);
		int prevMirrorView = _activeMirrorView;
		_activeMirrorView = 0;

		// A mirror glance needs first-person mode this frame and both mirrors. If both buttons are
		// held, the right one wins.
		bool allowMirrorSurvey = _thisFrameCamMode == CustomSettings.Settings.CameraMode.FirstPerson;
		allowMirrorSurvey &= _leftMirror != null && _rightMirror != null;
		if(allowMirrorSurvey) {
			if(InputSetup.GetButton("Look At Left Mirror")) {
				_activeMirrorView = -1;
			}
			if(InputSetup.GetButton("Look At Right Mirror")) {
				_activeMirrorView = 1;
			}
		}
		if(Registry.Session.isActionCamActive) {
			// Above 0.5 speed the wheel cam is used; otherwise the door cam is used.
			if(Mathf.Abs(bus.getForwardSpeed()) > 0.5f) {
				_cameraPosition = bus.wheelActionCamTrans.position;
				_cameraDirection = bus.wheelActionCamTrans.forward;
			}
			else {
				_cameraPosition = bus.busDoorsActionCamTrans.position;
				_cameraDirection = bus.busDoorsActionCamTrans.forward;

				RaycastHit hit;
				// If the ray misses, the sphere cast starts at Vector.Zero.
				Vector3 pivotSphereSource = Vector.Zero;
				if(Physics.Raycast(_cameraPosition, _cameraDirection, out hit, 10.0f, Layers.Start().AddVehicles())) {
					pivotSphereSource = hit.point;
				}
				RaycastHit sphereHit;
				// A 0.2-radius sphere is cast back toward the camera, and the camera moves to the
				// point where it first touches something.
				bool sphereCollided = Physics.SphereCast(pivotSphereSource, 0.2f, -_cameraDirection, out sphereHit, 10f, Layers.Start().AddVehicles().AddCharacters().AddAllStatics());
				if(sphereCollided) {
					Vector3 dif = sphereHit.point - _cameraPosition;
					_cameraPosition += dif;
				}
			}
		}
		else if(_activeMirrorView != 0 && _rightMirror != null && _leftMirror != null) {
			// Entering a view or switching mirrors starts a transition from the pivot and the
			// current direction.
			if(prevMirrorView != _activeMirrorView) {
				setCameraTransitionData(bus.getCameraPivotPosition(), _cameraDirection);
			}
			_cameraPosition = bus.getCameraPivotPosition();
			Transform mirror = _activeMirrorView == 1 ? _rightMirror : _leftMirror;
			Vector3 dirToMirror = (mirror.position - _cameraPosition).normalized;
			// Average of the direction to the mirror and the pivot direction, left unnormalized.
			_cameraDirection = 0.5f * (dirToMirror + bus.getCameraPivotDirection());
			applyCameraTransition();
		}
		else {
			// Leaving a mirror view also starts a transition back.
			if(prevMirrorView != 0) {
				setCameraTransitionData(bus.getCameraPivotPosition(), _cameraDirection);
			}
			base.updateCameraFor(p);
		}
	}
}
