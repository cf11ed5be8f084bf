/*
 * Turns look input into a smoothed first- or third-person camera for one puppet, and offers static
 * helpers that pick interactibles and run hotkeys. addedToPuppet seeds the angle and distance
 * smoothers. executeBehavior records dt and the camera mode each frame, and updateCameraFor reads
 * both. updateCameraFor smooths the pivot, turns input into target yaw and pitch in degrees, eases
 * the current angles toward them and builds _cameraDirection and _cameraPosition. It also pulls
 * the third-person camera in front of obstacles, switches mode on scroll, and recentres after long
 * steering without look input.
 */
using System.Collections.Generic;
using UnityEngine;
using CameraMode = CustomSettings.Settings.CameraMode;

public abstract class DefaultInputBehavior : InputBehavior
{
	private const float _thirdPersonCamSensitivityFactor = 0.75f;

	private const float _defaultTargetInclination3rdPersonCamera = 30f;

	protected const float defaultMouseSensitivity = 4f;

	private const float _mouseZeroInputTimeThreshold = 5f;

	protected Puppet _puppet;

	protected float _dt;

	/// <summary>
	/// x is yaw and y is pitch, both in degrees. curr eases toward _targetThetaPhi each unlocked
	/// frame.
	/// </summary>
	private Smoother.Value<Vector2> _thetaPhi;

	private Vector2 _targetThetaPhi = new Vector2(0f, 0f);

	/// <summary>
	/// Pitch limits applied only when mouse or stick look input is present.
	/// </summary>
	private Vector2 _cameraAngleLimits = new Vector2(-70f, 70f);

	protected Smoother.Value<float> _thirdPersonCamDistance;

	protected float _targetThirdPersonCamDistance = 5f;

	/// <summary>
	/// Multiplies the angle smoothing factor in updateCameraFor. It is static, so it affects every
	/// instance.
	/// </summary>
	public static float globalCamOrbitingSmoothingFactor = 1f;

	/// <summary>
	/// Only the first addedToPuppet seeds the angles from the puppet's facing. Later additions keep
	/// the previous angles.
	/// </summary>
	private bool _init = true;

	/// <summary>
	/// Filled on the first executeHotkeys call for a puppet and reused on later calls.
	/// </summary>
	private static Dictionary<Puppet, List<Interactible>> _hotkeyInteractibles = new Dictionary<Puppet, List<Interactible>>();

	protected CameraMode _lastFrameCamMode;

	protected CameraMode _thisFrameCamMode;

	private bool _lockScreen;

	/// <summary>
	/// Seconds spent steering with no look input. Above 5 it sets _resetCam and restarts from zero.
	/// </summary>
	private float _accZeroMouseInputTime;

	private bool _resetCam;

	private Material _steeringWheelMaterial;

	public DefaultInputBehavior(int priority)
		: base(priority)
	{
	}

	/// <summary>
	/// Yaw comes from Atan2(x, z) in degrees, and pitch becomes 0. Current and target are both
	/// written, so the change is instant. Example: dir (1, 0, 0) gives yaw 90.
	/// </summary>
	private void setThetaPhi(Vector3 dir, bool relativeToForward)
	{
		if (relativeToForward)
		{
			// Rotates dir by the turn that maps the current camera direction onto forward, which
			// makes the yaw relative.
			Quaternion quaternion = Quaternion.FromToRotation(_cameraDirection, Vector.Forward);
			dir = quaternion * dir;
		}
		_thetaPhi.curr.x = (_targetThetaPhi.x = Mathf.Atan2(dir.x, dir.z) * 57.29578f);
		_thetaPhi.curr.y = (_targetThetaPhi.y = 0f);
	}

	public bool isScreenLocked()
	{
		return _lockScreen;
	}

	public CameraMode getLastCamMode()
	{
		return _lastFrameCamMode;
	}

