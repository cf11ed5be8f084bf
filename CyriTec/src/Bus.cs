/*
 * Drives a player bus on top of the shared Vehicle base: each physics step it turns driver input,
 * gear and brake requests into EVP.VehicleController inputs, and it keeps the door, ramp,
 * kneeling, light, ignition and bus-stop state that other systems query and set. postVehicleSetup
 * fetches the rigidbody, registers the bus in the static list and derives door positions, and
 * Update relies on that having run; onStart then records the wheel suspension used by kneeling. A
 * slow repeating update raycasts to the ground to track street, lane and lane margins, which
 * resetToStreet and getClosestStreet build on. An optional articulated rear section, attached
 * through setBendyBusRear, bends a shader-driven center mesh and widens the reported extents.
 */
using GARRETRA;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Implementing both Friend interfaces lets the bus pass itself to
/// GARRETRAFriendSingleton&lt;...&gt;.instance(this) when it shows hints or feeds force-feedback
/// parameters.
/// </summary>
public class Bus : Vehicle, GARRETRAFriendSingleton<HintSequenceSystem>.Friend, GARRETRAFriendSingleton<ForceFeedbackManager>.Friend
{
	public int ID { get; set; }
	//----- static -----
	private static List<Bus> _allBusses = new List<Bus>(4);
	public static IList<Bus> getAllBusses()
	{
		// Callers get a read-only wrapper over the live list, so later additions and removals show
		// through but the list cannot be changed from outside.
		return _allBusses.AsReadOnly();
	}

	protected EVP.VehicleController _car = null;

	//----- interface -----
	public EVP.VehicleController getCarControl() { return _car; }


	private EVP.VehicleAudio _sound = null;

	//----- standard behavior -----
	protected override void onAwake()
	{
		// The creation time starts the one-second grace period in Update during which the bus is
		// never forced kinematic.
		_doorJamScheduled = false;
		_instantiationTime = Time.time;
		_car = this.GetComponent<EVP.VehicleController>();
		_sound = this.GetComponent<EVP.VehicleAudio>();

		base.onAwake();
	}

	protected override void onEnable()
	{
		base.onEnable();

		// Street detection is scheduled here instead of running in Update, so its raycast and
		// spline projection stay off the per-frame path.
		this.InvokeRepeating(this.slowUpdate, 1.0f);
	}

	protected override void onStart()
	{
		base.onStart();

		//Back wheels
		CarAntiRollBar antiRollBarInBendyBusRear = this.getBendyBusRear() != null ? this.getBendyBusRear().GetComponent<CarAntiRollBar>() : null;
		// The order is fixed: entries 0–2 are the right side (front, rear, rear section; the wheels
		// are indexed by WheelIndex) and 3–5 are the left side. kneelingCo applies
		// kneelingFactorRight to the first three entries and kneelingFactorLeft to the last three.
		// Without a bendy rear section, entries 2 and 5 are null.
		_allWheels = new WheelCollider[]{
				this.getCarControl().wheels[1].wheelCollider, //front right
				this.getCarControl().wheels[3].wheelCollider, //rear right
				antiRollBarInBendyBusRear != null ? antiRollBarInBendyBusRear.WheelR : null, //right
				this.getCarControl().wheels[0].wheelCollider, //front left
				this.getCarControl().wheels[2].wheelCollider, //rear left
				antiRollBarInBendyBusRear != null ? antiRollBarInBendyBusRear.WheelL : null}; //left
		// Records the unkneeled suspension distances. kneelingCo always scales these stored
		// values, never the current ones, so kneeling twice does not compound. Slots without a
		// wheel (no rear section) store 0.
		for (int i = 0; i < _allWheels.Length; ++i)
		{
			_initialSuspensionDst[i] = _allWheels[i] != null ? _allWheels[i].suspensionDistance : 0.0f;
		}

		if (Registry.player != null)
		{
			var controller = Registry.player.getCharacterController();
			// The player's character controller must not collide with the bus shell, so collision
			// with every exterior collider is disabled; if the player does not exist yet, only a
			// warning is logged and nothing is retried here.
			foreach (var coll in getExteriorColliders())
			{
				Physics.IgnoreCollision(coll, controller);
			}
		}
		else
		{
			Debug.LogWarning("Player not instantiated yet, cannot ignore collision with Bus!");
		}
	}

	protected override void onDestroy()
	{
		base.onDestroy();
		// The rear section is its own GameObject, so it is destroyed explicitly along with the
		// front.
		if (this.isBendyBus() && this.getBendyBusRear() != null)
		{
			Destroy(this.getBendyBusRear().gameObject);
		}


		_allBusses.Remove(this);
	}

	public bool isKinematic()
	{
		return _rb.isKinematic;
	}

	public override void postVehicleSetup()
	{
		base.postVehicleSetup();

		// Registration happens here, not in onAwake, so a bus appears in getAllBusses only after
		// vehicle setup has completed.
		_allBusses.Add(this);
		_rb = this.GetComponent<Rigidbody>();
		this.getCarControl().centerOfMass = this.centerOfMass;

		_nmo = this.GetComponentInChildren<NavMeshObstacle>();
		if (_nmo == null)
		{
			Debug.LogWarning("Bus has no NavMeshObstacle!", this.gameObject);
		}

		// Ignition runs from 0 to 3. Starting at 0 keeps setEngineRunning(true) ineffective until
		// the state is raised above 1.
		_maxIgnitionState = 3;
		this.setIgnitionState(0);

		BusRampObserver rampObserver = this.GetComponentInChildren<BusRampObserver>();
		if (rampObserver != null)
		{
			// A ramp exists only when a BusRampObserver is found among the children; its transform
			// is the position used by getRampPos and getDoorWithRamp.
			_hasRamp = true;
			_rampTransform = rampObserver.transform;
		}

		//calculate door bottom positions and create interactors for jammed doors
		int colliderCount = 0;
		foreach (var door in _doors)
		{
			// The bottom center starts at the lowest point of the door's combined collider bounds.
			// It is then slid along the bus's right axis until its lateral offset from the bus
			// origin equals getSizeExtentRight, and stored in local space so getDoorBottomPos
			// follows the bus. Example: extent 1.25 and a door bottom 1.05 to the right moves it
			// 0.2 further right.
			Bounds bounds = HelperFunctions.calcCombinedColliderBounds(door.door.gameObject, out colliderCount, -1, false);
			door.doorBottomCenter = bounds.center - Vector.Up * bounds.extents.y;
			door.doorBottomCenter += (this.getSizeExtentRight() - Vector3.Dot(door.doorBottomCenter - _trans.position, _trans.right)) * _trans.right;
			door.doorBottomCenter = _trans.InverseTransformPoint(door.doorBottomCenter);

			Collider[] colliders = door.door.GetComponentsInChildren<Collider>();
			foreach (Collider coll in colliders)
			{
				// Triggers and colliders outside the vehicle-interior layers are skipped. The
				// break after the first copy gives each door at most one interactor.
				if (coll == null || coll.isTrigger || !LayersExtension.AddVehicleInteriors(Layers.Start()).contains(coll.gameObject.layer))
				{
					continue;
				}

				// The clone becomes a trigger on the "Interactible" layer. Only a BoxCollider is
				// enlarged by 10%, e.g. 1.0 x 2.0 x 0.1 becomes 1.1 x 2.2 x 0.11, so it reaches
				// past the solid door. It sits next to the original under the same parent with the
				// same local pose.
				GameObject interactorObj = Instantiate<GameObject>(coll.gameObject);
				interactorObj.layer = LayerMask.NameToLayer("Interactible");
				interactorObj.name = "in_DoorJamInteractor";
				BoxCollider box = interactorObj.GetComponent<BoxCollider>();
				if (box != null)
				{
					box.isTrigger = true;
					box.size = box.size * 1.1f;
				}
				interactorObj.transform.parent = coll.transform.parent;
				interactorObj.transform.localPosition = coll.transform.localPosition;
				interactorObj.transform.localRotation = coll.transform.localRotation;
				interactorObj.transform.localScale = coll.transform.localScale;

				BusDoorJammedInteractor interactor = interactorObj.AddComponent<BusDoorJammedInteractor>();
				// The interactor refers to the door type, not the single door, so acting on it
				// affects every door of that type.
				interactor.affectedDoors = door.type;
				interactor.targetBus = this;
				break;
			}
		}

		_busLightsOn.Clear();
		// Every LightGroup gets an explicit false entry, None included, so the dictionary starts
		// with a key for each group.
		foreach (LightGroup group in (LightGroup[])Enum.GetValues(typeof(LightGroup)))
		{
			_busLightsOn[group] = false;
		}

		if (this.isBendyBus())
		{
			// socketOffset is the socket's signed distance ahead of the extents center along the
			// bus forward; the rear length is half the total length plus that offset. Example:
			// total length 18 and a socket 7 behind the center give 9 + (-7) = 2, which
			// getRearExtremePoint measures back from the socket.
			float socketOffset = Vector3.Dot(this.getForwardDirection(), this.getBendyBusSocket().position - this.getExtentsCenterWorld());
			_bendyBusRearLength = this.getTotalLength() * 0.5f + socketOffset;

			Transform rear = this.getBendyBusRear();
			// The CollisionDelegate is added only when missing, so running setup again does not
			// stack components.
			if (rear != null && rear.GetComponent<CollisionDelegate>() == null)
			{
				rear.gameObject.AddComponent<CollisionDelegate>();
			}
		}
	}

