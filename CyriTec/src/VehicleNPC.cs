/*
 * Drives a traffic car along street splines. Each step a caller passes a desired speed to
 * followStreet or moveToWaypoint, and that speed is lowered for the player on foot and for
 * vehicles flagged as blocking. It is held at zero during short drive timeouts, then turned into
 * throttle, PID steering and a motor move. Update refreshes sensor data at most once per physics
 * step, and each VehicleNearbyData in _vehiclesNearBy works out forward distance, lane overlap and
 * swept-edge collisions for one neighbour, with a full re-evaluation only at staggered intervals.
 * The car runs kinematically while grounded with nothing very close, and goes to physics through
 * makeDynamic otherwise, with a delayed call switching it back. The max speed, yield state and
 * lane offset setters only hold for the fixed step in which they were set, and stuck cars are
 * destroyed after a grace period.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GARRETRA;


/// <summary>
/// Implements the friend interface of GARRETRAFriendSingleton&lt;PlayerObserver&gt;, which lets
/// instance&lt;VehicleNPC&gt;(this) reach the PlayerObserver for recent-collision and bus-stop
/// queries below.
/// </summary>
public class VehicleNPC : Vehicle, GARRETRAFriendSingleton<PlayerObserver>.Friend {
    /// <summary>
    /// Speed below which the car counts as stopped for queueing, timeouts, throttle and steering.
    /// </summary>
    public const float zeroSpeed = 0.5f;
    public const float maxSpeedEver = 25;

    /// <summary>
    /// Seconds a car must have been waiting on a stalled queue before it may honk.
    /// </summary>
    private const float maxPatienceBeforeHonk = 1f;
    /// <summary>
    /// Maximum number of limiting vehicles walked along a queue when deciding whether to honk.
    /// </summary>
    private const int honkAtQueueLength = 10;
    /// <summary>
    /// Upper end of the usual random drive timeout; a queue head in a longer timeout makes the cars
    /// behind it eligible to honk.
    /// </summary>
    private const float _maxShortDriveTimeout = 0.75f;

    [SerializeField]
    [Tooltip("Influences the (speed dependent) safety distance the car will try to maintain. Default is 1." +
     "Lower makes more agressive, but too low values will make the cars bump into eachother!")]
    private float safetyDistanceFactor = 1;
    /// <summary>
    /// Scales the street speed limit that getCurrMaxSpeed returns when no per-step cap is set.
    /// </summary>
    public float maxSpeedFactor = 1;
    
    /// <summary>
    /// Index into the StreetSystem, -1 until findOnStreetPos has run.
    /// </summary>
    private int _streetID = -1;
    /// <summary>
    /// Street seen at the last onStreetIDChanged call; a difference makes updateSplineInfo fire
    /// that hook.
    /// </summary>
    private int _oldStreetID = -1;
    /// <summary>
    /// Spline node near the target distance, moved at most one node per setNewTargetDistance call.
    /// </summary>
    private int _nodeID = -1;
    /// <summary>
    /// Distance along the street spline of the current target point, clamped to [0, street length].
    /// </summary>
    private float _targetDistOnStreet;
    /// <summary>
    /// Velocity measured from position deltas in applySteeringControls; getVelocity reports it
    /// while kinematic, and makeDynamic hands it to the rigidbody.
    /// </summary>
    private Vector3 _kinematicVel = Vector.Zero;
    /// <summary>
    /// Time until which FixedUpdate damps upward rigidbody velocity after a switch to physics.
    /// </summary>
    private float dampenRisingVelUnitl = -1;
    /// <summary>
    /// Time since the car has been clearly off the ground, or -1 while grounded or close to the
    /// ground.
    /// </summary>
    private float _notGroundedSince = -1;
    private Vector3 _prevPos = Vector.Zero;
    private VehicleNPCMotor _motor;
    private VehicleNPCAudio _audio;
    
    /// <summary>
    /// Smoothed speed that throttle and motor aim for.
    /// </summary>
    private Smoother.Value<float> _targetSpeed;
    /// <summary>
    /// Per-step speed cap and the fixed time it was set; it expires when the next fixed step
    /// begins.
    /// </summary>
    private float _currMaxSpeed;
    private float _maxSpeedSetAt = -1;
    /// <summary>
    /// Per-step lateral lane offset and its fixed time; it expires like the speed cap.
    /// </summary>
    private float _currLaneCenterOffset;
    private float _laneCenterOffsetSetAt = -1;
    /// <summary>
    /// Smoothed direction the car steers toward; its component along the strafe axis is the
    /// steering error.
    /// </summary>
    private Smoother.Value<Vector3> _steeringDir;
    private Smoother.Value<float> _smoothSteer;

    /// <summary>
    /// Turns the lateral error between steering direction and heading into strafe input.
    /// </summary>
    private PIDController _steerController = new PIDController(
        pp: 1.75f,
        ii: 0.15f,
        dd: 0.45f,
        maxIntegral: 0.5f);

    /// <summary>
    /// Set by adaptSpeed when a blocking vehicle forces speed to zero; it stops
    /// adaptSpeedDueToTraffic from scanning further vehicles.
    /// </summary>
    private bool _performingFullStop;
    /// <summary>
    /// Nearby vehicle that lowered the desired speed most in the last moveToWaypoint call, or null.
    /// </summary>
    private Vehicle _limitingVehicle;
    private Vehicle _yieldingForVehicle;
    /// <summary>
    /// Time at which waiting with honking possible began, or -1 when not waiting.
    /// </summary>
    private float _waitingForDreamerSince = -1;
    /// <summary>
    /// Seconds of drive timeout left; it only counts down while the car would otherwise want to
    /// move.
    /// </summary>
    private float _driveTimeoutLeft;
    private bool _driveTimeoutWithWarningLights;

    /// <summary>
    /// Time of the next full sensor update; negative before the first one.
    /// </summary>
    private float _nextSensoryUpdate = -1;
    
    private YieldState _yieldState = YieldState.Drive;
    /// <summary>
    /// Fixed time of the last accepted setYieldState, so only the first call within a step takes
    /// effect.
    /// </summary>
    private float _yieldStateSetAt = -1;
    
    /// <summary>
    /// Vehicles in sensor range with their per-pair evaluation; destroyed keys are pruned in
    /// updateSensoryData.
    /// </summary>
    protected Dictionary<Vehicle, VehicleNearbyData> _vehiclesNearBy = new Dictionary<Vehicle, VehicleNearbyData>(32);


    /// <summary>
    /// Start of a detected deadlock, or -1; while grounded it drives the despawn timer.
    /// </summary>
    private float _deadLockedSince = -1;
    /// <summary>
    /// Start of a near-standstill, or -1; used by isDeadlocked.
    /// </summary>
    private float _slowMovingSince = -1;
    /// <summary>
    /// Chain of limiting vehicles found by the last isDeadlocked walk, ending with this car when a
    /// loop closed.
    /// </summary>
    private List<Vehicle> _limitingVehicleLoop = new List<Vehicle>(50);

    /// <summary>
    /// Static, so the last honk of any NPC lowers the honk chance of all of them.
    /// </summary>
    private static float _lastHonkTime = -10;
    /// <summary>
    /// Set in FixedUpdate and consumed in Update, so sensors update at most once per physics step.
    /// </summary>
    private bool _fixedUpdateCalled;

    /// <summary>
    /// Adding a vehicle that is already tracked is ignored, so onNearbyVehicleAdded fires once per
    /// vehicle.
    /// </summary>
    public void addNearbyVehicle(Vehicle veh) {
        if(!_vehiclesNearBy.ContainsKey(veh)) {
            _vehiclesNearBy[veh] = new VehicleNearbyData(veh);
            onNearbyVehicleAdded(veh);
        }
    }

    /// <summary>
    /// The hook only runs when the vehicle was actually tracked.
    /// </summary>
    public void removeNearbyVehicle(Vehicle veh) {
        if(_vehiclesNearBy.Remove(veh)) {
            onNearbyVehicleRemoved(veh);
        }
    }

    /// <summary>
    /// A kinematic rigidbody does not carry the motion here, so the position-derived velocity is
    /// returned instead.
    /// </summary>
    public override Vector3 getVelocity() {
        return _rb.isKinematic ? _kinematicVel : base.getVelocity();
    }

    /// <summary>
    /// Within one fixed step callers can only lower the cap, because each call keeps the minimum of
    /// its value and the current cap: calls with 12 and then 8 leave 8, and a later 15 still leaves
    /// 8.
    /// </summary>
    public void setCurrMaxSpeed(float maxSpeed) {
        _currMaxSpeed = Mathf.Min(maxSpeed, getCurrMaxSpeed());
        _maxSpeedSetAt = Time.fixedTime;
    }

    /// <summary>
    /// After the step in which a cap was set, this falls back to the street limit times
    /// maxSpeedFactor, e.g. 14 * 0.9 = 12.6.
    /// </summary>
    public float getCurrMaxSpeed() {
        return Time.fixedTime > _maxSpeedSetAt ? getStreetSpeedLimit() * maxSpeedFactor : _currMaxSpeed;
    }

    /// <summary>
    /// Only the first call per fixed step is kept, so the first caller in a step decides both the
    /// state and the vehicle yielded for.
    /// </summary>
    public void setYieldState(YieldState state, Vehicle veh = null) {
        float currTime = Time.fixedTime;
        if(currTime > _yieldStateSetAt) {
            _yieldState = state;
            _yieldingForVehicle = veh;
            _yieldStateSetAt = currTime;
        }
    }

    public YieldState getYieldState() {
        return _yieldState;
    }

    /// <summary>
    /// True while more than the threshold of timeout remains, or while this car is waiting with
    /// honking possible.
    /// </summary>
    public bool inDriveTimeoutOrWaitingForDreamer(float driveTimeOutThreshold = 0) {
        return _driveTimeoutLeft > driveTimeOutThreshold || _waitingForDreamerSince > 0;
    }

    public bool inWarningLightTimeout() {
        return _driveTimeoutLeft > 0 && _driveTimeoutWithWarningLights;
    }

    /// <summary>
    /// Unlike the speed cap, the first offset set in a step wins unless force is passed.
    /// </summary>
    public void setCurrLaneCenterOffset(float offset, bool force = false) {
        if(!force && Time.fixedTime <= _laneCenterOffsetSetAt) {
            return;
        }
        _currLaneCenterOffset = offset;
        _laneCenterOffsetSetAt = Time.fixedTime;
    }

    /// <summary>
    /// Reads as 0 from the next fixed step on, so the offset must be renewed every step.
    /// </summary>
    public float getCurrLaneCenterOffset() {
        return Time.fixedTime > _laneCenterOffsetSetAt ? 0 : _currLaneCenterOffset;
    }

    /// <summary>
    /// After a teleport, steering is snapped to the new heading and the street position is searched
    /// again.
    /// </summary>
    public override void setPosition(Vector3 pos, Vector3 forward) {
        base.setPosition(pos, forward);
        setSteeringDir(getForwardDirection(), true);
        findOnStreetPos(null);
    }

    /// <summary>
    /// Without forceStreet, the closest street node decides both street and node; with it, only the
    /// node on that street is searched. The front-bottom point is then projected onto the spline to
    /// get the target distance.
    /// </summary>
    public void findOnStreetPos(Street forceStreet = null) {
        if(GARRETRASingleton<StreetSystem>.inst == null) {
            return;
        }

        if(forceStreet == null) {
            StreetNode node = GARRETRASingleton<StreetSystem>.inst.getClosestStreetNode(_trans.position, true);
            _streetID = node.streetID;
            _nodeID = node.nodeID;
        } else {
            _streetID = GARRETRASingleton<StreetSystem>.inst.getStreetID(forceStreet);
            _nodeID = forceStreet.getClosestNode(_trans.position);
        }

        _targetDistOnStreet = GARRETRASingleton<StreetSystem>.inst.getStreet(_streetID).projOntoSpline(getFrontCenterBottom(), _nodeID);
        setNewTargetDistance(_targetDistOnStreet);
    }

    /// <summary>
    /// Clamps the distance to the street and moves the node index at most one node in the direction
    /// of the change, so a large jump needs several calls before the node catches up.
    /// </summary>
    public void setNewTargetDistance(float dst) {
        bool increased = dst >= _targetDistOnStreet;
        Street onStreet = GARRETRASingleton<StreetSystem>.inst.getStreet(_streetID);
        _targetDistOnStreet = Mathf.Clamp(dst, 0, onStreet.getLength());

        if(increased && onStreet.getNodeDistance(onStreet.clampNode(_nodeID+1)) < _targetDistOnStreet) {
            _nodeID = onStreet.clampNode(_nodeID + 1);
        } else if(!increased && onStreet.getNodeDistance(onStreet.clampNode(_nodeID - 1)) > _targetDistOnStreet) {
            _nodeID = onStreet.clampNode(_nodeID - 1);
        }

        // Spline samples at the new distance go to updateSplineInfo, which also fires
        // onStreetIDChanged after a street change.
        Vector3 streetPos = getOnStreet().samplePosition(_targetDistOnStreet);
        Vector3 streetTangent = getOnStreet().sampleTangent(_targetDistOnStreet);
        Vector3 streetBitangent = getOnStreet().calcBitangent(streetTangent);
        updateSplineInfo(streetPos, streetTangent, streetBitangent);
    }

    /// <summary>
    /// Negative street or lane ids leave the current ones unchanged.
    /// </summary>
    public void updateSplineInfo(Vector3 streetPos, Vector3 streetTangent, Vector3 streetBitangent, int streetID = -1, int laneID = -1) {
        _sampledStreetPos = streetPos;
        _sampledStreetTangent = streetTangent;
        _sampledStreetBitangent = streetBitangent;

        if(streetID >= 0) {
            _streetID = streetID;
        }
        if(laneID >= 0) {
            _laneIndex = laneID;
        }

        if(_streetID != _oldStreetID) {
            onStreetIDChanged();
        }
    }
    
    /// <summary>
    /// The lateral deviation is the signed offset from the lane centre along the bitangent, flipped
    /// by driving direction. With lane width 3.5, projected extent 1 and deviation 0.3, the left
    /// margin is 1.75 - 1 + 0.3 = 1.05 and the right is 1.05 - 0.6 = 0.45; both must be positive to
    /// count as inside.
    /// </summary>
    private void updateLaneDeviation() {
        _lateralLaneDev = Vector3.Dot(getPosition() - sampleLanePosition(), _sampledStreetBitangent) * getOnStreetForwardFactor();
        _laneMarginLeft = 0.5f * GARRETRASingleton<StreetSystem>.inst.getStreet(_streetID).getLaneWidth() - getProjected2DExtent(_sampledStreetBitangent) + _lateralLaneDev;
        _laneMarginRight = _laneMarginLeft - 2f*_lateralLaneDev;
        _insideLane = getMinLaneMargin() > 0f;
    }

    public override float getOnStreetDistance() {
        return _targetDistOnStreet;
    }

    /// <summary>
    /// Returns -1 when off the spline or without a street; otherwise the distance still ahead in
    /// the driving direction.
    /// </summary>
    public float getRemainingStreetDistance() {
        if(!isOnRoadSpline() || _streetID < 0) {
            return -1;
        }
        return isDrivingStreetForward() ? getStreetLength() - _targetDistOnStreet : _targetDistOnStreet;
    }

    public Vector3 sampleStreetPosition() {
        return _sampledStreetPos;
    }
    
    /// <summary>
    /// On the spline, the street centre is shifted by the lane's offset along the bitangent.
    /// </summary>
    public Vector3 sampleLanePosition() {
        return isOnRoadSpline()
            ? _sampledStreetPos + getOnStreet().getLaneOffset(_laneIndex) * _sampledStreetBitangent
            : _sampledStreetPos;
    }

    /// <summary>
    /// Changing lane clears the cached free-lane flags in this car's VehicleData, so both read as
    /// blocked until they are set true again.
    /// </summary>
    public void setLaneIndex(int lane) {
        _laneIndex = lane;
        //reset collision detection
        VehicleData ownerData;
        if(_vehicleDatas.TryGetValue(this, out ownerData)) {
            ownerData.tmpNpcRightLaneFree = ownerData.tmpNpcLeftLaneFree = false;
            _vehicleDatas[this] = ownerData;
        }
    }

    public float getStreetLength() {
        return GARRETRASingleton<StreetSystem>.inst.getStreet(_streetID).getLength();
    }

    public override Street getOnStreet() {
        return GARRETRASingleton<StreetSystem>.inst.getStreet(_streetID);
    }

    public override int getStreetID() {
        return _streetID;
    }

    /// <summary>
    /// Lane order depends on the direction of travel, so the forward factor picks which end is
    /// rightmost.
    /// </summary>
    public int getRightmostLaneIndex() {
        return getOnStreet().getRightMostLane(getOnStreetForwardFactor());
    }
    
    public int getLeftmostLaneIndex() {
        return getOnStreet().getLeftMostLane(getOnStreetForwardFactor());
    }

    public bool isOnValidDirectionLane() {
        return getLaneIndex().isWithinRange(getLeftmostLaneIndex(), getRightmostLaneIndex());
    }

    /// <summary>
    /// Smoothed calls blend exponentially with factor 0.15; unsmoothed calls set the value at once.
    /// </summary>
    public void setTargetSpeed(float speed, bool smoothed = true) {
        if(smoothed) {
            Smoother.exponential(ref _targetSpeed, speed, 0.15f);
        } else {
            _targetSpeed.setValue(speed);
        }
    }

    public float getTargetSpeed() {
        return _targetSpeed;
    }

    public Vehicle getLimitingVehicle() {
        return _limitingVehicle;
    }

    /// <summary>
    /// Returns -1 when there is no limiting vehicle or it is no longer tracked; otherwise its
    /// forward distance from the last sensor update.
    /// </summary>
    public float getLimitingVehicleDist() {
        if (_limitingVehicle == null) {
            return -1;
        }
        VehicleNearbyData data;
        if (!_vehiclesNearBy.TryGetValue(_limitingVehicle, out data)) {
            return -1;
        }
        return data.fwdDist;
    }

    public Vehicle getYieldingForVehicle() {
        return _yieldingForVehicle;
    }

    /// <summary>
    /// Reads the flags that VehicleNearbyData.setLeftRightLanesBlocked clears; the dictionary
    /// indexer throws if this car has no entry.
    /// </summary>
    public bool hasLeftLaneFree() {
        return _vehicleDatas[this].tmpNpcLeftLaneFree;
    }

    public bool hasRightLaneFree() {
        return _vehicleDatas[this].tmpNpcRightLaneFree;
    }
    
    /// <summary>
    /// Factor 0.2 lets the direction turn over several calls; immediate mode is used at start and
    /// after teleports.
    /// </summary>
    public void setSteeringDir(Vector3 forward, bool immediately = false) {
        if(immediately) {
            _steeringDir.setValue(forward);
        } else {
            Smoother.exponential(ref _steeringDir, forward, 0.2f);
        }
    }

    public Vector3 getSteeringDir() {
        return _steeringDir.curr;
    }

    /// <summary>
    /// Switches to physics, carrying over the measured kinematic velocity and enabling the wheel
    /// colliders. Any pending return to kinematic is cancelled and rescheduled after duration
    /// seconds; a negative duration leaves the car dynamic until a later call schedules the return.
    /// </summary>
    public void makeDynamic(float duration = 1) {
        if (_rb.isKinematic) {
            _rb.isKinematic = false;
            _rb.velocity = _kinematicVel;
            foreach(var w in wheels) {
                w.wheelCollider.enabled = true;
            }
            dampenRisingVelUnitl = Time.time + 0.1f;
        }
        CancelInvoke(makeKinematicIfAllowed);
        if(duration >= 0) {
            Invoke(makeKinematicIfAllowed, duration);
        }
    }

    /// <summary>
    /// While not grounded, the car stays dynamic and retries in 0.1 s. The ungrounded timer only
    /// starts when the car is also not close to the ground, and being close clears it. A grounded
    /// car next to a very close vehicle stays dynamic for another second; otherwise its height is
    /// updated by the motor and the wheel colliders are turned off.
    /// </summary>
    public void makeKinematicIfAllowed() {
        if (!_rb.isKinematic) {
            // Velocity is saved first so that applySteeringControls and a later makeDynamic
            // continue from it.
            _kinematicVel = getVelocity();

            bool isGrounded;
            bool closeToGround;
            checkGroundedState(out closeToGround, out isGrounded);
            if(!isGrounded) {
                if(!closeToGround) {
                    if(_notGroundedSince < 0f) {
                        _notGroundedSince = Time.time;
                    }
                } else {
                    _notGroundedSince = -1;
                }
                makeDynamic(0.1f);
                return;
            }
            _notGroundedSince = -1;

            VehicleData ownerData;
            if(getVehicleData(this, out ownerData)) {
                foreach(var otherVehicle in _vehiclesNearBy) {
                    if(otherVehicle.Key == null) {
                        continue;
                    }
                    VehicleData otherData;
                    if(getVehicleData(otherVehicle.Key, out otherData) && vehicleVeryClose(ownerData, otherData)) {
                        makeDynamic();
                        return;
                    }
                }
            } else {
                // Without its own data the proximity check is skipped and the switch goes ahead.
                Debug.LogWarning("Cannot perform makeDynamic check, vehicle was not found in _vehicleDatas!", this);
            }

            if(_motor) {
                _motor.updateYPos();
            }
            
            _rb.isKinematic = true;
            foreach(var w in wheels) {
                w.wheelCollider.enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Replaces any running timeout rather than extending it.
    /// </summary>
    public void goIntoDriveTimeout(float duration, bool warningLights = false) {
        _driveTimeoutLeft = duration;
        _driveTimeoutWithWarningLights = warningLights;
    }

    /// <summary>
    /// NPCs start kinematic; onStart then calls makeDynamic, so they first settle under physics for
    /// a second.
    /// </summary>
    protected override void onAwake() {
        base.onAwake();
        _rb.isKinematic = true;
        _prevPos = getPosition();
        _motor = GetComponent<VehicleNPCMotor>();
        _audio = GetComponent<VehicleNPCAudio>();
        _vehiclesNearBy = new Dictionary<Vehicle, VehicleNearbyData>();
        _notGroundedSince = -1;
        _steeringDir = new Smoother.Value<Vector3>(_trans.forward, false);
    }

    protected override void onStart() {
        // If an audio component from the EVP namespace is present, only a warning is logged;
        // otherwise any controller from that namespace is destroyed.
        if(GetComponent<EVP.VehicleAudio>()) {
            Debug.LogWarning("VehicleNPC is still using the EdyVehiclePlugin!");
        } else {
            EVP.VehicleController eap = GetComponent<EVP.VehicleController>();
            if(eap != null) {
                GameObject.Destroy(eap);
            }
        }
        _smoothSteer = new Smoother.Value<float>(0);

        // Steering is snapped to the current heading and the car is placed on its street before
        // lights, gear and engine are set.
        setSteeringDir(getForwardDirection(), true);
        findOnStreetPos(null);
        setPermaHandbrakeInput(0);
        setGear(Gears.D);
        setVehicleLightState((int)LightStates.LIGHTS_STREET_LMB);
        setIndicator((int)Indicator.NoIndicator);
        setEngineRunning(true);
        setWarningLightsOn(false);
        makeDynamic();
    }

    protected override void onEnable() {
        InvokeRepeating(lodUpdate, 0.5f);
    }

    /// <summary>
    /// Removal hooks run for every tracked vehicle before the set is cleared, keeping them paired
    /// with the add hooks.
    /// </summary>
    protected override void onDisable() {
        if(_vehiclesNearBy != null) {
            foreach(var veh in _vehiclesNearBy.Keys) {
                onNearbyVehicleRemoved(veh);
            }
            _vehiclesNearBy.Clear();
        }
    }

    public override void soundHorn() {
        _audio.honk();
        // Stored for all NPCs; moveToWaypoint uses it in its honk probability.
        _lastHonkTime = Time.time;
    }

    /// <summary>
    /// The sphere is magenta while dynamic and cyan while kinematic. Lines of length fwdDist point
    /// to vehicles ahead on the lane or blocking: red for blocking, yellow for the limiting
    /// vehicle, cyan otherwise.
    /// </summary>
    protected override void OnDrawGizmos() {
        base.OnDrawGizmos();
        if(!Application.isPlaying) {
            return;
        }
        if(!_rb.isKinematic) {
            Gizmos.color = new Color(1, 0, 1, 0.1f);
        } else {
            Gizmos.color = new Color(0, 1, 1, 0.1f);
        }
        Gizmos.DrawSphere(getPosition(), getExtentsXzRadius());
        Gizmos.DrawLine(getPosition(), getPosition() + 10*getSteeringDir());

        if(_vehiclesNearBy != null && _vehiclesNearBy.Count > 0) {
            Vector3 refPos = getFrontCenterBottom();
            foreach(var vehData in _vehiclesNearBy) {
                if(vehData.Key == null || vehData.Value == null) {
                    continue;
                }
                if(vehData.Value.isAheadOnMyLane || vehData.Value.isBlockingMyWay) {
                    Gizmos.color = vehData.Value.isBlockingMyWay 
                        ? Color.red
                        : vehData.Key == getLimitingVehicle() ? Color.yellow : Color.cyan;
                    Vector3 dirToOther = (vehData.Key.getPosition() - refPos).normalized;
                    Gizmos.DrawLine(refPos, refPos + dirToOther * vehData.Value.fwdDist);
                }
            }
        }
    }

    /// <summary>
    /// An override must keep updating _oldStreetID, or the hook fires on every updateSplineInfo
    /// call.
    /// </summary>
    protected virtual void onStreetIDChanged() {  
        _oldStreetID = _streetID;
    }

    /// <summary>
    /// The player counts only when on foot. Distance is measured along the steering direction from
    /// a point 1 behind the front. Within 0 to 15 ahead, the allowed lateral gap shrinks from half
    /// of (3 + width) at 2 ahead to 0 at 17. With width 2 this is 2.5 at 2 ahead and 1.25 at 9.5
    /// ahead, and a player inside that gap forces speed 0.
    /// </summary>
    public void adaptSpeedDueToPlayerChar(ref float desiredSpeed) {
        if(Registry.player != null && !Registry.player.isDriving()) {
            Vector3 dirToPlayer = Registry.player.getPosition() - (getFrontCenterBottom() - getForwardDirection()*1f);
            Vector3 steeringDir = getSteeringDir();
            float distToPlayer = Vector3.Dot(dirToPlayer, steeringDir);
            if(distToPlayer < 15f && distToPlayer > 0) {
                Vector3 lateralDirToPlayer = dirToPlayer - steeringDir * distToPlayer;
                float localCriticalDist = 3 + getTotalWidth();
                float maxDist = Mathf.Lerp(localCriticalDist * 0.5f, 0, Mathf.Clamp01((distToPlayer - 2f) / 15f));
                if(maxDist >= lateralDirToPlayer.magnitude) {
                    desiredSpeed = 0;
                }
            }

            // The player's position in the car's local frame is tested against the car's extents;
            // if inside, the player is pushed out sideways on the side of the car it already sits
            // on.
            Vector3 relPosPlayer = _trans.InverseTransformPoint(Registry.player.getPosition());
            if(relPosPlayer.x < getSizeExtentRight() && relPosPlayer.x > -getSizeExtentLeft()
                && relPosPlayer.z < getSizeExtentFront() && relPosPlayer.z > -getSizeExtentRear()) {
                //sits exactly in the position where the vehicle will go, so move it to the side..
                if(relPosPlayer.x > 0) {
                    relPosPlayer.x += (getSizeExtentRight() + 0.5f);
                } else {
                    relPosPlayer.x -= (getSizeExtentLeft() - 0.5f);
                }
                Registry.player.setPosition(_trans.TransformPoint(relPosPlayer));
            }
        }
    }

    /// <summary>
    /// Each vehicle flagged isBlockingMyWay gives a candidate speed from adaptSpeed, starting from
    /// the original desired speed; the lowest candidate wins and its vehicle is returned. Scanning
    /// stops as soon as one candidate forces a full stop.
    /// </summary>
    public Vehicle adaptSpeedDueToTraffic(ref float desiredSpeed) {
        float originalFwdSpeed = getForwardSpeed();
        float origSpeedSqr = originalFwdSpeed.squared();
        float originalDesiredSpeed = desiredSpeed;
        Vector3 steeringDir = getForwardDirection();
        Vehicle limitingVehicle = null;

        foreach(var kvp in _vehiclesNearBy) {
            Vehicle otherVehicle = kvp.Key;
            VehicleNearbyData nearByData = kvp.Value;
            if(otherVehicle == null || nearByData == null) {
                continue;
            }

            VehicleNPC otherVehNPC = otherVehicle as VehicleNPC;
            // Extra slack of 10 applies only to vehicles that are not NPCs, when the
            // PlayerObserver reports a recent collision and both vehicles face roughly the same
            // way.
            float slackDistance = otherVehNPC == null 
                && GARRETRAFriendSingleton<PlayerObserver>.instance<VehicleNPC>(this).hadCollisionRecently()
                && HelperFunctions.dot(steeringDir, otherVehicle.getForwardDirection()) > 0
                ? 10f 
                : 0f;

            if(nearByData.isBlockingMyWay) {
                float patience = originalDesiredSpeed;
                adaptSpeed(origSpeedSqr, nearByData.fwdDist, slackDistance, otherVehNPC == null
                    ? otherVehicle.getVelocity() : otherVehNPC.getVelocity(), ref patience);
                if(patience < desiredSpeed) {
                    desiredSpeed = patience;
                    limitingVehicle = otherVehicle;
                }

                if(_performingFullStop) {
                    break;
                }
            }
        }

        return limitingVehicle;
    }

    /// <summary>
    /// Works out a safety distance from own speed and the other vehicle's velocity along the
    /// heading, then caps desiredSpeed by how far inside three times that distance the other
    /// vehicle is.
    /// </summary>
    private void adaptSpeed(float fwdSpeedSqr, float dist, float additiveSlack, Vector3 othersVel, ref float desiredSpeed) {
        float differentialSpeed = Vector3.Dot(othersVel, getForwardDirection());
        // Own speed squared minus the other's forward speed squared, keeping its sign, so an
        // oncoming vehicle adds to it: at 10 against 6 ahead this gives 100 - 36 = 64, and 100 +
        // 36 = 136 when oncoming, before the config factor.
        float breakDeceleration = (fwdSpeedSqr - differentialSpeed.squared() * Mathf.Sign(differentialSpeed)) * Config.data.sqrVelToBrakeDistanceFactor;
        // The following distance only counts while the other vehicle moves the same way.
        float approachDist = differentialSpeed <= 0 ? 0 : fwdSpeedSqr * Config.data.sqrVelToSafetyDistanceFactor;
        float totalMinSafetyDist = (additiveSlack + Config.data.minSafetyDistance + Mathf.Max(breakDeceleration, approachDist, 0))
            * safetyDistanceFactor;
        // Between the safety distance and three times it, speed ramps linearly from the other's
        // forward speed up to the desired speed: with safety 10, distance 20, other at 6 and
        // desired 12, t = 0.5 gives 9. Any closer means stop.
        float maxDist  = 3 * totalMinSafetyDist;
        if(dist < maxDist) {
            if(dist < totalMinSafetyDist) {
                desiredSpeed = 0;
            } else {
                desiredSpeed = Mathf.Min(desiredSpeed, Mathf.Lerp(Mathf.Max(differentialSpeed, 0), desiredSpeed,
                    (dist - totalMinSafetyDist) / (maxDist - totalMinSafetyDist)));
            }
        }

        // Any zero result, including a zero desired speed passed in, flags a full stop.
        if(desiredSpeed <= 0) {
            _performingFullStop = true;
        }
    }

    /// <summary>
    /// Advances the target point by the sampling distance until the lane waypoint lies at least
    /// 0.85 ahead of the front along the heading. setNewTargetDistance clamps at the street ends,
    /// so the end check is what ends the loop there.
    /// </summary>
    public void followStreet(float dt, float desiredSpeed) {
        if(!isOnRoadSpline()) {
            Debug.LogError(name + ": Vehicle is set to be off the road-spline! FollowStreet not possible!", gameObject);
            return;
        }
        float onStreetFwdFactor = getOnStreetForwardFactor();
        
        //update waypoints manually if we are close to them or they changed drastically
        Vector3 nextWaypoint = sampleLanePosition();
        while(Vector3.Dot(nextWaypoint - getFrontCenterBottom(), getForwardDirection()) < 0.85f) {
            setNewTargetDistance(getOnStreetDistance() + onStreetFwdFactor * Config.data.maxVehicleForwardSamplingDistance);
            nextWaypoint = sampleLanePosition();
            if(getOnStreetDistance() <= 0 || getOnStreetDistance() >= getStreetLength()) {
                //probably fell off of an junction
                break;
            }
        }

        // The tangent is flipped for cars driving against the spline direction.
        moveToWaypoint(dt, desiredSpeed, nextWaypoint, getSampledStreetTangent() * onStreetFwdFactor);
    }

    /// <summary>
    /// The player check, traffic, queue honking and drive timeout each run in turn and can each
    /// lower desiredSpeed further before steering and throttle are applied.
    /// </summary>
    public void moveToWaypoint(float dt, float desiredSpeed, Vector3 nextWaypoint, Vector3 nextWaypointTangent) {
        _performingFullStop = false;

        //modify desiredSpeed due to players position
        adaptSpeedDueToPlayerChar(ref desiredSpeed);

        //modify desiredSpeed due to other vehicles
        if(!_performingFullStop) {
            _limitingVehicle = adaptSpeedDueToTraffic(ref desiredSpeed);
        } else {
            _limitingVehicle = null;
        }

        //detect timeouts
        bool honkIfStillLimited = false;

        // Walks the chain of limiting vehicles while each is nearly stopped. Honking becomes
        // possible at an NPC in a timeout longer than _maxShortDriveTimeout, one waiting itself,
        // or one free to drive with nothing limiting it. It also becomes possible at a bus that is
        // not the player's, or at the player's bus when the player is not at a bus stop and the
        // bus is on the road. Any other vehicle ends the walk without honking.
        if(getYieldState() == YieldState.Drive) {
            VehicleNPC curr = this;
            for(int i = 0; i<honkAtQueueLength; i++) {
                Vehicle limitingVeh = curr.getLimitingVehicle();
                if(limitingVeh == null || limitingVeh.getForwardSpeed() > zeroSpeed) {
                    //Queuing done
                    break;
                }
                VehicleNPC limitingVehNPC = limitingVeh as VehicleNPC;
                if(limitingVehNPC) {
                    if(limitingVehNPC.inDriveTimeoutOrWaitingForDreamer(_maxShortDriveTimeout)
                        || limitingVehNPC.getYieldState() == YieldState.Drive && limitingVehNPC.getLimitingVehicle() == null) {
                        honkIfStillLimited = true;
                        break;
                    }
                } else {
                    Bus rightBus = limitingVeh as Bus;
                    if(rightBus != null) {
                        if(rightBus != Registry.player.getDrivenVehicle()
                        || (!GARRETRAFriendSingleton<PlayerObserver>.instance<VehicleNPC>(this).isPlayerAtBusStop() && !rightBus.isOffRoad())) {
                            honkIfStillLimited = true;
                        }
                    }
                    break;
                }

                curr = limitingVehNPC;
            }
        }

        // After the first second of waiting, the chance per call is Lerp(-0.1, 1, a * b), where a
        // and b each reach 1 after 10 s since the last honk anywhere and 10 s of waiting. At 5 s
        // each, 0.25 gives 0.175, and near zero a negative chance never honks.
        if(honkIfStillLimited) {
            if(_waitingForDreamerSince > 0) {
                if(Time.time - _waitingForDreamerSince > maxPatienceBeforeHonk
                    && UnityEngine.Random.value < Mathf.Lerp(-0.1f, 1, Mathf.Clamp01((Time.time - _lastHonkTime) * 0.1f)
                        * Mathf.Clamp01((Time.time - _waitingForDreamerSince) * 0.1f))) {
                    soundHorn();
                }
            } else {
                _waitingForDreamerSince = Time.time;
            }
        } else {
            _waitingForDreamerSince = -1;
        }
        
        // A stopped non-emergency car that also wants to stay stopped starts a timeout, usually
        // 0.2 to 0.75 s. It is 2 to 5 s in about 4% of cases when waiting at a red light with no
        // limiting vehicle.
        if (_driveTimeoutLeft <= 0 
            && !(this is VehicleEmergencyNPC) 
            && desiredSpeed < zeroSpeed
            && getForwardSpeed() < zeroSpeed) {
            goIntoDriveTimeout(getYieldState() != YieldState.RedLight
                || getLimitingVehicle() != null
                || UnityEngine.Random.value >= 0.04
                    ? UnityEngine.Random.Range(0.2f, _maxShortDriveTimeout) 
                    : UnityEngine.Random.Range(2f, 5f));
        }

        // The timeout holds speed at zero and runs down only while the car would otherwise move,
        // so it acts as a start-up delay; a nearby emergency vehicle cancels it.
        if(_driveTimeoutLeft > 0 && !_vehiclesNearBy.Contains(x => x.Key is VehicleEmergencyNPC)) {
            if(desiredSpeed > zeroSpeed) {
                _driveTimeoutLeft -= dt;
            }
            desiredSpeed = 0;
        } else {
            _driveTimeoutLeft = 0;
        }

        //Motion-Arbitration
        float streetLaneOffset = getCurrLaneCenterOffset();
        // The lane offset shifts the waypoint sideways, mirrored for cars driving against the
        // spline.
        if(Mathf.Abs(streetLaneOffset)>float.Epsilon) {
            nextWaypoint += _sampledStreetBitangent*streetLaneOffset*getOnStreetForwardFactor();
        }
        // The aim direction is kept within 15 degrees of the lane tangent and then within 45
        // degrees of the current heading; a waypoint exactly at the front point uses the tangent.
        Vector3 nextFwdDir = nextWaypoint - getFrontCenterBottom();
        if(nextFwdDir.sqrMagnitude>0) {
            nextFwdDir = Vector3.RotateTowards(nextWaypointTangent, nextFwdDir, 15 * Mathf.Deg2Rad, 0);
        } else {
            nextFwdDir = nextWaypointTangent;
        }
        nextFwdDir = Vector3.RotateTowards(getForwardDirection(), nextFwdDir, 45 * Mathf.Deg2Rad, 0);
        setSteeringDir(nextFwdDir);

        //new speed applies immediately
        setTargetSpeed(Mathf.Max(desiredSpeed, 0));

        //Sensors-done, apply calculated values..
        applySteeringControls(dt, _performingFullStop);
    }

    /// <summary>
    /// Velocity is measured from the position change since the last call. Throttle is 0.3 per unit
    /// of speed error, clamped to [-1, 1]: target 10 at speed 4 gives 1.8, clamped to 1, and a
    /// target below zeroSpeed gives -1.
    /// </summary>
    public void applySteeringControls(float dt, bool fullStop = false) {
        Vector3 currPos = getPosition();
        if(dt > 0) {
            _kinematicVel = (currPos - _prevPos) / dt;
        }
        _prevPos = currPos;
        setEngineRunning(true);
        setForwardInput(_targetSpeed >= zeroSpeed
            ? Mathf.Clamp((_targetSpeed - getForwardSpeed()) * 0.3f, -1, 1)
            : -1);
        // Steering input is only updated while moving, so a standing car keeps its last strafe
        // input.
        if(Mathf.Abs(getForwardSpeed()) > zeroSpeed) {
            //steering while driving
            float orthOffset = _steerController.apply(Vector3.Dot(getStrafeDirection(), getSteeringDir()), dt);
            float smoothedOutput = Smoother.exponential(ref _smoothSteer, orthOffset, 0.15f);
            setStrafeInput(smoothedOutput);
        }

        // The motor keeps moving the car while grounded or within 0.2 s of leaving the ground;
        // after that, a kinematic car is handed to physics.
        if(_notGroundedSince < 0f || Time.time < _notGroundedSince + 0.2f) {
            _motor.move(getSteeringDir(), _targetSpeed, dt);
        } else if(_rb.isKinematic) {
            makeDynamic();
        }
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();
        _fixedUpdateCalled = true;

        // For 0.1 s after makeDynamic, upward velocity above 0.1 is cut to a tenth on each physics
        // step.
        if(Time.time < dampenRisingVelUnitl && !_rb.isKinematic) {
            var vel = _rb.velocity;
            if(vel.y > zeroSpeed*0.2f) {
                vel.y = vel.y * 0.1f;
                _rb.velocity = vel;
            }
        }

        setWarningLightsOn(inWarningLightTimeout());
    }

    protected virtual void Update() {
        // Update can run several times per physics step or skip steps; the flag ties sensor work
        // to physics steps.
        if(_fixedUpdateCalled) {
            updateSensoryData();
            _fixedUpdateCalled = false;
        }

        _motor.updateWheels(this);
    }

    /// <summary>
    /// Wheel visuals only update within the configured squared distance of the main camera.
    /// </summary>
    private void lodUpdate() {
        
        float distSqrToCam = (getPosition() - GARRETRACamera.main.transform.position).sqrMagnitude;
        if(distSqrToCam > Config.data.vehicleLodDistanceSqr) {
            _motor.enableWheelVisualUpdate(false);
        } else {
            _motor.enableWheelVisualUpdate(true);
        }
    }

    /// <summary>
    /// The first due update picks a random time within one interval, which spreads out full updates
    /// of cars spawned together; after that they repeat every interval. Calls in between still
    /// refresh lane deviation and per-pair distances.
    /// </summary>
    private void updateSensoryData() {
        //check if next update is due. This is so that not all vehicles update their sensor data at the same time
        bool fullUpdatePerformed = _nextSensoryUpdate <= Time.time;
        if(fullUpdatePerformed) {
            if(_nextSensoryUpdate < 0) {
                //first time
                _nextSensoryUpdate = Time.time + UnityEngine.Random.Range(0, Config.data.vehicleSensoryDataUpdateInterval);
            } else {
                _nextSensoryUpdate = Time.time + Config.data.vehicleSensoryDataUpdateInterval;
            }
        }


        updateLaneDeviation();

        VehicleData ownerData;
        if(!getVehicleData(this, out ownerData)) {
            Debug.LogError("Cannot updateSensoryData, vehicle was not found in _vehicleDatas!", this);
            return;
        }
        // Owner data is refreshed before the pairs so they see current values; the
        // emergency-nearby flag is only raised for non-emergency cars.
        ownerData.update(this, fullUpdatePerformed, !ownerData.isEmergencyVehicle
            && _vehiclesNearBy.Contains(x => x.Value != null && x.Value.isEmergencyVehicle));
        // Destroyed keys are gathered and removed after the loop, because the dictionary cannot
        // change during enumeration.
        using(TempHashSet<Vehicle> garbageSet = TempHashSet<Vehicle>.acquire()) {
            foreach(var otherVehicle in _vehiclesNearBy) {
                if(otherVehicle.Key == null) {
                    garbageSet.Add(otherVehicle.Key);
                    onNearbyVehicleRemoved(otherVehicle.Key);
                    continue;
                }

                VehicleData otherData;
                if(!getVehicleData(otherVehicle.Key, out otherData)) {
                    Debug.LogWarning("Other vehicle could not be found in _vehicleDatas!", otherVehicle.Key);
                    continue;
                }
                
                // A kinematic car that gets very close to another becomes dynamic, so contact
                // between them is handled by physics.
                if(_rb.isKinematic && vehicleVeryClose(ownerData, otherData)) {
                    makeDynamic();
                }

                otherVehicle.Value.update(ref ownerData, otherData, fullUpdatePerformed);
            }
            // Pair updates can clear the lane-free flags in ownerData, so it is stored back.
            _vehicleDatas[this] = ownerData;
            
            foreach(var garbageVeh in garbageSet) {
                _vehiclesNearBy.Remove(garbageVeh);
            }
        }

        if(fullUpdatePerformed) {
            emergencyDespawnCheck();
            onFullSensorUpdatePerformed();
        }
    }

    /// <summary>
    /// Tagged cars are never removed. The timer starts when the car leaves the ground or, while
    /// grounded, on the first full update that finds a deadlock. Under 5 s the car stays; from 5 to
    /// 15 s it stays only while within view distance of the player and in front of the camera;
    /// after that it is destroyed.
    /// </summary>
    private void emergencyDespawnCheck() {
        if(tag == "VehicleAlwaysActive") {
            return;
        }

        float notGroundedSinceCp = _notGroundedSince;
        if(notGroundedSinceCp < 0f) {
            if(!isDeadlocked()) {
                _deadLockedSince = -1;
                return;
            } else {
                if(_deadLockedSince < 0) {
                    _deadLockedSince = Time.time;
                    return;
                }
                notGroundedSinceCp = _deadLockedSince;
            }
        }

        if(Time.time < notGroundedSinceCp + 5) {
            return;
        }

        if(Time.time < notGroundedSinceCp + 15) {
            Vector3 playerPos = Registry.player.getPosition();
            Vector3 pos = getPosition();
            Transform camTrans = Camera.main.transform;
            if((playerPos - pos).sqrMagnitude < CustomSettings.data.viewDistance.squared() //player is close
                && HelperFunctions.dot(camTrans.forward, pos - camTrans.position) > 0) { //in the players field of view
                return;
            }
        }
        Destroy(gameObject);
    }

    public List<Vehicle> getLimitingVehicleLoop() {
        return _limitingVehicleLoop;
    }

    /// <summary>
    /// A speed above about 0.1 clears the standstill timer. Otherwise the first stationary call
    /// starts it, and later calls within a second of that return false.
    /// </summary>
    private bool isDeadlocked() {
        if(getVelocity().sqrMagnitude > 0.01f) {
            _slowMovingSince = -1;
            return false;
        } else if(_slowMovingSince < 0) {
            _slowMovingSince = Time.time;
        } else if(Time.time < _slowMovingSince + 1f) {
            return false;
        }

        _limitingVehicleLoop.Clear();

        //check if is limited by some vehicle that doesnt drive
        if(getLimitingVehicle() == null && _driveTimeoutLeft <= 0 && _yieldState == YieldState.Drive) {
            return true;
        }

        //check if is queued by some vehicle that is dead locked
        VehicleNPC curr = this;
        // The walk length grows from 5 right after stopping to 50 after a minute of standstill.
        for(int i = 0; i<Mathf.Lerp(zeroSpeed * 10, 50, (Time.time - _slowMovingSince) / 60f); i++) {
            Vehicle limitingVeh = curr.getLimitingVehicle();
            if(limitingVeh == null) {
                limitingVeh = curr.getYieldingForVehicle();
            }

            // Each step follows the limiting vehicle, or the vehicle being yielded for; a loop
            // back to this car is a deadlock, and a non-NPC or a missing vehicle ends the check.
            if(limitingVeh != null) {
                _limitingVehicleLoop.Add(limitingVeh);
            }

            VehicleNPC limitingVehNPC = limitingVeh as VehicleNPC;
            if(limitingVehNPC != null) {
                if(limitingVehNPC.getLimitingVehicle() == this) {
                    _limitingVehicleLoop.Add(this);
                    return true;
                }
                curr = limitingVehNPC;
                continue;
            } else {
                //probably dealing with player here, not a deadlock
                return false;
            }
        }
        return false;
    }
    
    /// <summary>
    /// A quick XZ check first rejects pairs farther apart than both radii plus 1. Corner
    /// containment then uses a margin of 0.25 plus the closing speed over 1.1 physics steps:
    /// closing at 10 with a step of 0.02 gives 0.47.
    /// </summary>
    private bool vehicleVeryClose(VehicleData vehicle, VehicleData otherVehicle) {
        float minSafetyDist = getExtentsXzRadius() + otherVehicle.xzExtentsRadius + 1;
        Vector3 centerDiff = otherVehicle.tmpExtentsCenter - vehicle.tmpExtentsCenter;
        centerDiff.y = 0;
        float dirSqrDist = centerDiff.sqrMagnitude;

        if(dirSqrDist > HelperFunctions.squared(minSafetyDist)) {
            return false;
        }

        const float maxSecondsTillCollision = 0.25f;
        float approachVel = HelperFunctions.dot(vehicle.tmpVelocity - otherVehicle.tmpVelocity, centerDiff.normalized);
        float maximumApproachOffset = approachVel * Time.fixedDeltaTime * 1.1f + maxSecondsTillCollision;
        if(anyPointInside(otherVehicle, vehicle.tmpWorldCorners, maximumApproachOffset)) {
            return true;
        }
        if(anyPointInside(vehicle, otherVehicle.tmpWorldCorners, maximumApproachOffset)) {
            return true;
        }
        return false;
    }

    protected virtual void onFullSensorUpdatePerformed() {

    }

    protected virtual void onNearbyVehicleAdded(Vehicle veh) {

    }

    protected virtual void onNearbyVehicleRemoved(Vehicle veh) {

    }

    /// <summary>
    /// moveToWaypoint and isDeadlocked treat Drive as free to move, and RedLight allows the long
    /// random timeout.
    /// </summary>
    public enum YieldState {
        RedLight, Yield, Drive, YieldCritical, YieldPrematurely
    }

    /// <summary>
    /// Evaluates one neighbour against its owner: forward distance, whether it shares the owner's
    /// lane and whether it blocks the owner's path.
    /// </summary>
    protected class VehicleNearbyData {
        public float fwdDist;
        public readonly bool isEmergencyVehicle;

        private bool _performGeometricChecks;
        /// <summary>
        /// Corner index pairs for the front, rear, left and right edges, as the field name orders
        /// them; both corner arrays are indexed through it.
        /// </summary>
        private readonly int[][] _frontRearLeftRightEdge = new int[][] {
                new int[] {0, 1}, new int[] {3, 2}, new int[] {2, 0}, new int[] {1, 3}
        };

        public VehicleNearbyData(Vehicle v) {
            this.isEmergencyVehicle = v is VehicleEmergencyNPC;
        }

        public bool isAheadOrCloseBehindOnMyLane { get; private set; }
        public bool isAheadOnMyLane { get; private set; }
        public bool isBlockingMyWay { get; private set; }

        /// <summary>
        /// Full updates recompute every flag; partial updates keep the flags and refresh only
        /// fwdDist, plus the geometric check when one was enabled.
        /// </summary>
        public void update(ref VehicleData ownerData, VehicleData otherData, bool fullUpdate) {
            Vector3 myDir = ownerData.tmpNpcSteeringDir;
            Vector3 myFwd = ownerData.tmpForward;
            var avgForward = 0.5f * (myDir + myFwd);
            Vector3 otherPos = otherData.tmpPosition;
            Vector3 otherFwd = otherData.tmpForward;
            List<int> otherLanes = otherData.tmpOccupiedLanes;

            // fwdDist runs along the owner's steering direction from its front centre to the other
            // vehicle's rear, found by subtracting the other's projected extent from its position.
            Vector3 rearCenterOther = otherPos - myDir * otherData.getProjected2DExtent(myDir);
            Vector3 frontCenterSelf = ownerData.tmpFrontCenterBottom;
            Vector3 dirOtherToSelf = rearCenterOther - frontCenterSelf;
            fwdDist = Vector3.Dot(dirOtherToSelf, myDir);

            if(fullUpdate) {
                _performGeometricChecks = false;
                isAheadOrCloseBehindOnMyLane = false;
                isAheadOnMyLane = false;
                isBlockingMyWay = false;
            }

            // Vehicles farther behind than four owner lengths plus the other's width and stopping
            // distance are ignored and keep the flags set above.
            if(fwdDist > -(4f*ownerData.length + otherData.maxExtentX + otherData.tmpMinDistToStop)) {
                if(fullUpdate) {
                    List<int> ownOccupiedLanes = ownerData.tmpOccupiedLanes;

                    bool sameStreet = ownerData.tmpStreetID == otherData.tmpStreetID;

                    // A bus counts as blocking only under all of these: the owner is a
                    // non-emergency car with no emergency vehicle nearby, and the bus is ahead on
                    // the same street, facing roughly the same way. The owner must also be on the
                    // road in its rightmost lane, and the player's last driven vehicle must be a
                    // bus with a current stop. The bus must also be indicating with a negative
                    // state, or the owner's front must be on its strafe side.
                    if(!ownerData.isEmergencyVehicle && !ownerData.tmpHasEmergencyVehicleNearby && otherData.isBus) {
                        //reflect Busstop deadlock: if a bus is driving somewhere and stopping and the player is waiting at his bus stop,
                        //there are more or less 3 or 4 scenarios:
                        // - Both are driving the same way -> everything is fine, bus will always stay ahead of npc vehicle
                        // - Bus is driving us on our own lane (possible due to overtake)
                        //      * lane blinks heavily (vehicles are probably ahead)
                        //      * probably we are on the rightmost lane next to parked cars or on an offroad street
                        // - collisionDirection check will fail, as bus is turning into offroad street
                        if(sameStreet && fwdDist > 0
                            //ignore in offroad streets or if bus isnt actually turning towards bus stop
                            && !ownerData.tmpIsOffroad && HelperFunctions.dot(ownerData.tmpForward, otherData.tmpForward) > 0) {
                            //should be lane index of rightmost lane on parking lane..
                            Street mySt = GARRETRASingleton<StreetSystem>.inst.getStreet(ownerData.tmpStreetID);
                            if(mySt != null && ownerData.tmpOccupiedLanes.Contains(mySt.getRightMostLane(ownerData.tmpOnStreedFwdFactor))) {
                                Vehicle lastDriven = Registry.player.getLastDrivenVehicle();
                                SmartBus busPlayer = lastDriven ? lastDriven.GetComponent<SmartBus>() : null;
                                if(busPlayer && busPlayer.getCurrentBusStop() != null) {
                                    if(otherData.tmpIndicatorState < 0 || HelperFunctions.dot(frontCenterSelf - otherPos, otherData.tmpStrafe) > 0) {
                                        _performGeometricChecks = false;
                                        isBlockingMyWay = isAheadOnMyLane = true;
                                    }
                                }
                            }
                        }
                    }
                    if(!isBlockingMyWay) {
                        bool onRoads = !ownerData.tmpIsOffroad && !otherData.tmpIsOffroad;
                        bool insideLanes = onRoads && ownerData.tmpInsideLane && otherData.tmpInsideLane;
                        //own lane prediction (last minute lane change/street change or no lanes)
                        bool hasSteeringCollisionCandidate = fwdDist > -otherData.length * HelperFunctions.abs(HelperFunctions.dot(otherFwd, myDir));

                        if(onRoads) {
                            if(sameStreet) {
                                if(HelperFunctions.containsAny(ownOccupiedLanes, otherLanes)) {
                                    isAheadOrCloseBehindOnMyLane = true;
                                }
                                isAheadOnMyLane = isAheadOrCloseBehindOnMyLane && hasSteeringCollisionCandidate;
                            }
                        }

                        if(hasSteeringCollisionCandidate) {
                            if(insideLanes) {
                                // Inside lanes, a lane mate ahead blocks when it faces roughly the
                                // same way or is within 10; emergency owners also verify this
                                // geometrically. Outside lanes, only the geometric check decides.
                                isBlockingMyWay = isAheadOnMyLane && (HelperFunctions.dot(otherFwd, myFwd) > 0 || fwdDist < 10);
                                _performGeometricChecks = isBlockingMyWay && ownerData.isEmergencyVehicle;
                            } else {
                                _performGeometricChecks = true;
                            }
                        }
                    }
                }

                // The geometric check overwrites fwdDist with the swept collision distance, or
                // float.MaxValue when nothing is hit.
                if(_performGeometricChecks) {
                    var turnDot = HelperFunctions.dot(myDir, ownerData.tmpStrafe);
                    isBlockingMyWay = checkCollision(ownerData.tmpWorldCorners, otherData.tmpWorldCorners, turnDot, 
                        myDir.xz(), avgForward.xz(), otherPos.xz(), otherFwd.xz(), out fwdDist);
                }

                //estimate if left or right lanes are free
                if(ownerData.tmpNpcLeftLaneFree || ownerData.tmpNpcRightLaneFree) {
                    // A vehicle within 10 plus 1.5 times the stopping distance marks the
                    // neighbouring lanes it occupies as taken.
                    if(fwdDist < 10f + ownerData.tmpMinDistToStop*1.5f) {
                        setLeftRightLanesBlocked(otherData.tmpOccupiedLanes, ref ownerData);
                    }
                }
            }
        }

        /// <summary>
        /// True when the direction from coneStart to point has a dot product with fwd above
        /// minDotProduct; fwd is not normalized here.
        /// </summary>
        private bool isInsideCone(Vector2 coneStart, Vector2 fwd, Vector2 point, float minDotProduct) {
            Vector2 otherRelDir = (point - coneStart).normalized;
            return Vector2.Dot(fwd, otherRelDir) > minDotProduct;
        }

        /// <summary>
        /// Sweeps the owner's front edge along the steering direction and at most one side edge
        /// along the averaged direction, keeping the smallest hit distance; a hit under 0.5 ends
        /// the search.
        /// </summary>
        private bool checkCollision(Vector3[] corners, Vector3[] othersCorners, float turnDot, Vector2 steeringDir, Vector2 halfSteeringDir,
            Vector2 vehiclePos, Vector2 vehicleFwd, out float distance) {
            bool didCollide = false;
            distance = float.MaxValue;
            for(int i = 0; i < 4; i++) {
                if(i == 1) {
                    continue; // no checks for rear corners..
                } else if(i == 2 && turnDot > 0) {
                    continue; //we are currently steering to the right, only check left corner
                } else if(i == 3 && turnDot < 0) {
                    continue; //we are currently steering to the left, only check right corner
                }

                float thisDist;
                bool thisCollision = checkCollision(corners[_frontRearLeftRightEdge[i][0]].xz(),
                    corners[_frontRearLeftRightEdge[i][1]].xz(), i >= 2 ? halfSteeringDir : steeringDir, othersCorners,
                    vehicleFwd, out thisDist);
                if(thisCollision) {
                    distance = Mathf.Min(thisDist, distance);
                    didCollide = true;
                    if(distance < 0.5f) {
                        break;
                    }
                }
            }
            return didCollide;
        }

        /// <summary>
        /// Tests one swept owner edge against all four edges of the other vehicle, perpendicular to
        /// driveDir; a distance under 0.5 returns at once.
        /// </summary>
        private bool checkCollision(Vector2 edgeStart, Vector2 edgeEnd, Vector2 driveDir, Vector3[] vehCorners, Vector2 vehicleFwd, out float distance) {
            Vector2 myRightDir = driveDir.turn90Deg(true).normalized;
            distance = float.MaxValue;

            //check for corner-corner collisions
            for(int i = 0; i < 4; i++) {
                distance = Mathf.Min(checkEdgeCollision(edgeStart, edgeEnd,
                vehCorners[_frontRearLeftRightEdge[i][0]].xz(), vehCorners[_frontRearLeftRightEdge[i][1]].xz(),
                driveDir, myRightDir
                ), distance);
                if(distance < 0.5f) {
                    return true;
                }
            }

            return distance < float.MaxValue;
        }

        /// <summary>
        /// Only an edge A facing along collisionDir and an edge B facing against it can meet. A is
        /// widened by 10% of its length at each end, and the pair is rejected when both B endpoints
        /// lie behind A or their projections onto projDir do not overlap.
        /// </summary>
        private float checkEdgeCollision(Vector2 edgeALeft, Vector2 edgeARight, Vector2 edgeBLeft, Vector2 edgeBRight,
            Vector2 collisionDir, Vector2 projDir) {
            Vector2 edgeADir = edgeARight - edgeALeft;
            Vector2 normalA = edgeADir.turn90Deg(false);
            if(HelperFunctions.dot(normalA, collisionDir) <= 0) {
                return float.MaxValue;
            }

            Vector2 edgeBDir = edgeBRight - edgeBLeft;
            Vector2 normalB = edgeBDir.turn90Deg(false);
            if(HelperFunctions.dot(normalB, collisionDir) >= 0) {
                return float.MaxValue;
            }

            //move edgeA out by some distance to make sure edgeB doesnt collide on the cornerpoints
            Vector2 offset = edgeADir * 0.1f;
            edgeALeft -= offset;
            edgeARight += offset;

            //Make sure there is a backside separating axis
            if(HelperFunctions.dot(edgeBLeft - edgeALeft, normalA) < 0 && HelperFunctions.dot(edgeBRight - edgeARight, normalA) < 0) {
                return float.MaxValue;
            }

            float aMin, aMax;
            GeometryHelper.calcLineProjectionExtremes(edgeALeft, edgeARight, projDir, out aMin, out aMax);
            float bMin, bMax;
            GeometryHelper.calcLineProjectionExtremes(edgeBLeft, edgeBRight, projDir, out bMin, out bMax);

            //projected not overlapping
            if(aMin > bMax || bMin > aMax) {
                return float.MaxValue;
            }

            normalB.Normalize();
            float left, right;

            // The overlap limits are mapped back onto A: with A spanning 0 to 2 and B spanning 1
            // to 3 on projDir, the points sit at fractions 0.5 and 1 along A, and each is cast
            // along collisionDir onto B's line.
            Vector2 curr = edgeALeft + (edgeARight - edgeALeft) * (Mathf.Max(aMin, bMin) - aMin) / (aMax - aMin);
            GeometryHelper.lineIntersectsStraight(curr, curr + collisionDir, edgeBLeft, normalB, out left, false);

            curr = edgeALeft + (edgeARight - edgeALeft) * (Mathf.Min(aMax, bMax) - aMin) / (aMax - aMin);
            GeometryHelper.lineIntersectsStraight(curr, curr + collisionDir, edgeBLeft, normalB, out right, false);

            // Negative hit distances are dropped, and the smaller remaining one is returned.
            if(left < 0) {
                if(right < 0) {
                    return float.MaxValue;
                }
                return right;
            }

            return right < 0 ? left : Mathf.Min(left, right);
        }

        /// <summary>
        /// Left is the lower lane index when driving along the spline and the higher one when
        /// driving against it; right is the opposite.
        /// </summary>
        private void setLeftRightLanesBlocked(List<int> otherVehicleLanes, ref VehicleData ownerData) {
            if(ownerData.tmpNpcLeftLaneFree) {
                var leftLaneIndex = ownerData.tmpLaneIndex + (ownerData.tmpOnStreedFwdFactor > 0 ? -1 : 1);
                if(otherVehicleLanes.Contains(leftLaneIndex)) {
                    ownerData.tmpNpcLeftLaneFree = false;
                }
            }
            if(ownerData.tmpNpcRightLaneFree) {
                var rightLaneIndex = ownerData.tmpLaneIndex + (ownerData.tmpOnStreedFwdFactor > 0 ? 1 : -1);
                if(otherVehicleLanes.Contains(rightLaneIndex)) {
                    ownerData.tmpNpcRightLaneFree = false;
                }
            }
        }
    }
}