	public override void addedToPuppet(Puppet pup)
	{
		// The angle smoother is rebuilt on each addition, but the distance smoother is kept, so
		// zoom carries over between puppets.
		_thetaPhi = new Smoother.Value<Vector2>(_targetThetaPhi, false);
		if (_thirdPersonCamDistance == null)
		{
			_thirdPersonCamDistance = new Smoother.Value<float>(_targetThirdPersonCamDistance, false);
		}
		if (_puppet != null)
		{
			Debug.LogError("This behavior is designed to be only added to ONE single puppet. Adding more may result in weird behavior! " + _puppet + " vs. " + pup);
		}
		_puppet = pup;
		if (_init)
		{
			Character character = pup as Character;
			_cameraDirection = ((!(character == null)) ? character.getHeadDirection() : pup.getForwardDirection());
			_cameraPosition = ((!(character == null)) ? character.getCameraPivotPosition() : pup.getCameraPivotPosition());
			setThetaPhi(_cameraDirection, _puppet.moveIndependentCamera);
			_init = false;
		}
		else if (CustomSettings.data.cameraMode == CameraMode.ThirdPerson)
		{
			// Re-entering third person eases pitch back to 30. When a vehicle is driven, yaw also
			// returns to 0 so the camera swings behind it.
			_targetThetaPhi.y = 30f;
			if (Registry.player.getDrivenVehicle() != null)
			{
				_targetThetaPhi.x = 0f;
			}
		}
		// Both modes start equal, so the first update does not start a mode transition.
		_lastFrameCamMode = (_thisFrameCamMode = CustomSettings.data.cameraMode);
		// Snaps the pivot so the camera does not glide over from the previous puppet's position.
		updateSmoothedPivotNow(pup);
	}

	public override void removedFromPuppet(Puppet pup)
	{
		_puppet = null;
	}

	public override bool executeBehavior(Puppet pup, float dt)
	{
		_dt = dt;
		_thisFrameCamMode = CustomSettings.data.cameraMode;
		return true;
	}