	protected virtual void Update()
	{
		// The minimum brake is chosen by priority: the bus-stop or cashier brake gives full
		// braking; otherwise an idle pedal (|input| < 0.01) on a kneeling bus slower than 0.5 m/s
		// is held fully; otherwise an idle pedal applies the retarder.
		float brakeAmount = 0.0f;

		if (this.getBusstopBrake() || this.getCashierBrake())
		{
			brakeAmount = 1.0f;
		}
		else if (Mathf.Abs(this.getForwardInput()) < 0.01f && this.isKneeling() && HelperFunctions.abs(this.getForwardSpeed()) < 0.5f)
		{
			brakeAmount = 1.0f;
		}
		else if (Mathf.Abs(this.getForwardInput()) < 0.01f)
		{
			// The retarder scales with speed up to a configured km/h value, converted to m/s by
			// dividing by 3.6. Example: with a configured 36 km/h (10 m/s), the default strength
			// 0.35 and 5 m/s, the brake is 0.35 * 0.5 = 0.175; at 10 m/s or more it stays at 0.35.
			brakeAmount = this.retarderStrength * Mathf.Clamp01(Mathf.Abs(this.getForwardSpeed()) / (Config.data.speedForMaxRetarderPower / 3.6f));
		}

		// Reversing while the articulation angle exceeds the warning threshold (60 degrees by
		// default) forces full braking and overrides every case above.
		if (this.isBendyBus() && this.isBendyBusBendWarningOn() && this.getGearInput() == -1)
		{
			brakeAmount = 1.0f;
		}

		this.setMinBrakeAmount(brakeAmount);

		// The center piece shader is updated every frame, even while the bus is kinematic, so the
		// bend follows the rear section.
		this.updateCentralBendyPartMaterial();


		float currVelocity = this.getVelocity().magnitude;
		//force feedback tire roughness effect (impression of ground texture)
		if (this.getDriver() != null)
		{
			float maxDownforceChanged = 0.0f;
			float sgnDownforceChanged = 0.0f;
			// Finds the wheel whose downforce rose the most since the last frame. _prevDownForce
			// has six slots, so this loop assumes at most six wheels. Odd indices give a negative
			// sign. Only increases count: if every downforce fell, the value sent is 0.
			for (int i = 0; i < this.getCarControl().wheelData.Length; ++i)
			{
				float downforce = this.getCarControl().wheelData[i].downforce;
				float downforceChanged = downforce - this._prevDownForce[i];
				if (downforceChanged > maxDownforceChanged)
				{
					maxDownforceChanged = downforceChanged;
					sgnDownforceChanged = i % 2 != 0 ? -1.0f : 1.0f;
				}

				this._prevDownForce[i] = downforce;
			}

			// The steering value is the front wheel's angle as a fraction of the maximum steer
			// angle, e.g. 15 of 30 degrees gives 0.5.
			GARRETRAFriendSingleton<ForceFeedbackManager>.instance(this).updateBusParameters(
				this.isEngineRunning(),
				this.getCarControl().wheelData[0].steerAngle / this.getCarControl().maxSteerAngle,
				maxDownforceChanged * sgnDownforceChanged,
				currVelocity,
				this._sound.getRPM());
		}

		//Disable driving physics when player is away, for performance reasons
		bool forceKinematic = false;
		// For the first second after Awake the bus stays dynamic. After that it is kinematic
		// whenever the player is not driving, or is in cashier mode while the bus moves slower
		// than 0.03 m/s.
		if (_instantiationTime + 1.0f < Time.time)
		{
			forceKinematic = !Registry.player.isDriving() || (Registry.player.inCashierMode() && currVelocity < 0.03f);
		}
		_rb.isKinematic = forceKinematic;

		// When an articulated bus turns kinematic, temporary box colliders stand in for the bent
		// center piece; they are removed when physics resumes. _wasKinematic limits creation to
		// the transition frame.
		if (_rb.isKinematic && !_wasKinematic && this.isBendyBus())
		{
			this.createBendyPartTempColliders();
		}
		else if (!_rb.isKinematic && _bendyPartTempColliders.Count > 0)
		{
			this.clearBendyPartTempColliders();
		}
		_wasKinematic = _rb.isKinematic;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		VehicleData currData;
		if (!getVehicleData(this, out currData))
		{
			Debug.LogError("Cannot update VehicleData, vehicle was not found in _vehicleDatas!", this);
			return;
		}
		// The stored per-vehicle data is replaced with an updated copy; a bus missing from
		// _vehicleDatas logs an error and skips all input mapping below.
		_vehicleDatas[this] = currData.update(this);

		if (this.getBehaviorCount() > 0)
		{
			// Brake is the larger of a pulled-back forward axis and the minimum brake chosen in
			// Update, e.g. input -0.4 with minimum 0.175 gives 0.4. The handbrake stays fully
			// applied while the ramp is not fully retracted.
			_car.brakeInput = Mathf.Clamp01(Mathf.Max(-this.getForwardInput(), this.getMinBrakeAmount()));
			_car.handbrakeInput = this.isRampFullyRetracted() ? this.getTotalHandbrakeInput() : 1f;

			// Near-full brake or handbrake cancels throttle so the two never work against each
			// other.
			if ( _car.brakeInput > 0.99f || _car.handbrakeInput > 0.99f)
			{
				_car.throttleInput = 0.0f;
			}
			else
			{
				// The gear supplies the direction: reverse gear (-1) with full pedal yields
				// throttle -1, and neutral (0) yields none.
				_car.throttleInput = this.getGearInput() * Mathf.Clamp01(this.getForwardInput());
			}

			_car.steerInput = this.getStrafeInput();
		}
		else
		{
			// With no behaviors attached, nothing drives the bus, so it is parked: no throttle,
			// steering or brake, full handbrake.
			_car.throttleInput = 0.0f;
			_car.brakeInput = 0.0f;
			_car.steerInput = 0.0f;
			_car.handbrakeInput = 1.0f;
		}

		//Apply cruise control (cap forward speed)
		if (this.cruiseControlEnabled() && Mathf.Abs(this.getForwardSpeed()) > this.getStreetSpeedLimit() && _car.brakeInput <= 0.0f)
		{
			_car.throttleInput = 0.0f;
			_car.brakeInput = 0.1f;
		}

		//Limit speed while driving backwards
		if (this.getGearInput() < 0 && this.getForwardSpeed() < -30.0f / 3.6f)
		{
			_car.throttleInput = 0.0f;
		}

		this.updateLastRealSteerInput();
	}

	private void slowUpdate()
	{
		this.updateStreetInfo();
	}

	private void updateCentralBendyPartMaterial()
	{
		// Does nothing for a rigid bus or before setBendyBusRear has created the material.
		if (_centerPieceMaterial == null || !this.isBendyBus())
		{
			return;
		}

		// The rear anchor and its tangent and up axes, stored in the rear section's local space by
		// setBendyBusRear, go to world space with the rear's current pose and then into the center
		// piece's local space. The shader can then bend the mesh toward where the rear section is
		// now.
		_centerPieceMaterial.SetFloat("_RelaxationLength", this._centerPieceRelaxationLength);
		_centerPieceMaterial.SetVector("_TargetPos", this._centerPieceRenderer.transform.InverseTransformPoint(this._bendyBusRearTrans.TransformPoint(this._centerPieceRearAnchor)));
		_centerPieceMaterial.SetVector("_TargetTangent", this._centerPieceRenderer.transform.InverseTransformDirection(this._bendyBusRearTrans.TransformDirection(this._centerPieceRearAnchorForward)).normalized);
		_centerPieceMaterial.SetVector("_TargetUp", this._centerPieceRenderer.transform.InverseTransformDirection(this._bendyBusRearTrans.TransformDirection(this._centerPieceRearAnchorUp)).normalized);
		_centerPieceMaterial.SetFloat("_TangentScale", Bus._bendyPartSplineTangentScale);
	}

	private void createBendyPartTempColliders()
	{
		if (!this.isBendyBus())
		{
			return;
		}

		// Clearing first keeps a repeated call from doubling the colliders.
		this.clearBendyPartTempColliders();

		//spline from the center piece start to its anchor on the rear part
		Vector3 endPos = this._bendyBusRearTrans.TransformPoint(this._centerPieceRearAnchor);
		Vector3 endTangent = this._bendyBusRearTrans.TransformDirection(this._centerPieceRearAnchorForward).normalized * Bus._bendyPartSplineTangentScale;
		Vector3 startPos = this._centerPieceRenderer.transform.position;
		Vector3 startTangent = this._centerPieceRenderer.transform.forward * Bus._bendyPartSplineTangentScale;
		// Height is the distance from the center piece origin up to the bus's upper size extent,
		// in bus-local terms.
		float height = this.getSizeExtentUpper() - this._trans.InverseTransformPoint(startPos).y;

		// Four segments on two sides give eight boxes, within the list's initial capacity of 16.
		// The segment ends fall at t = 0, 0.25, 0.5, 0.75 and 1.
		const int segmentCount = 4;
		for (int segment = 1; segment <= segmentCount; ++segment)
		{
			float t0 = Mathf.Clamp01((segment - 1) / (float)segmentCount);
			float t1 = Mathf.Clamp01(segment / (float)segmentCount);

			Vector3 tangent0;
			Vector3 tangent1;
			Vector3 segmentStart = PathInterpolator.cubicHermiteSpline(startPos, startTangent, endPos, endTangent, t0, out tangent0);
			// Crossing world up with the spline tangent gives a horizontal sideways vector at each
			// segment end; the box walls are pushed out along it to the physical right extent and
			// the negated left extent.
			Vector3 sideStart = Vector3.Cross(Vector3.up, tangent0).normalized;
			Vector3 segmentEnd = PathInterpolator.cubicHermiteSpline(startPos, startTangent, endPos, endTangent, t1, out tangent1);
			Vector3 sideEnd = Vector3.Cross(Vector3.up, tangent1).normalized;

			float[] lateralOffsets = { this.getPhysicalSizeExtentRight(), -this.getPhysicalSizeExtentLeft() };
			for (int side = 0; side < 2; ++side)
			{
				Vector3 from = segmentStart + sideStart * lateralOffsets[side];
				Vector3 to = segmentEnd + sideEnd * lateralOffsets[side];
				// Raising both ends by half the height centers each box so that, scaled to full
				// height, it spans from the spline's height up to the roof.
				from.y += 0.5f * height;
				to.y += 0.5f * height;

				GameObject colliderObj = new GameObject("TempBendyPartCollider");
				colliderObj.transform.parent = this._trans;
				colliderObj.layer = LayerMask.NameToLayer("VehicleInterior");
				colliderObj.AddComponent<BoxCollider>();
				colliderObj.transform.position = 0.5f * (from + to);
				// Each box points along its chord; its local scale sets a wall 0.3 thick, full
				// height, and as long as the chord.
				colliderObj.transform.rotation = Quaternion.LookRotation(to - from, Vector.Up);
				colliderObj.transform.localScale = new Vector3(0.3f, height, Vector3.Distance(to, from));
				this._bendyPartTempColliders.Add(colliderObj);
			}
		}
	}

	private void clearBendyPartTempColliders()
	{
		if (this._bendyPartTempColliders.Count <= 0)
		{
			return;
		}

		for (int i = 0; i < this._bendyPartTempColliders.Count; ++i)
		{
			if (this._bendyPartTempColliders[i] != null)
			{
				// Entries are null-checked because a collider object may already have been
				// destroyed by other means.
				Destroy(this._bendyPartTempColliders[i]);
			}
		}
		this._bendyPartTempColliders.Clear();
	}

	private void updateStreetInfo()
	{
		// The street flags are reset first, so a missed raycast leaves the bus marked off-road,
		// not in a lane, and not on an intersection.
		this.setOffRoad(true);
		_insideLane = false;
		_onIntersection = null;

		RaycastHit hit;
		// The ray starts 1 above the bus position and is 5 long, so ground between 1 above and 4
		// below the bus is found.
		bool hasHit = Physics.Raycast(this.getPosition() + Vector.Up, Vector.Down, out hit, 5.0f, (int)LayersExtension.AddGround(Layers.Start()));
		Street street = hasHit ? hit.collider.GetComponentInParent<Street>() : null;
		_onIntersection = hasHit ? hit.collider.GetComponentInParent<Intersection>() : null;
		this.setOffRoad(street == null);
		// _onStreet is overwritten only on a street hit, so after leaving a street, e.g. onto an
		// intersection, the lane data below is still computed against the last street.
		if (street != null)
		{
			_onStreet = street;
		}
		_onRoadlike = street != null || _onIntersection != null;

		if (_onStreet)
		{
			_onStreetCloseNode = _onStreet.getClosestNode(this.getPosition());
			_onStreetDistance = _onStreet.projOntoSpline(this.getPosition(), _onStreetCloseNode);
			_sampledStreetPos = _onStreet.samplePosition(_onStreetDistance);
			_sampledStreetTangent = _onStreet.sampleTangent(_onStreetDistance);
			_sampledStreetBitangent = _onStreet.calcBitangent(_sampledStreetTangent);
			// The bus counts as on the road spline only more than 0.5 from either street end; on a
			// 100-long street that is the range 0.5 to 99.5.
			this.setOnRoadSpline(street != null && _onStreetDistance > 0.5f && _onStreetDistance < _onStreet.getLength() - 0.5f);

			float forwardDot = Vector3.Dot(this.getForwardDirection(), _onStreet.sampleTangent(_onStreetDistance));
			// +1 when the bus faces along the street tangent, -1 when it faces against it; this
			// picks the lane direction used below.
			_onStreetForwardFactor = forwardDot > 0.0f ? 1.0f : -1.0f;
			_laneIndex = _onStreet.getStreetInfoFromPos(this.getPosition(), _onStreetDistance, _onStreetForwardFactor, out _lateralStreetPos, out _lateralLaneDev);
			// Margins are the free space on each side of the bus inside its lane. Example: lane
			// width 3.5, projected half-width 1.25 and deviation 0.2 give left = 1.75 - 1.25 + 0.2
			// = 0.7 and right = 0.7 - 0.4 = 0.3.
			_laneMarginLeft = 0.5f * _onStreet.getLaneWidth() - this.getProjected2DExtent(_sampledStreetBitangent) + _lateralLaneDev;
			_laneMarginRight = _laneMarginLeft - 2.0f * _lateralLaneDev;

			// In the rightmost lane only the left margin has to be positive; in any other valid
			// lane (index >= 0) the smaller margin does.
			if (_laneIndex == _onStreet.getRightMostLane(_onStreetForwardFactor) && _laneMarginLeft > 0.0f)
			{
				_insideLane = true;
			}
			else
			{
				_insideLane = _laneIndex >= 0 && this.getMinLaneMargin() > 0.0f;
			}
		}
		else
		{
			this.setOnRoadSpline(false);
		}
	}

	//----- interface -----
	//steering wheel angle
	private float _visualSteeringWheelAngle = 0.0f;
	public float getVisualSteeringWheelAngle() { return _visualSteeringWheelAngle; }
	public void setVisualSteeringWheelAngle(float angle) { this._visualSteeringWheelAngle = angle; }