	public static Interactible interactiblePicking(Camera cam, float range, Puppet forPuppet, List<Collider> ignoredColliders = null, Collider ignoredCollider = null, float rayThickness = 0f)
	{
		// Returns null when there is no camera or while the quick menu is open.
		if (cam == null)
		{
			return null;
		}
		if (GARRETRASingleton<QuickMenuController>.inst.isMenuShowing())
		{
			return null;
		}
		Interactible result = null;
		float nearestHitDistance = float.MaxValue;
		int layers = (int)Layers.Start().AddAllStatics().AddCharacters()
			.AddVehicles()
			.AddDynamics()
			.AddInteractibles();
		// The ray starts at the mouse position, so picking follows the cursor and not the screen
		// centre.
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] raycastHits = null;
		raycastHits = Physics.RaycastAll(ray, range, layers);
		for (int i = 0; i < raycastHits?.Length; i++)
		{
			RaycastHit raycastHit = raycastHits[i];
			if ((bool)ignoredCollider && ignoredCollider == raycastHit.collider)
			{
				continue;
			}
			if (ignoredColliders != null && ignoredColliders.Contains(raycastHit.collider))
			{
				continue;
			}
			int layer = raycastHit.collider.gameObject.layer;
			// RaycastAll is unordered, so the nearest hit is tracked explicitly. A nearer
			// non-interactible hit clears the result and blocks anything behind it. An
			// interactible that is not valid for the puppet leaves nearestHitDistance unchanged, so hits behind
			// it can still win.
			if (raycastHit.distance < nearestHitDistance)
			{
				Interactible interactible = null;
				if (Layers.Start().AddInteractibles().contains(layer))
				{
					interactible = raycastHit.collider.gameObject.GetComponentInParent<Interactible>();
					if (interactible != null)
					{
						if (forPuppet == null || interactible.isValidFor(forPuppet))
						{
							nearestHitDistance = raycastHit.distance;
							result = interactible;
						}
					}
				}
				else
				{
					nearestHitDistance = raycastHit.distance;
					result = null;
				}
			}
		}
		return result;
	}

	public static Interactible interactiblePickingScreenspace(Camera cam, float range, Puppet forPuppet, Dictionary<Interactible, InteractibleHint> setOfInteractibles, List<Collider> ignoredColliders = null, Collider ignoredCollider = null)
	{
		// Chooses among the dictionary keys the target nearest the cursor on screen. A target
		// counts only if the cursor lies within its projected collider size.
		if (cam == null)
		{
			return null;
		}
		if (GARRETRASingleton<QuickMenuController>.inst.isMenuShowing())
		{
			return null;
		}
		Interactible result = null;
		float bestCursorSqrDistance = float.MaxValue;
		Vector3 mousePosition = Input.mousePosition;
		Layers layers = Layers.Start().AddInteractibles();
		Vector3 camPosition = cam.transform.position;
		float sqrRange = HelperFunctions.squared(range);
		foreach (KeyValuePair<Interactible, InteractibleHint> setOfInteractible in setOfInteractibles)
		{
			Interactible key = setOfInteractible.Key;
			if (key == null)
			{
				continue;
			}
			GameObject gameObject = key.gameObject;
			if (!gameObject.activeInHierarchy)
			{
				continue;
			}
			Collider targetCollider = key.getTargetTransform().GetComponent<Collider>();
			if (targetCollider == null)
			{
				Debug.LogError("Interactible has no collider, must have one to determine screen-position!", gameObject);
				continue;
			}
			if (!layers.contains(targetCollider.gameObject.layer))
			{
				continue;
			}
			if ((bool)ignoredCollider && ignoredCollider == targetCollider)
			{
				continue;
			}
			if (ignoredColliders != null && ignoredColliders.Contains(targetCollider))
			{
				continue;
			}
			Vector3 targetPosition = key.getTargetTransform().position;
			// Compared squared to avoid a square root. For example, a range of 3 becomes 9.
			float sqrDistance = Vector3.SqrMagnitude(targetPosition - camPosition);
			if (sqrDistance > sqrRange)
			{
				continue;
			}
			Vector3 screenPoint = cam.WorldToScreenPoint(targetPosition);
			float magnitude = ((!(targetCollider != null)) ? 0.05f : targetCollider.bounds.extents.magnitude);
			// The pick radius is the screen distance between the target and a point offset along
			// camera right by its bounds extents. A collider that projects 40 px wide accepts a
			// cursor within 40 px.
			float sqrPickRadius = Vector2.SqrMagnitude(cam.WorldToScreenPoint(targetPosition + cam.transform.right * magnitude) - screenPoint);
			Vector3 cursorOffset = screenPoint - mousePosition;
			// z holds screen depth, so it is dropped to compare only 2D distance.
			cursorOffset.z = 0f;
			float sqrMagnitude = cursorOffset.sqrMagnitude;
			if (sqrPickRadius >= sqrMagnitude && key != null && (forPuppet == null || key.isValidFor(forPuppet)) && bestCursorSqrDistance > sqrMagnitude)
			{
				bestCursorSqrDistance = sqrMagnitude;
				result = key;
			}
		}
		return result;
	}

	public static List<Interactible> executeHotkeys(Puppet hotkeysOf, Puppet executeAs)
	{
		if (!_hotkeyInteractibles.TryGetValue(hotkeysOf, out var interactibles))
		{
			interactibles = new List<Interactible>(hotkeysOf.GetComponentsInChildren<Interactible>());
			_hotkeyInteractibles[hotkeysOf] = interactibles;
		}
		// Each interactible with a hotkey whose button went down this frame interacts as
		// executeAs, which may differ from hotkeysOf.
		foreach (Interactible item in interactibles)
		{
			if (item.getHotkeyAction() == string.Empty)
			{
				continue;
			}
			if (InputSetup.GetButtonDown(item.getHotkeyAction()))
			{
				item.interact(executeAs);
			}
		}
		return interactibles;
	}

	public override void setCameraDirection(Vector3 dir)
	{
		base.setCameraDirection(dir);
		if (_puppet != null)
		{
			setThetaPhi(dir, _puppet.moveIndependentCamera);
		}
	}

	public void updateSmoothedPivotNow(Puppet pup)
	{
		// Snaps the smoothed pivot to the puppet's current values with no filtering.
		_pivotPosition = pup.getCameraPivotPosition();
		_pivotDirection = pup.getForwardDirection();
	}

	public override void updateCameraFor(Puppet pup)
	{
		bool isCharacter = pup is Character;
		Vector3 targetPivotPosition = pup.getCameraPivotPosition();
		// Within 1.5 mm the pivot snaps, which ends endless tiny filtering. The filter weight is 1
		// in first person and 10·deltaTime otherwise, about 0.17 at 60 fps.
		if (Vector3.SqrMagnitude(targetPivotPosition - _pivotPosition) < HelperFunctions.squared(0.0015f))
		{
			_pivotPosition = targetPivotPosition;
		}
		else
		{
			_pivotPosition = HelperFunctions.applyRecursiveFilter(_pivotPosition, targetPivotPosition, (_thisFrameCamMode != CameraMode.FirstPerson) ? (10f * Time.deltaTime) : 1f);
		}
		Vector3 targetPivotDirection = pup.getCameraPivotDirection();
		// A dot product above 0.999999 is within about 0.08 degrees, so the direction snaps.
		if (Vector3.Dot(targetPivotDirection, _pivotDirection) > 0.999999f)
		{
			_pivotDirection = targetPivotDirection;
		}
		else
		{
			// Blending two unit vectors shortens the result, so it is normalized again.
			_pivotDirection = HelperFunctions.applyRecursiveFilter(_pivotDirection, targetPivotDirection, 10f * Time.deltaTime).normalized;
		}
		// Holding the lock button, or an open menu or dialogue, frees the cursor and stops look
		// input. The camera still follows the pivot at its current angles.
		_lockScreen = (InputSetup.GetButton("Lock Screen") || GARRETRASingleton<QuickMenuController>.inst.isMenuShowing() || GARRETRASingleton<DialogueManager>.inst.isDialogActive());
		if (_lockScreen)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
		else
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
			applyInputToLookDirection(ref _targetThetaPhi);
			if (pup.moveIndependentCamera && _thisFrameCamMode == CameraMode.FirstPerson)
			{
				// Yaw is clamped so the view edge, not the view centre, stays within the
				// horizontal limits. Example: a 60 degree vertical FOV at 16:9 gives about 91.5
				// degrees horizontal, so halfHorizontalFovDeg is about 45.7.
				float verticalFovRad = GARRETRACamera.main.fieldOfView * 0.017453292f;
				float halfVerticalFovDeg = GARRETRACamera.main.fieldOfView * 0.5f;
				float horizontalFovRad = 2f * Mathf.Atan(Mathf.Tan(verticalFovRad * 0.5f) * GARRETRACamera.main.aspect);
				float halfHorizontalFovDeg = 57.29578f * horizontalFovRad * 0.5f;
				_targetThetaPhi.x = Mathf.Clamp(_targetThetaPhi.x, Config.data.cameraAngleLimitHorizontalDEG.x + halfHorizontalFovDeg, Config.data.cameraAngleLimitHorizontalDEG.y - halfHorizontalFovDeg);
				// t is 0 at yaw 0 and 1 at the left yaw bound, shaped by the exponent in z. The
				// allowed pitch range blends from ±(x − half vertical FOV) to ±y as the view turns
				// outward.
				float t = Mathf.Pow(Mathf.Abs(_targetThetaPhi.x / (Config.data.cameraAngleLimitHorizontalDEG.x + halfHorizontalFovDeg)), Config.data.cameraAngleLimitsVertical.z);
				float min = Mathf.Lerp(0f - Config.data.cameraAngleLimitsVertical.x + halfVerticalFovDeg, 0f - Config.data.cameraAngleLimitsVertical.y, t);
				float max = Mathf.Lerp(Config.data.cameraAngleLimitsVertical.x - halfVerticalFovDeg, Config.data.cameraAngleLimitsVertical.y, t);
				_targetThetaPhi.y = Mathf.Clamp(_targetThetaPhi.y, min, max);
			}
			// Weight 0.4 in first person and 0.25 in third person, scaled by the global factor.
			float exponential = ((_thisFrameCamMode != CameraMode.FirstPerson) ? 0.25f : 0.4f) * globalCamOrbitingSmoothingFactor;
			Smoother.exponential(ref _thetaPhi, _targetThetaPhi, exponential);
			// Current and target are shifted by 360 together. This keeps yaw within ±180 without
			// changing the gap the smoother is closing.
			if (_thetaPhi.curr.x > 180f)
			{
				ref Vector2 currAngles = ref _thetaPhi.curr;
				currAngles.x -= 360f;
				ref Vector2 targetAngles = ref _targetThetaPhi;
				targetAngles.x -= 360f;
			}
			if (_thetaPhi.curr.x < -180f)
			{
				ref Vector2 currAngles = ref _thetaPhi.curr;
				currAngles.x += 360f;
				ref Vector2 targetAngles = ref _targetThetaPhi;
				targetAngles.x += 360f;
			}
		}
		Vehicle vehicle = pup as Vehicle;
		// At this point _cameraPosition and _cameraDirection still hold last frame's values, and a
		// transition starts from them.
		if (_lastFrameCamMode != _thisFrameCamMode)
		{
			setCameraTransitionData(_cameraPosition, _cameraDirection);
		}
		_lastFrameCamMode = _thisFrameCamMode;
		// Yaw and pitch apply to world forward unless the camera moves independently, in which
		// case they apply to the smoothed pivot direction. Pitch turns about the horizontal axis
		// at right angles to it, and yaw turns about up.
		Vector3 lookDirection = (!pup.moveIndependentCamera) ? Vector.Forward : _pivotDirection;
		lookDirection = Quaternion.AngleAxis(_thetaPhi.curr.y, Vector3.Cross(Vector.Up, lookDirection).normalized) * lookDirection;
		lookDirection = Quaternion.AngleAxis(_thetaPhi.curr.x, Vector.Up) * lookDirection;
		_cameraDirection = lookDirection;
		// Clearing negative pitch for vehicles after the direction is built takes effect from the
		// next frame.
		if (!isCharacter && _thisFrameCamMode == CameraMode.ThirdPerson && _targetThetaPhi.y < 0f)
		{
			_targetThetaPhi.y = 0f;
		}
		_cameraDirection.Normalize();
		float resetPitch = -1f;
		float resetCamDistance = -1f;
		// Auto-recentring needs all of these: no look input, screen not locked, a joystick as last
		// active controller, and the steering axis above 0.05.
		if (Mathf.Abs(InputSetup.GetAxis("LookX")) < 0.001f && Mathf.Abs(InputSetup.GetAxis("LookY")) < 0.001f && !isScreenLocked() && InputSetup.getLastActiveController().type == Rewired.ControllerType.Joystick && Mathf.Abs(InputSetup.getRawAxis("Steering Wheel Axis")) > 0.05f)
		{
			_accZeroMouseInputTime += _dt;
			if (_accZeroMouseInputTime > 5f)
			{
				_resetCam = true;
				_accZeroMouseInputTime = 0f;
			}
		}
		else
		{
			_accZeroMouseInputTime = 0f;
			_resetCam = false;
		}
		if (_thisFrameCamMode == CameraMode.ThirdPerson)
		{
			Vector3 camPivot = _pivotPosition;
			// A downward ray from 5 m above moves the pivot onto the puppet's own collider, and
			// the pivot is then raised 0.3 m.
			camPivot = findCamPivotOutsideCollider(camPivot, isCharacter) + Vector.Up * 0.3f;
			float camDistance = (float)_thirdPersonCamDistance;
			float nearPlaneRadius = BUSSettingsApplier.radiusForMaxNearPlane;
			int layerMask = (int)Layers.Start().AddAllStatics().AddCharacters()
				.AddVehicles();
			float nearClipDistance = ((GARRETRACamera.main != null) ? GARRETRACamera.main.nearClipPlane : 0f);
			// A cast with the near-plane radius stops the camera at obstacles, with the near clip
			// distance added back.
			if (Physics.SphereCast(camPivot, nearPlaneRadius, -_cameraDirection, out var hitInfo, camDistance, layerMask))
			{
				camDistance = Mathf.Min(hitInfo.distance + nearClipDistance, camDistance);
			}
			// A thinner 0.19 sphere cast then refines the distance. The radius difference is
			// corrected by the hit normal's alignment with the view, and the result is clamped
			// between 0 and the current distance.
			if (camDistance > nearPlaneRadius && Physics.SphereCast(camPivot, 0.19f, -_cameraDirection, out hitInfo, camDistance, layerMask))
			{
				camDistance = Mathf.Clamp(hitInfo.distance + nearClipDistance - (nearPlaneRadius - 0.19f) / HelperFunctions.dot(hitInfo.normal, _cameraDirection), 0f, camDistance);
			}
			_cameraPosition = camPivot - _cameraDirection * camDistance;
			float scrollAxis = InputSetup.GetAxis("Scroll");
			// Scrolling in at the minimum distance switches to first person.
			if (_targetThirdPersonCamDistance <= getMinMaxCameraDistance(pup).x && scrollAxis > 0.5f)
			{
				CustomSettings.data.cameraMode = CameraMode.FirstPerson;
			}
			// Each scroll unit moves 0.5 for characters and 1 otherwise. Example: a bus at 10
			// scrolled by 1 targets 9, clamped to its range.
			_targetThirdPersonCamDistance = clampCameraDistance(pup, _targetThirdPersonCamDistance - scrollAxis * ((!isCharacter) ? 1f : 0.5f));
			Smoother.exponential(ref _thirdPersonCamDistance, _targetThirdPersonCamDistance, 0.2f);
			if (_resetCam)
			{
				if (pup is Driver)
				{
					resetPitch = 30f;
					resetCamDistance = 3f;
				}
				else if (vehicle != null)
				{
					resetPitch = 30f;
					resetCamDistance = 10f;
				}
				// Lerp by dt eases the targets a little each frame while the reset stays active.
				_targetThetaPhi.y = Mathf.Lerp(_targetThetaPhi.y, resetPitch, _dt);
				_targetThirdPersonCamDistance = Mathf.Lerp(_targetThirdPersonCamDistance, resetCamDistance, _dt);
				if (inVehicle(pup))
				{
					_targetThetaPhi.x = Mathf.Lerp(_targetThetaPhi.x, 0f, _dt);
				}
			}
		}
		else
		{
			// In first person the camera sits at the smoothed pivot. Scrolling out below −0.5
			// switches to third person.
			_cameraPosition = _pivotPosition;
			float scrollAxis = InputSetup.GetAxis("Scroll");
			if (scrollAxis < -0.5f)
			{
				CustomSettings.data.cameraMode = CameraMode.ThirdPerson;
			}
			if (_resetCam)
			{
				// Recentring in first person eases pitch toward 10, and toward straight ahead in
				// yaw while driving.
				_targetThetaPhi.y = Mathf.Lerp(_targetThetaPhi.y, 10f, _dt);
				if (inVehicle(pup))
				{
					_targetThetaPhi.x = Mathf.Lerp(_targetThetaPhi.x, 0f, _dt);
				}
			}
		}
		// The transition runs last so it blends toward this frame's final position and direction.
		applyCameraTransition();
	}

	private bool inVehicle(Puppet pup)
	{
		// Driver counts when it is driving, Vehicle counts when it has a driver, and any other
		// puppet returns false.
		Driver driver = pup as Driver;
		Vehicle vehicle = pup as Vehicle;
		if (driver != null)
		{
			return driver.isDriving();
		}
		return vehicle != null && vehicle.getDriver() != null;
	}

	private void applyInputToLookDirection(ref Vector2 thetaPhi)
	{
		Vector3 cursorDelta = getCursorDelta();
		if (_thisFrameCamMode == CameraMode.ThirdPerson)
		{
			// Third person uses 0.75 times the look sensitivity.
			cursorDelta *= 0.75f;
		}
		// Pitch is clamped to ±70 only when there is input, so limits set elsewhere persist while
		// idle.
		if (Mathf.Abs(cursorDelta.x) > 0.001f || Mathf.Abs(cursorDelta.y) > 0.001f)
		{
			thetaPhi.x += cursorDelta.x;
			thetaPhi.y -= cursorDelta.y;
			thetaPhi.y = Mathf.Clamp(thetaPhi.y, _cameraAngleLimits.x, _cameraAngleLimits.y);
		}
	}

	protected virtual Vector3 getCursorDelta()
	{
		// Look axes are scaled by 4. Without them, a steering wheel past 0.01 drives yaw alone,
		// and otherwise there is no movement.
		if (Mathf.Abs(InputSetup.GetAxis("LookY")) > 0f || Mathf.Abs(InputSetup.GetAxis("LookX")) > 0f)
		{
			return new Vector3(InputSetup.GetAxis("LookX"), InputSetup.GetAxis("LookY"), 0f) * 4f;
		}
		if (Mathf.Abs(InputSetup.getRawAxis("Steering Wheel Axis")) > 0.01f)
		{
			return new Vector3(InputSetup.getExponentialAxis(InputSetup.ExpAxis.steeringWheel), 0f, 0f) * 4f;
		}
		return Vector.Zero;
	}

	private Vector3 findCamPivotOutsideCollider(Vector3 pos, bool isCharacter)
	{
		// Casts down 5 m from 5 m above against vehicle layers, or character layers for
		// characters. With no hit, pos is returned unchanged.
		if (Physics.Raycast(pos + Vector.Up * 5f, Vector.Down, out var hitInfo, 5f, (int)((!isCharacter) ? Layers.Start().AddVehicles() : Layers.Start().AddCharacters())))
		{
			pos = hitInfo.point;
		}
		return pos;
	}

	private float clampCameraDistance(Puppet pup, float desiredDistance)
	{
		Vector2 minMaxCameraDistance = getMinMaxCameraDistance(pup);
		return Mathf.Clamp(desiredDistance, minMaxCameraDistance.x, minMaxCameraDistance.y);
	}

	public Vector2 getMinMaxCameraDistance(Puppet pup)
	{
		// x is the minimum and y the maximum. Characters use the character range and every other
		// puppet uses the bus range.
		return (!(pup as Character != null)) ? Config.data.minMaxBusCamDistance : Config.data.minMaxCharCamDistance;
	}

	public CameraMode getCurrentCameraMode()
	{
		return _thisFrameCamMode;
	}
}