	//camera info
	public UnityEngine.Transform busDoorsActionCamTrans = null;
	public UnityEngine.Transform wheelActionCamTrans = null;
	public UnityEngine.Transform firstPersonCameraPos = null;
	public override Vector3 getCameraPivotPosition()
	{
		// Without a first-person anchor the base pivot is used; the pivot direction below is
		// always the bus forward.
		if (this.firstPersonCameraPos == null)
		{
			return base.getCameraPivotPosition();
		}
		else
		{
			Vector3 out_pivotPos = this.firstPersonCameraPos.position;
			return out_pivotPos;
		}
	}
	public override Vector3 getCameraPivotDirection()
	{
		Vector3 out_pivotDir = this.getForwardDirection();
		return out_pivotDir;
	}

	//bendy bus funcs
	public bool isBendyBus()
	{
		// An attached rear transform is what makes a bus articulated; all bendy-bus code checks
		// this first.
		return this._bendyBusRearTrans != null;
	}

	public Transform getBendyBusRear()
	{
		return this._bendyBusRearTrans;
	}

	public void setBendyBusSocket(Transform soecket)
	{
		this._bendyBusSocket = soecket;
	}

	public Transform getBendyBusSocket()
	{
		return this._bendyBusSocket;
	}

	public float getBendyBusRearAngle()
	{
		if (!this.isBendyBus())
		{
			return 0.0f;
		}

		// Signed angle around world up between front and rear forward; 0 when straight, with the
		// sign showing which way the rear is bent.
		return HelperFunctions.signedAngle(this._trans.forward, this._bendyBusRearTrans.forward, Vector.Up);
	}

	public bool isBendyBusBendWarningOn()
	{
		// x is the warning threshold used by Update to block reversing; isBendyBusBendTooMuch
		// compares against y the same way, e.g. 70 degrees is a warning but not too much with
		// defaults 60 and 75.
		return this.bendyBusAngleWarningError.x < HelperFunctions.abs(this.getBendyBusRearAngle());
	}

	public bool isBendyBusBendTooMuch()
	{
		return this.bendyBusAngleWarningError.y < HelperFunctions.abs(this.getBendyBusRearAngle());
	}

	public void setBendyBusRear(Transform rear, MeshRenderer bendyCenterPart, Shader bendyCenterPartShader)
	{
		this._bendyBusRearTrans = rear;
		// The rear's neutral position is stored relative to the front, so setPosition can put it
		// back behind the front after a teleport.
		this._bendyBusRearNeutralRelPos = this.transform.InverseTransformPoint(this._bendyBusRearTrans.position);

		this._bendyBusRear = rear.GetComponent<BendyBusRear>();
		if (this._bendyBusRear != null)
		{
			this._bendyBusRear.setOwningBus(this);
		}
		else
		{
			Debug.LogWarning("Rear part of bendy bus has no BendyBusRear component!", this.gameObject);
		}

		//Add split center mesh for smooth transition
		if (bendyCenterPart != null)
		{
			_centerPieceRenderer = bendyCenterPart;
			MeshFilter mf = bendyCenterPart.GetComponent<MeshFilter>();
			Mesh mesh = mf.sharedMesh;
			Vector3[] vertices = mesh.vertices;
			int[] tris = mesh.triangles;

			//find largest z extent
			this._centerPieceRelaxationLength = -1.0f;
			// The relaxation length is the largest z among vertices used by triangles. The mesh
			// must extend along +z from z = 0, otherwise the result stays at or below 0 and an
			// error is logged.
			for (int i = 0; i < tris.Length; ++i)
			{
				if (this._centerPieceRelaxationLength < vertices[tris[i]].z)
				{
					this._centerPieceRelaxationLength = vertices[tris[i]].z;
				}
			}
			if (this._centerPieceRelaxationLength <= 0.0f)
			{
				Debug.LogError("The center piece of the bendy bus seems to be setup wrongly. It should be aligned along the z axis starting at z=0 and going into plus direction!");
			}

			//calculate anchor position which should be interpolated in shader
			this._centerPieceRearAnchor = this._centerPieceRenderer.transform.TransformPoint(new Vector3(0, 0, this._centerPieceRelaxationLength));
			this._centerPieceRearAnchor = this._bendyBusRearTrans.InverseTransformPoint(this._centerPieceRearAnchor);
			//calculate tangent and up vector axes which should be interpolated in shader
			this._centerPieceRearAnchorForward = this._bendyBusRearTrans.InverseTransformDirection(this._centerPieceRenderer.transform.TransformDirection(new Vector3(0, 0, 1)));
			this._centerPieceRearAnchorUp = this._bendyBusRearTrans.InverseTransformDirection(this._centerPieceRenderer.transform.TransformDirection(new Vector3(0, 1, 0)));

			// A new material is built from the given shader with the renderer's shared material
			// properties copied in, and assigned as the renderer's own material so per-bus values
			// do not change the shared one.
			this._centerPieceMaterial = new Material(bendyCenterPartShader);
			this._centerPieceMaterial.CopyPropertiesFromMaterial(this._centerPieceRenderer.sharedMaterial);
			this._centerPieceRenderer.material = this._centerPieceMaterial; //don't use sharedMaterial, we will change it
			this.updateCentralBendyPartMaterial();
		}
	}

	//doors
	private class BusDoor
	{
		public Transform door = null;
		public TransformInterpolator interpolator;
		/// <summary>
		/// The running move coroutine is kept so a new open or close command can stop it first.
		/// </summary>
		public IEnumerator movingRoutine = null;
		public bool open = false;
		public bool emergencyLeverOn = false;
		public bool jammed = false;
		public bool blocked = false;
		public float lastOpenChangeTime = 0.0f;
		public Vector3 doorBottomCenter = Vector3.zero;
		public Vector3 doorOutwardsDir;
		public DoorType type = DoorType.Front;
	}

	private List<BusDoor> _doors = new List<BusDoor>();
	/// <summary>
	/// Each door move lasts a random time between x and y seconds.
	/// </summary>
	public Vector2 minMaxDoorMoveDuration = new Vector2(1.8f, 2.1f);


	public int getDoorCount()
	{
		return this._doors.Count;
	}

	public DoorType getDoorType(int doorIndex)
	{
		return this._doors[doorIndex].type;
	}

	public int getFirstDoorOfType(DoorType type)
	{
		//return first door occurrence of that type
		for (int i = 0; i < this._doors.Count; ++i)
		{
			if (this._doors[i].type == type)
			{
				return i;
			}
		}
		return -1;
	}

	public bool areDoorsOpen(DoorType type)
	{
		// Only the first door of the type is checked; other doors of that type share the same
		// state when changed through setDoorsOpen.
		BusDoor firstDoor = this._doors.Find(x => x.type == type);
		if (firstDoor != null)
		{
			return firstDoor.open;
		}
		return false;
	}

	public bool areAnyDoorsOpen()
	{
		foreach (var door in this._doors)
		{
			if (door != null && door.open)
			{
				return true;
			}
		}

		return false;
	}

	public bool areAnyDoorsClosed()
	{
		foreach (var door in this._doors)
		{
			if (door != null && !door.open)
			{
				return true;
			}
		}

		return false;
	}

	private List<Transform> _passengerMoveTrees = new List<Transform>();
	public void addPassengerMoveTree(Transform root)
	{
		this._passengerMoveTrees.Add(root);
	}

	public List<Transform> getPassengerMoveTreeRoots()
	{
		return this._passengerMoveTrees;
	}

	public int getClosestDoor(Vector3 pos)
	{
		// Compares squared distances to avoid square roots; returns -1 when no doors are
		// registered.
		float minSqrDist = 0.0f;
		int minIndex = -1;

		for (int i = 0; i < this._doors.Count; ++i)
		{
			var sqrDst = Vector3.SqrMagnitude(this._doors[i].door.position - pos);
			if (minIndex < 0 || sqrDst < minSqrDist)
			{
				minSqrDist = sqrDst;
				minIndex = i;
			}
		}

		return minIndex;
	}

	public int getRandomDoor()
	{
		// Any registered door may be picked, each equally likely; a valid index needs at least one
		// door.
		return UnityEngine.Random.Range(0, this._doors.Count);
	}

	public int getDoorWithRamp()
	{
		if (!this.hasRamp())
		{
			return -1;
		}

		// The ramp door is the door nearest the ramp transform, or -1 when the bus has no ramp.
		return this.getClosestDoor(this.getRampPos());
	}

	public override void soundHorn()
	{
		Messenger<GameObject>.Invoke(MsgEvent.onHornSounded, this.gameObject, this.gameObject);
	}

	public bool isDoorOpen(int doorIndex)
	{
		return this._doors[doorIndex].open;
	}

	public Transform getDoorTransform(int doorIndex)
	{
		return this._doors[doorIndex].door;
	}

	public float getLastDoorOpenChange(int doorIndex)
	{
		return this._doors[doorIndex].lastOpenChangeTime;
	}

	public float getDoorOpenDuration()
	{
		// Reports the lower bound of the random move time; a real move may take up to
		// minMaxDoorMoveDuration.y.
		return minMaxDoorMoveDuration.x;
	}

	public Vector3 getDoorBottomPos(int doorIndex)
	{
		return this._trans.TransformPoint(this._doors[doorIndex].doorBottomCenter);
	}

	public Vector3 getDoorOutwardsDir(int doorIndex)
	{
		return this._trans.TransformDirection(this._doors[doorIndex].doorOutwardsDir);
	}

	public void clearDoorsList()
	{
		this._doors.Clear();
	}

	/// <summary>
	/// Type None is ignored. The closed pose is the door's current local pose; the open pose is
	/// openPos converted into the parent's space, so both are poses relative to the same parent.
	/// </summary>
	public void registerDoor(Transform door, Transform parent, Transform openPos, DoorType type)
	{
		if (type == DoorType.None)
		{
			return;
		}

		BusDoor busDoor = new BusDoor();
		busDoor.door = door;
		busDoor.type = type;
		busDoor.interpolator = new TransformInterpolator(door.localPosition, door.localRotation, parent.InverseTransformPoint(openPos.position), Quaternion.Inverse(parent.rotation) * openPos.rotation);
		// Converting the bus's own right axis into bus space gives local +x, so getDoorOutwardsDir
		// always returns the bus's current right.
		busDoor.doorOutwardsDir = this._trans.InverseTransformDirection(this._trans.right);
		this._doors.Add(busDoor);
	}

	public void setDoorsOpen(bool open, DoorType type)
	{
		if (type == DoorType.None)
		{
			return;
		}

		// Opening doors clears a pending stop request.
		if (open && this.isBusstopSignalOn())
		{
			this.setBusstopSignal(false);
		}

		// A jam scheduled by scheduleDoorJam is applied here, before the close routines start, so
		// moveDoorCo already sees the doors as jammed and stops them midway.
		if (!open)
		{
			Messenger<GameObject>.Invoke(MsgEvent.onPreDoorClosing, this.gameObject, this.gameObject);
			if (this._doorJamScheduled)
			{
				this.setDoorJammed(type, true);
				this._doorJamScheduled = false;
			}
		}

		var doors = this._doors.FindAll(x => x.type == type);
		foreach (var door in doors)
		{
			if (door.movingRoutine != null)
			{
				StopCoroutine(door.movingRoutine);
			}

			door.movingRoutine = this.moveDoorCo(door, open);
			StartCoroutine(door.movingRoutine);
			// The open flag changes at once when motion starts, not when the door finishes moving.
			door.open = open;
			Messenger<GameObject>.Invoke((open ? SoundEvent.onBusDoorOpen : SoundEvent.onBusDoorClose), this.gameObject, door.door.gameObject);
		}
	}

	private IEnumerator moveDoorCo(BusDoor door, bool open)
	{
		float duration = UnityEngine.Random.Range(minMaxDoorMoveDuration.x, minMaxDoorMoveDuration.y);
		float startTime = Time.time;
		door.lastOpenChangeTime = Time.time;
		float targetFactor = open ? 1.0f : 0.0f;
		//jammed or blocked doors stop midway while closing
		float jamStopTime = (door.jammed || door.blocked) && !open ? UnityEngine.Random.Range(0.3f, 0.7f) * duration : -1.0f;

		while (startTime + duration > Time.time)
		{
			yield return new WaitForFixedUpdate();

			// Each fixed step moves the door part way toward the target pose, smoothed over the
			// whole duration.
			door.interpolator.smoothSampleAndApply(targetFactor, door.door, duration);

			if (jamStopTime > 0.0f && Time.time - startTime > jamStopTime)
			{
				// Instead of stopping partway, the doors of this type reopen, starting new
				// routines and setting them back to open.
				this.setDoorsOpen(!open, door.type);
				Messenger<GameObject>.Invoke(SoundEvent.onBusDoorJammed, this.gameObject, door.door.gameObject);
				if (door.blocked)
				{
					Messenger<GameObject>.Invoke(MsgEvent.onDoorBlocked, this.gameObject, this.gameObject);
				}
				yield break;
			}
		}

		// After the loop the door snaps exactly onto its target pose, removing any remaining gap
		// from smoothing.
		door.interpolator.sampleAndApply(targetFactor, door.door);
	}

	public void setDoorUnjammed(DoorType type)
	{
		// Unjamming needs the emergency lever on for that door type; otherwise the call does
		// nothing.
		if (!this.isDoorEmergencyLeverOn(type))
		{
			return;
		}

		this.setDoorJammed(type, false);

		int doorIndex = this.getFirstDoorOfType(type);
		if (doorIndex >= 0 && doorIndex < this._doors.Count)
		{
			Messenger<GameObject>.Invoke(SoundEvent.onBusDoorUnjammed, this.gameObject, this._doors[doorIndex].door.gameObject);
		}
	}

	private void setDoorJammed(DoorType type, bool jammed)
	{
		if (type == DoorType.None)
		{
			return;
		}

		var doors = this._doors.FindAll(x => x.type == type);
		foreach (var door in doors)
		{
			door.jammed = jammed;
		}

		if (jammed)
		{
			Messenger<GameObject>.Invoke(MsgEvent.onDoorStuck, this.gameObject, this.gameObject);
			// Jamming also sends the stuck-door message and shows the door-jam hint sequence;
			// unjamming only clears the flags.
			GARRETRAFriendSingleton<HintSequenceSystem>.instance(this).showSequence<HintSequenceSystem.DoorJammed>();
		}
	}

	public void setDoorEmergencyLeverOn(bool on, DoorType type)
	{
		if (type == DoorType.None)
		{
			return;
		}

		var doors = this._doors.FindAll(x => x.type == type);
		foreach (var door in doors)
		{
			door.emergencyLeverOn = on;
		}
	}

	public bool isAnyDoorEmergencyLeverOn()
	{
		var lockedDoors = this._doors.FindAll(x => x.emergencyLeverOn);
		return lockedDoors.Count > 0;
	}

	/// <summary>
	/// The first door of the type decides; at least one door of that type must be registered for
	/// index 0 to exist.
	/// </summary>
	public bool isDoorEmergencyLeverOn(DoorType type)
	{
		var doors = this._doors.FindAll(x => x.type == type);
		return doors[0].emergencyLeverOn;
	}

	public DoorType getFirstEmergencyOnDoor()
	{
		var door = this._doors.Find(x => x.emergencyLeverOn);
		return door == null ? DoorType.None : door.type;
	}

	private bool _doorJamScheduled = false;
	public void scheduleDoorJam()
	{
		// A jam is scheduled only when no door is already jammed or blocked; it fires on the next
		// setDoorsOpen(false).
		if (!this.areAnyDoorsJammed() && !this.areAnyDoorsBlocked())
		{
			this._doorJamScheduled = true;
		}
	}

	public bool isDoorJammed(int doorIndex)
	{
		return this._doors[doorIndex].jammed;
	}

	public bool areDoorsJammed(DoorType type)
	{
		if (type == DoorType.None)
		{
			return false;
		}

		var doors = this._doors.FindAll(x => x.type == type);
		foreach (var door in doors)
		{
			if (door.jammed)
			{
				return true;
			}
		}

		return false;
	}

	public bool areAnyDoorsJammed()
	{
		foreach (var door in this._doors)
		{
			if (door.jammed)
			{
				return true;
			}
		}

		return false;
	}

	public DoorType getFirstJammedDoorType()
	{
		foreach (var door in this._doors)
		{
			if (door.jammed)
			{
				return door.type;
			}
		}

		return DoorType.None;
	}

	public void setDoorBlocked(DoorType type)
	{
		if (type == DoorType.None)
		{
			return;
		}

		var doors = this._doors.FindAll(x => x.type == type);
		foreach (var door in doors)
		{
			door.blocked = true;
		}
		// Blocking replaces a pending jam, so the next close is stopped by the block alone.
		this._doorJamScheduled = false;
	}

	public void unblockAllDoors()
	{
		foreach (var door in this._doors)
		{
			door.blocked = false;
		}
	}

	public bool areAnyDoorsBlocked()
	{
		foreach (var door in this._doors)
		{
			if (door.blocked)
			{
				return true;
			}
		}

		return false;
	}

	private bool _hasCashier = false;
	private Transform _cashierPos = null;
	public bool hasCashier()
	{
		return this._hasCashier;
	}

	public Vector3 getCashierPos()
	{
		// The cashier getters need setCashierTransform to have run; check hasCashier first.
		return this._cashierPos.position;
	}

	public Vector3 getCashierFwd()
	{
		return this._cashierPos.forward;
	}

	public void setCashierTransform(Transform t)
	{
		this._cashierPos = t;
		this._hasCashier = true;
	}

	public override void setIgnitionState(int state)
	{
		base.setIgnitionState(state);
		// Reaching the top state (the starter position) starts a 0.75-second timer back to one
		// below it, e.g. 3 falls back to 2.
		if (this.getIgnitionState() == this.getIgnitionMaxState())
		{
			this.Invoke(resetIgnitionState, 0.75f);
		}
	}

	private void resetIgnitionState()
	{
		// The drop happens only if the state is still at the maximum, so a change during the delay
		// is kept.
		if (this.getIgnitionState() == this.getIgnitionMaxState())
		{
			this.setIgnitionState(this.getIgnitionMaxState() - 1);
		}
	}

	public override bool isEngineRunning()
	{
		return this.getCarControl().engineRunning;
	}

	public override void setEngineRunning(bool run)
	{
		// The engine can start only at ignition state 2 or above; stopping is always allowed.
		if (run && this.getIgnitionState() <= 1)
		{
			return;
		}
		this.getCarControl().engineRunning = run;
	}

	private bool _busstopBrake = false;
	private bool _cashierBrake = false;
	public void setBusstopBrake(bool enable)
	{
		// The sound event fires only on an actual change, so repeated calls with the same value
		// stay quiet.
		if (this._busstopBrake != enable)
		{
			this._busstopBrake = enable;
			Messenger<GameObject>.Invoke(SoundEvent.onBusstopBrakeTriggered, this.gameObject, this.gameObject);
		}
	}

	public bool getBusstopBrake()
	{
		return this._busstopBrake;
	}

	public void setCashierBrake(bool enable)
	{
		this._cashierBrake = enable;
	}

	public bool getCashierBrake()
	{
		return this._cashierBrake;
	}

	//ramp stuff
	private bool _hasRamp = false;
	private Transform _rampTransform = null;
	private bool _rampRequested = false;
	private bool _rampGoalState = false;
	private float _rampCurrState = 0.0f;
	public bool hasRamp()
	{
		return this._hasRamp;
	}

	public Vector3 getRampPos()
	{
		return this._rampTransform.position;
	}

	public void passengerRequestsRamp()
	{
		// A request is recorded, with its sound and hint, only while the ramp is not already set
		// to extend.
		if (!this._rampGoalState)
		{
			this._rampRequested = true;
			Messenger<GameObject>.Invoke(SoundEvent.onBusRampRequest, this.gameObject, this.gameObject);

			//------ hints ------
			// raise ramp
			GARRETRAFriendSingleton<HintSequenceSystem>.instance(this).showSequence<HintSequenceSystem.Ramp.Extend>();
			//-------------------
		}
	}

	public bool isRampRequestedByPassenger()
	{
		return this._rampRequested;
	}

	public void setRampGoalState(bool extend)
	{
		//state changed?
		if (extend && !this._rampGoalState)
		{
			Messenger<GameObject>.Invoke(SoundEvent.onBusRampExtend, this.gameObject, this.gameObject);
		}
		else if (!extend && this._rampGoalState)
		{
			Messenger<GameObject>.Invoke(SoundEvent.onBusRampRetract, this.gameObject, this.gameObject);
		}

		// Setting the goal to extend satisfies any passenger request, so the flag clears;
		// retracting leaves it unchanged.
		this._rampGoalState = extend;
		if (this._rampGoalState)
		{
			this._rampRequested = false;
		}
	}

	public bool getRampShouldExtend()
	{
		return this._rampGoalState;
	}

	public void setCurrRampState(float extend)
	{
		this._rampCurrState = extend;
	}

	/// <summary>
	/// The ramp counts as retracted below 0.01 and extended above 0.99; FixedUpdate keeps the
	/// handbrake on in every other state.
	/// </summary>
	public bool isRampFullyRetracted()
	{
		return this._rampCurrState < 0.01f;
	}

	public bool isRampFullyExtended()
	{
		return this._rampCurrState > 0.99f;
	}

	private bool _busstopSignal = false;
	public bool isBusstopSignalOn()
	{
		return this._busstopSignal;
	}
	public void setBusstopSignal(bool on)
	{
		// The stop request can only be set while every door is closed, and it sounds once per
		// activation; clearing is always allowed.
		if (on && !this._busstopSignal && !this.areAnyDoorsOpen())
		{
			this._busstopSignal = true;
			Messenger<GameObject>.Invoke(SoundEvent.onBusStopRequest, this.gameObject, this.gameObject);
		}
		else if (!on)
		{
			this._busstopSignal = false;
		}
	}

	private int _airconditioningLevel = 0;
	public int getAirConditioningLevel()
	{
		return this._airconditioningLevel;
	}
	public void setAirConditioningLevel(int level)
	{
		// The level is clamped to +/-5, e.g. 7 becomes 5 and -9 becomes -5; the change message
		// fires even when the value is unchanged.
		this._airconditioningLevel = Mathf.Clamp(level, -this.getMaxAirConditionLevel(), this.getMaxAirConditionLevel());
		Messenger<GameObject>.Invoke(MsgEvent.onAirConditionChanged, this.gameObject, this.gameObject);
	}
	public int getMaxAirConditionLevel()
	{
		return 5;
	}

	private Street _onStreet = null;
	private bool _onRoadlike = false;
	private Intersection _onIntersection = null;
	private float _onStreetDistance = 0.0f;
	private float _onStreetForwardFactor = 1.0f;
	private int _onStreetCloseNode = -1;
	public override Street getOnStreet()
	{
		return this._onStreet;
	}

	public bool isOnRoadlike()
	{
		return this._onRoadlike;
	}

	public Intersection getOnIntersection()
	{
		return this._onIntersection;
	}

	public override float getOnStreetDistance()
	{
		return this._onStreetDistance;
	}

	public override float getOnStreetForwardFactor()
	{
		return this._onStreetForwardFactor;
	}

	public override int getStreetID()
	{
		return GARRETRASingleton<StreetSystem>.inst.getStreetID(this._onStreet);
	}

	//local driving settings
	private Transform _bendyBusRearTrans = null;
	private BendyBusRear _bendyBusRear = null;
	private Vector3 _bendyBusRearNeutralRelPos = Vector.Zero;
	private MeshRenderer _centerPieceRenderer = null;
	private Material _centerPieceMaterial = null;
	private float _centerPieceRelaxationLength = -1.0f;
	private Vector3 _centerPieceRearAnchor = Vector.Zero;
	private Vector3 _centerPieceRearAnchorForward = Vector.Forward;
	private Vector3 _centerPieceRearAnchorUp = Vector.Forward;
	private Transform _bendyBusSocket = null;
	private float _bendyBusRearLength = 0.0f;
	private List<GameObject> _bendyPartTempColliders = new List<GameObject>(16);

	public override float getSizeExtentRight()
	{
		float baseExtent = base.getSizeExtentRight();
		// For an articulated bus the right extent grows to reach the rear section's right corner
		// when it swings past the front's own width; otherwise the base extent is used. The left
		// extent does the same with the left corner.
		return this.isBendyBus() ? Mathf.Max(baseExtent, Vector3.Dot(this.getRearExtremePoint(baseExtent) - this.getPosition(), this._trans.right)) : baseExtent;
	}

	public override float getSizeExtentLeft()
	{
		float baseExtent = base.getSizeExtentLeft();
		return this.isBendyBus() ? Mathf.Max(baseExtent, Vector3.Dot(this.getRearExtremePoint(-baseExtent) - this.getPosition(), -this._trans.right)) : baseExtent;
	}

	public override float getSizeExtentRear()
	{
		float baseExtent = base.getSizeExtentRear();
		// The rear corner on the side the rear is bent toward is measured: a non-negative angle
		// uses the right offset, a negative one the left.
		float relWheelOffset = this.getBendyBusRearAngle() >= 0.0f ? base.getSizeExtentRight() : -base.getSizeExtentLeft();
		return this.isBendyBus() ? Mathf.Max(baseExtent, Vector3.Dot(this.getRearExtremePoint(relWheelOffset) - this.getPosition(), -this._trans.forward)) : baseExtent;
	}

	public float getPhysicalSizeExtentRight()
	{
		return base.getSizeExtentRight();
	}

	public float getPhysicalSizeExtentLeft()
	{
		return base.getSizeExtentLeft();
	}

	public float getPhysicalSizeExtentRear()
	{
		return base.getSizeExtentRear();
	}

	public float getPhysicalSizeExtentFront()
	{
		return base.getSizeExtentFront();
	}

	public override Vector3 getMaxExtentsLocal()
	{
		// For an articulated bus the cached x and z extents are refreshed from the bend-aware
		// getters on every call; y keeps its cached value.
		if (this.isBendyBus())
		{
			this._maxExtentsLocal.x = Mathf.Max(this.getSizeExtentLeft(), this.getSizeExtentRight());
			this._maxExtentsLocal.z = Mathf.Max(this.getSizeExtentFront(), this.getSizeExtentRear());
		}

		return this._maxExtentsLocal;
	}

	public Vector3 getRearExtremePoint(float lateralOffset)
	{
		// The rear's far end lies _bendyBusRearLength behind the socket along the rear's forward,
		// then lateralOffset along the rear's right.
		return this.getBendyBusSocket().position - this.getBendyBusRear().forward * this._bendyBusRearLength + this.getBendyBusRear().right * lateralOffset;
	}

	//position the bus and orient it, reset all physical forces
	public override void setPosition(Vector3 pos, Vector3 forward)
	{
		base.setPosition(pos, forward);

		//reset rear to default position
		if (this.isBendyBus())
		{
			// The rear section goes back to its neutral position behind the front and faces the
			// new forward, so the two parts stay aligned after a teleport.
			this._bendyBusRearTrans.position = this._trans.TransformPoint(this._bendyBusRearNeutralRelPos);
			this._bendyBusRearTrans.forward = forward;

			Rigidbody rearRb = this._bendyBusRearTrans.GetComponent<Rigidbody>();
			if (rearRb != null && !rearRb.isKinematic)
			{
				rearRb.velocity = Vector.Zero;
			}

			BallSocketJoint bsj = this._bendyBusRearTrans.GetComponent<BallSocketJoint>();
			// The double negation uses Unity's bool conversion, so a missing or destroyed joint is
			// skipped.
			if (!!bsj)
			{
				bsj.resetVelocity();
			}
		}
	}

	//local doors
	public enum DoorType
	{
		None,
		Front,
		Mid,
		Rear
	}

	//local lights
	public enum LightGroup
	{
		None,
		Cockpit,
		Passenger,
		Cashier,
		Any,
		Headlights
	}

	public static class LightState
	{
		public const int TakingControlLights = 2;
	}

	//local suspension config
	public float kneelingProcessDuration = 1.5f;
	/// <summary>
	/// kneelingCo multiplies the initial suspension distance by these: the first three wheel slots
	/// use the right factor, the last three the left one.
	/// </summary>
	public float kneelingFactorRight = 0.6f;
	public float kneelingFactorLeft = 1.2f;

	//local driving settings
	public float retarderStrength = 0.35f;
	[TooltipAttribute("Defines the min angle to show a warning and not allow any further backwards driving (x value) and the angle after which the bus is reset automatically to the street (y value).")]
	public Vector2 bendyBusAngleWarningError = new Vector2(60.0f, 75.0f);

	//local variables
	WheelCollider[] _allWheels = new WheelCollider[6];
	float[] _initialSuspensionDst = new float[6];
	
	//constant variable
	private const float _bendyPartSplineTangentScale = 3f;

	/// <summary>
	/// Downforce from the previous frame per wheel slot, compared in Update to find sudden bumps.
	/// </summary>
	float[] _prevDownForce = new float[6];

	float _instantiationTime = 0.0f;

	IEnumerator _kneelingRoutine = null;
	bool _kneeling = false;
	public bool isKneeling() { return this._kneeling; }
	public void setKneelingActive(bool activate)
	{
		//stop previous routine
		if (_kneelingRoutine != null)
		{
			// When a kneeling run is interrupted, the halt or tired sound depends on _kneeling,
			// which the interrupted routine already set to its own target.
			StopCoroutine(_kneelingRoutine);
			Messenger<GameObject>.Invoke((!this.isKneeling() ? SoundEvent.onBusKneelingTired : SoundEvent.onBusKneelingHalt), this.gameObject, this.gameObject);
		}

		_kneelingRoutine = this.kneelingCo(activate);
		StartCoroutine(_kneelingRoutine);
	}
	IEnumerator kneelingCo(bool activate)
	{
		Messenger<GameObject>.Invoke((!activate ? SoundEvent.onBusKneelingRaise : SoundEvent.onBusKneelingStart), this.gameObject, this.gameObject);

		// The flag takes its target value at once, so Update's kneeling hold works while the
		// suspension is still moving.
		this._kneeling = activate;

		float startTime = Time.time;
		using (GARRETRA.TempList<float> startPos = GARRETRA.TempList<float>.acquire())
		{
			for (int i = 0; i < _allWheels.Length; ++i)
			{
				// Start values are the current distances, so an interrupted move continues from
				// wherever the suspension stopped.
				startPos.Add(_allWheels[i] != null ? _allWheels[i].suspensionDistance : 0.0f);
			}
			// Targets come from the recorded initial distances. Example: initial 0.3 with factors
			// 0.6 and 1.2 gives 0.18 on the first three slots and 0.36 on the last three; raising
			// restores 0.3.
			List<float> targetPos = new List<float>(_initialSuspensionDst);
			if (activate)
			{
				float[] factors = {
					this.kneelingFactorRight, this.kneelingFactorRight, this.kneelingFactorRight,
					this.kneelingFactorLeft, this.kneelingFactorLeft, this.kneelingFactorLeft};
				for (int i = 0; i < factors.Length; ++i)
				{
					targetPos[i] *= factors[i];
				}
			}

			while (startTime + this.kneelingProcessDuration > Time.time)
			{
				yield return new WaitForFixedUpdate();

				// Progress is the elapsed share of kneelingProcessDuration, clamped to 0..1 and
				// applied linearly.
				float processFactor = Mathf.Clamp01((Time.time - startTime) / this.kneelingProcessDuration);
				for (int i = 0; i < _allWheels.Length; ++i)
				{
					if (_allWheels[i] != null)
					{
						this._allWheels[i].suspensionDistance = Mathf.Lerp(startPos[i], targetPos[i], processFactor);
					}
				}
			}

			// A final pass sets the exact targets, since the loop can end before progress reaches
			// 1.
			for (int i = 0; i < _allWheels.Length; ++i)
			{
				if (_allWheels[i] != null)
				{
					_allWheels[i].suspensionDistance = targetPos[i];
				}
			}

			Messenger<GameObject>.Invoke((!activate ? SoundEvent.onBusKneelingTired : SoundEvent.onBusKneelingHalt), this.gameObject, this.gameObject);
		}
	}

	Dictionary<LightGroup, bool> _busLightsOn = new Dictionary<LightGroup, bool>();
	public void turnLightsOn(LightGroup group, bool on)
	{
		// None is ignored; any other group, including Any, is stored as its own key.
		if (group == LightGroup.None)
		{
			return;
		}

		this._busLightsOn[group] = on;
	}
	public bool areLightsOn(LightGroup group)
	{
		bool on;
		if (_busLightsOn.TryGetValue(group, out on))
		{
			return on;
		}
		return false;
	}

	public void resetToStreet()
	{
		// The flag blocks a second reset while one is in progress; it clears only when the fade-in
		// ends.
		if (!this._resetting)
		{
			this._resetting = true;
			GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(this.placeBusAfterFade);
			GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 0.5f);
		}
	}
	private void placeBusAfterFade()
	{
		// This callback unregisters itself and registers resettingFinished, so the fade-in end
		// clears the reset flag.
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(this.placeBusAfterFade);
		GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(this.resettingFinished);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 0.5f);

		PlayerController controller = GARRETRASingleton<GameSessionManager>.inst.getIngameController();
		if (controller != null)
		{
			// During a started parcour the bus goes back to the parcour start, and the street
			// placement below is skipped.
			ParcourDriveController parcour = controller.getSelectedFunMission() as ParcourDriveController;
			if (parcour != null && parcour.isStarted())
			{
				//in parcour mode: move bus to parcour start instead of street
				parcour.moveBusAndDriverToStart();
				return;
			}
		}

		//normal mode: place on street
		float forwardFactor;
		float distOnStreet;
		var street = this.getClosestStreet(out distOnStreet, out forwardFactor);
		if (street != null)
		{
			// The bus is placed in the rightmost lane for the chosen travel direction.
			int rightMostLane = street.getRightMostLane(forwardFactor);
			Vector3 bitangent;
			Vector3 pos = street.sampleLanePosition(distOnStreet, rightMostLane, out bitangent);
			Vector3 forward = bitangent * forwardFactor;

			//destroy other vehicles in range, because of collision issues
			var hits = Physics.SphereCastAll(pos + forward * this.getSizeExtentFront(), street.getLaneWidth() * 0.3f, -forward, this.getTotalLength() + 10.0f, (int)LayersExtension.AddVehicles(Layers.Start()));
			foreach (var hit in hits)
			{
				if (hit.transform.GetComponent<Vehicle>() == null)
				{
					continue;
				}

				// Only hits carrying a Vehicle component count; other buses are left in place, all
				// other vehicles are destroyed.
				if (hit.transform.GetComponent<Bus>() == null)
				{
					Destroy(hit.transform.gameObject);
				}
			}

			//put bus on street
			this.setPosition(pos, forward);

			//cancel velocity
			this.GetComponent<Rigidbody>().velocity = Vector.Zero;
			this.GetComponent<Rigidbody>().angularVelocity = Vector.Zero;
		}
	}

	public bool isResetting()
	{
		return this._resetting;
	}

	private void resettingFinished()
	{
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(this.resettingFinished);
		this._resetting = false;
	}

	/// <summary>
	/// Picks the street to reset onto and the direction to face. Sources in order: the active
	/// route's path (demo only), then the street that best matches the heading when on an
	/// intersection, which overrides the demo result, then the globally nearest street node. The
	/// forward factor is 0 when no street is found.
	/// </summary>
	public Street getClosestStreet(out float distanceOnStreet, out float streetForward)
	{
		int nodeIndex = 0;
		Street closestStreet = null;
		float streetForwardTemp = float.NaN;

		//in demo version, prefer the streets along the active route
		distanceOnStreet = 0.0f;
		if (Config.data.isDemoVersion)
		{
			BusRouteRuntime route = Registry.Session.activeRoute;
			if (route != null)
			{
				// The route path is built once, on first use, and kept in a static list shared by
				// all buses.
				if (Bus.curRouteNodes == null)
				{
					Bus.curRouteNodes = new List<NavigationGPS.Node>();

					var stops = new List<SmartBusstop>();
					for (int i = 0; i < route.getStopCount(); ++i)
					{
						stops.Add(route.getStop(i).busstop);
					}
					BusRouteRuntime.createRoutePathAndProcess(stops.ConvertAll(x => (IOnStreetObject)x), 0, delegate (int segmentIndex, List<NavigationGPS.Node> path, float length) {
						Bus.curRouteNodes.AddRange(path);
					});
				}

				//find node of that street which is closest to bus
				float minSqrDist = float.MaxValue;
				foreach (NavigationGPS.Node node in Bus.curRouteNodes)
				{
					//find closest node
					float distance = float.MaxValue;
					// The nearest node is taken over all route nodes by the distance reported from
					// getClosestNode.
					int closestNode = node.street.getClosestNode(this._trans.position, ref distance);

					//found closer node?
					if (closestStreet == null || distance < minSqrDist)
					{
						closestStreet = node.street;
						nodeIndex = closestNode;
						streetForwardTemp = node.forwardFactor;
						minSqrDist = distance;
					}
				}
			}
		}

		StreetSystem streets = GARRETRASingleton<StreetSystem>.inst;

		//on intersection? get street closest to car orientation
		if (this._onIntersection != null)
		{
			Vector3 forwardDir = this.getForwardDirection();
			float maxForwardDot = -1.0f;
			foreach (var streetInfo in this._onIntersection.connectedStreets)
			{
				// A street whose start direction, reversed, points most nearly along the bus
				// forward is chosen, since that street leads out of the intersection ahead of the
				// bus.
				var forwardDot = Vector3.Dot(-streetInfo.streetStartDir, forwardDir);
				if (forwardDot > maxForwardDot)
				{
					closestStreet = streetInfo.street;
					maxForwardDot = forwardDot;
				}
			}

			if (closestStreet != null)
			{
				nodeIndex = closestStreet.getClosestNode(this._trans.position);
			}
		}

		//check if still not got any street (error case)
		if (closestStreet == null && streets != null)
		{
			//find the closest node
			var streetNode = streets.getClosestStreetNode(this._trans.position, false);
			closestStreet = streets.getStreet(streetNode.streetID);
			nodeIndex = streetNode.nodeID;
		}

		//get distance on street
		if (closestStreet != null)
		{
			distanceOnStreet = closestStreet.projOntoSpline(this._trans.position, nodeIndex);

			//prefer the direction towards the next stop of the active route
			BusRouteRuntime route = Registry.Session.activeRoute;
			if (route != null)
			{
				BusRouteRuntime.RouteStop nextStop = route.getNextStop();
				if (nextStop != null && nextStop.busstop != null)
				{
					Street busStopStreet = nextStop.busstop.getOnStreet();
					if (closestStreet == busStopStreet)
					{
						// On the stop's own street, a two-way street is driven toward the stop: a
						// bus at distance 120 with the stop at 80 gets -1, at 50 it gets +1.
						// One-way streets use their fixed direction; on another street the first
						// node of a navigation path to the stop decides.
						streetForwardTemp = !closestStreet.isOneWay() ? (distanceOnStreet > nextStop.busstop.getOnStreetDistance() ? -1.0f : 1.0f) : closestStreet.getOneWayForwardFactor();
					}
					else
					{
						List<NavigationGPS.Node> path = new List<NavigationGPS.Node>();
						float distToDest;
						GARRETRASingleton<NavigationGPS>.inst.calcPath(closestStreet, busStopStreet, ref path, out distToDest);
						if (path.Count > 0)
						{
							streetForwardTemp = path[0].forwardFactor;
						}
					}
				}
			}

			// If no route decided the direction, the bus keeps facing the way it currently points
			// along the tangent, except on one-way streets.
			if (float.IsNaN(streetForwardTemp))
			{
				Vector3 streetTangent = closestStreet.sampleTangent(distanceOnStreet);
				streetForwardTemp = !closestStreet.isOneWay() ? (Vector3.Dot(streetTangent, this._trans.forward) < 0.0f ? -1.0f : 1.0f) : closestStreet.getOneWayForwardFactor();
			}
		}

		// A NaN direction, left only when no street was found, is reported as 0.
		streetForward = float.IsNaN(streetForwardTemp) ? 0.0f : streetForwardTemp;
		return closestStreet;
	}

	public void activateNMO(bool activate)
	{
		this._nmo.enabled = activate;
		// The rear section has its own obstacle, so it is switched together with the front one.
		if (this._bendyBusRear)
		{
			this._bendyBusRear.activateNMO(activate);
		}
	}

	protected void updateLastRealSteerInput()
	{
		// The stored steer value is the front wheel's current angle over the maximum, clamped to
		// -1..1.
		this._lastRealSteerInput = Mathf.Clamp(this._car.wheelData[0].steerAngle / this._car.maxSteerAngle, -1.0f, 1.0f);
	}

	//local rigidbody
	private bool _resetting = false;
	private bool _wasKinematic = false;
	private NavMeshObstacle _nmo = null;

	//camera predictive movement
	private Vector3 _lastCamPivotPos = Vector3.zero;
	private Vector3 _lastCamPivotDir = Vector3.zero;

	/// <summary>
	/// Shared by all buses and built lazily in getClosestStreet; it is filled from the active route
	/// when first needed.
	/// </summary>
	private static List<NavigationGPS.Node> curRouteNodes = null;
}
