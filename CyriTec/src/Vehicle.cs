/*
 * Abstract base for driveable vehicles that holds driver controls (gear, indicators, handbrake,
 * ignition, lights, wipers), measures its body by raycasting its own colliders, and answers lane
 * and street queries for traffic logic. onAwake gathers wheels, the rigidbody and the solid
 * vehicle-layer colliders, then may run VehicleSetup. calcVehicleDimensions fills the six side
 * extents that every size, corner and extents-center query reads, so those queries give zeros
 * until it has run. postVehicleSetup stores a VehicleData snapshot in a static table that other
 * code reads through getVehicleData. The protected street and lane fields are not written in this
 * class, which only reads them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EVP;

[RequireComponent(typeof(Rigidbody))]
public abstract class Vehicle : Puppet, IOnStreetObject, IOnStreetObjectDirected, GARRETRAFriendSingleton<VehicleSetup>.Friend
{
    /// <summary>
    /// Per-vehicle snapshot of position, direction and lane state. Because it is a struct, the copy
    /// returned by getVehicleData is independent of the table entry, and a refreshed copy has to be
    /// written back to persist.
    /// </summary>
    public struct VehicleData
    {
        public Vector3 tmpPosition, tmpExtentsCenter, tmpFrontCenterBottom, tmpForward, tmpStrafe, tmpVelocity;
        public float tmpMinDistToStop;
        public bool tmpIsOffroad, tmpInsideLane;
        public int tmpStreetID;
        public float tmpOnStreedFwdFactor;
        public int tmpLaneIndex;
        /// <summary>
        /// This holds the very list that getAllOccupiedLanes returns, so its contents change
        /// whenever that list is rebuilt in a later frame.
        /// </summary>
        public List<int> tmpOccupiedLanes;
        public int tmpIndicatorState;
        public Vector3[] tmpWorldCorners;

        public Vector3 tmpNpcSteeringDir;
        public bool tmpNpcLeftLaneFree, tmpNpcRightLaneFree;

        public bool isBus, isEmergencyVehicle;
        public bool tmpHasEmergencyVehicleNearby;

        /// <summary>
        /// Size values are taken once in the constructor; update refreshes only the tmp fields.
        /// </summary>
        public float xzExtentsRadius;
        public float maxExtentX, maxExtentZ;
        public float length;

        public VehicleData(Vehicle veh)
        {
            isBus = veh is Bus;
            isEmergencyVehicle = veh is VehicleEmergencyNPC;
            xzExtentsRadius = veh.getExtentsXzRadius();
            maxExtentX = veh.getMaxExtentsLocal().x;
            maxExtentZ = veh.getMaxExtentsLocal().z;
            length = veh.getTotalLength();

            tmpWorldCorners = new Vector3[4];
            tmpPosition = veh.getPosition();
            tmpExtentsCenter = veh.getExtentsCenterWorld();
            tmpFrontCenterBottom = veh.getFrontCenterBottom();
            tmpForward = veh.getForwardDirection();
            tmpStrafe = veh.getStrafeDirection();
            tmpVelocity = veh.getVelocity();
            tmpMinDistToStop = veh.getMinDistToStop();
            tmpIsOffroad = veh.isOffRoad();
            tmpInsideLane = veh.isInsideLane();
            tmpStreetID = veh.getStreetID();
            tmpOnStreedFwdFactor = veh.getOnStreetForwardFactor();
            tmpLaneIndex = veh.getLaneIndex();
            tmpOccupiedLanes = veh.getAllOccupiedLanes();
            tmpIndicatorState = veh.getIndicatorState();
            veh.getWorldCorners(ref tmpWorldCorners);
            tmpNpcSteeringDir = Vector.Forward;
            tmpNpcLeftLaneFree = tmpNpcRightLaneFree = false;

            tmpHasEmergencyVehicleNearby = false;
        }

        /// <summary>
        /// Sets the NPC-only fields first, then refreshes the shared fields. resetLanesFree only
        /// ever sets both lane-free flags to true; it never clears them.
        /// </summary>
        public VehicleData update(VehicleNPC npc, bool resetLanesFree, bool emergencyVehicleNearby)
        {
            tmpNpcSteeringDir = npc.getSteeringDir();
            if(resetLanesFree)
            {
                tmpNpcRightLaneFree = tmpNpcLeftLaneFree = true;
            }
            tmpHasEmergencyVehicleNearby = emergencyVehicleNearby;
            return update(npc);
        }

        /// <summary>
        /// Returns this so a caller holding a copy can store the refreshed struct back in one
        /// statement.
        /// </summary>
        public VehicleData update(Vehicle veh)
        {
            tmpPosition = veh.getPosition();
            tmpExtentsCenter = veh.getExtentsCenterWorld();
            tmpFrontCenterBottom = veh.getFrontCenterBottom();
            tmpForward = veh.getForwardDirection();
            tmpStrafe = veh.getStrafeDirection();
            tmpVelocity = veh.getVelocity();
            tmpMinDistToStop = veh.getMinDistToStop();
            tmpIsOffroad = veh.isOffRoad();
            tmpInsideLane = veh.isInsideLane();
            tmpStreetID = veh.getStreetID();
            tmpOnStreedFwdFactor = veh.getOnStreetForwardFactor();
            tmpLaneIndex = veh.getLaneIndex();
            tmpOccupiedLanes = veh.getAllOccupiedLanes();
            tmpIndicatorState = veh.getIndicatorState();
            veh.getWorldCorners(ref tmpWorldCorners);
            return this;
        }

        public float getProjected2DExtent(Vector3 refDir)
        {
            // Half-width of the footprint seen along refDir: the absolute projections of the
            // forward and sideways maximum half-extents are added. Example: maxExtentZ 2.5 and
            // maxExtentX 1 with refDir equal to the forward direction gives 2.5, since the strafe
            // term is zero.
            return HelperFunctions.abs(HelperFunctions.dot(maxExtentZ * tmpForward, refDir)) + HelperFunctions.abs(HelperFunctions.dot(maxExtentX * tmpStrafe, refDir));
        }

    }

    public bool parseAndSetupVehicle;

    public Transform driverSeatCenter;

    [HideInInspector] public MeshRenderer mainExteriorMesh, bendyExteriorMesh;

    public Transform centerOfMass;

    public enum Gears
    {
        R = -1,
        N = 0,
        D = 1
    }

    /// <summary>
    /// Starts at 1, so the total handbrake reads as fully applied until this is lowered.
    /// </summary>
    private float _permaHandbrakeInput = 1f;
    public EVP.Wheel[] wheels = new EVP.Wheel[0];

    private int _gearInput;
    private bool _cruiseControl;
    private float _handbrakeInput;
    private int _leftRightIndicator, _lastIndicatorState;
    private float _lastInidicatorChangeTime;
    private bool _warningLightsEnabled;

    protected int _ignitionState = 2, _maxIgnitionState = 2;
    private float _allControlLightsOnTime = -1f;

    protected float _minBrakeAmount, _lastRealSteerInput;

    private int _vehLightState, _windowWiperState;

    private bool _onRoadSpline = true;

    private Driver _drivenBy;

    protected Rigidbody _rb;

    protected VehicleExtraVisuals _carVisuals;

    public abstract int getStreetID();
    public abstract Street getOnStreet();
    public abstract float getOnStreetDistance();
    public abstract void soundHorn();

    protected Vector3 _sampledStreetPos, _sampledStreetTangent, _sampledStreetBitangent;

    private bool _offRoad;

    protected int _laneIndex = -1;
    protected bool _insideLane;
    protected float _lateralLaneDev;
    protected float _laneMarginLeft, _laneMarginRight;

    protected float _lateralStreetPos;

    /// <summary>
    /// Side extents from calcVehicleDimensions in the order right, left, front, rear, upper, lower,
    /// each measured from the transform position.
    /// </summary>
    private float[] _dimensions = new float[6];
    private Vector3 _localExtentsCenter = Vector.Zero;
    private float _maxExtents, _maxExtentsXZ;
    protected Vector3 _maxExtentsLocal = Vector.Zero;
    private List<Collider> _vehicleColliders = new List<Collider>();
    private List<int> _occupiedLanes = new List<int>(3);
    private int _lastFrameCalculatedLanes = -1;

    /// <summary>
    /// Filled by postVehicleSetup; a vehicle without an entry makes getVehicleData log an error and
    /// return false.
    /// </summary>
    protected static Dictionary<Vehicle, VehicleData> _vehicleDatas = new Dictionary<Vehicle, VehicleData>(64);

    public static bool getVehicleData(Vehicle veh, out VehicleData data)
    {
        if(_vehicleDatas.TryGetValue(veh, out data) == false)
        {
            Debug.LogError(string.Format("Data for vehicle {0} is not available!", veh), veh);
            return false;
        }
        return true;
    }

    public VehicleExtraVisuals getCarVisuals()
    {
        return _carVisuals;
    }

    public override Vector3 getVelocity()
    {
        return _rb.velocity;
    }
    public override Vector3 getCameraPivotPosition()
    {
        // Camera pivot sits 0.8 above the driver seat center.
        return driverSeatCenter.position + Vector.Up * 0.8f;
    }
    public Vector3 getDriverSeatPosition()
    {
        return BUSHelper.extractSeatPosition(driverSeatCenter);
    }
    public void setGear(Gears g)
    {
        setGearInput((int)g);
    }
    public void setGearInput(int g)
    {
        _gearInput = g;
    }
    public int getGearInput()
    {
        return _gearInput;
    }
    public string getGearInputString()
    {
        switch(_gearInput)
        {
            case 0:
                return "N";
            case 1:
                return "D";
        }
        // Any value other than 0 or 1 is shown as reverse.
        return "R";
    }

    /// <summary>
    /// Keeps the previous state and the time of change before storing the new one; any input
    /// outside -1..1 is clamped.
    /// </summary>
    public void setIndicator(int input)
    {
        _lastInidicatorChangeTime = Time.time;
        _lastIndicatorState = _leftRightIndicator;
        _leftRightIndicator = Mathf.Clamp(input, -1, 1);
    }
    public int getIndicatorState()
    {
        return _leftRightIndicator;
    }
    public int getLastIndicatorState(out float changeTime)
    {
        changeTime = _lastInidicatorChangeTime;
        return _lastIndicatorState;
    }

    public bool areWarningLightsOn()
    {
        return _warningLightsEnabled;
    }
    public void setWarningLightsOn(bool on)
    {
        _warningLightsEnabled = on;
    }

    public bool cruiseControlEnabled()
    {
        return _cruiseControl;
    }
    public void setCruiseControlEnabled(bool c)
    {
        _cruiseControl = c;
    }

    public void setHandbrakeInput(float h)
    {
        _handbrakeInput = Mathf.Clamp01(h);
    }
    public float getHandbrakeInput()
    {
        return _handbrakeInput;
    }
    public void setPermaHandbrakeInput(float h)
    {
        _permaHandbrakeInput = h;
    }
    public float getPermaHandbrakeInput()
    {
        return _permaHandbrakeInput;
    }
    public float getTotalHandbrakeInput()
    {
        // Sum of the permanent and the momentary handbrake, capped at 1.
        return Mathf.Clamp01(_permaHandbrakeInput + _handbrakeInput);
    }
    public float getLastRealSteerInput()
    {
        return _lastRealSteerInput;
    }

    public bool hasDriver()
    {
        return _drivenBy != null;
    }

    public Driver getDriver()
    {
        return _drivenBy;
    }
    /// <summary>
    /// Refuses to swap one driver for another; passing null always clears the driver.
    /// </summary>
    public void setDriver(Driver d)
    {
        if(hasDriver() && d != null)
        {
            Debug.LogWarning(name + ": This vehicle is already driven by " + getDriver().name + " and cannot be driven by some else!", gameObject);
            return;
        }
        _drivenBy = d;
    }

    public IList<Collider> getExteriorColliders()
    {
        // Read-only view; the list itself still grows through registerVehicleCollider.
        return _vehicleColliders.AsReadOnly();
    }

    public float getTotalLength()
    {
        return getSizeExtentFront() + getSizeExtentRear();
    }

    public float getTotalWidth()
    {
        return getSizeExtentLeft() + getSizeExtentRight();
    }

    public float getTotalHeight()
    {
        return getSizeExtentUpper() + getSizeExtentLower();
    }

    public virtual float getSizeExtentRight()
    {
        return _dimensions[0];
    }
    public virtual float getSizeExtentLeft()
    {
        return _dimensions[1];
    }
    public virtual float getSizeExtentFront()
    {
        return _dimensions[2];
    }
    public virtual float getSizeExtentRear()
    {
        return _dimensions[3];
    }
    public virtual float getSizeExtentUpper()
    {
        return _dimensions[4];
    }
    public virtual float getSizeExtentLower()
    {
        return _dimensions[5];
    }
    public virtual Vector3 getMaxExtentsLocal()
    {
        return _maxExtentsLocal;
    }
    public float getExtentsRadius()
    {
        return _maxExtents;
    }
    public float getExtentsXzRadius()
    {
        return _maxExtentsXZ;
    }

    public Vector3 getExtentsCenterLocal()
    {
        return _localExtentsCenter;
    }
    public Vector3 getExtentsCenterWorld()
    {
        return _trans.TransformPoint(_localExtentsCenter);
    }

    public Vector3 getCenterOfMass()
    {
        return centerOfMass.position;
    }

    public float getMass()
    {
        return _rb.mass;
    }

    public Vector3 getFrontCenter()
    {
        return getFrontCenterBottom() + Vector.Up;
    }
    public Vector3 getFrontCenterBottom()
    {
        // Built from the transform position plus the front extent, not from the extents center.
        return getPosition() + getForwardDirection() * getSizeExtentFront();
    }
    public Vector3 getFrontLeftBottom()
    {
        return getFrontCenterBottom() - getStrafeDirection() * getSizeExtentLeft();
    }
    public Vector3 getRearCenter()
    {
        return getRearCenterBottom() + Vector.Up;
    }
    public Vector3 getRearCenterBottom()
    {
        return getPosition() - getForwardDirection() * getSizeExtentRear();
    }
    public Vector3 getRearRightBottom()
    {
        return getRearCenterBottom() + getStrafeDirection() * getSizeExtentRight();
    }
    /// <summary>
    /// The array must hold at least four entries; corners are front-left, front-right, rear-left,
    /// rear-right at local height 0.
    /// </summary>
    public void getWorldCorners(ref Vector3[] fourCorners)
    {
        fourCorners[0] = _trans.TransformPoint(-getSizeExtentLeft(), 0, getSizeExtentFront());
        fourCorners[1] = _trans.TransformPoint(getSizeExtentRight(), 0, getSizeExtentFront());
        fourCorners[2] = _trans.TransformPoint(-getSizeExtentLeft(), 0, -getSizeExtentRear());
        fourCorners[3] = _trans.TransformPoint(getSizeExtentRight(), 0, -getSizeExtentRear());
    }

    /// <summary>
    /// Tests on the XZ plane only, against the box stored in the snapshot. A positive slack grows
    /// the box by that amount on every side.
    /// </summary>
    public static bool anyPointInside(VehicleData veh, Vector3[] points, float slack)
    {
        int count = points.Length;
        Vector2 frontLeft = HelperFunctions.xz(veh.tmpWorldCorners[0]), rearRight = HelperFunctions.xz(veh.tmpWorldCorners[3]), fwd = HelperFunctions.xz(veh.tmpForward), strafe = HelperFunctions.xz(veh.tmpStrafe);
        for (int i = 0; i < count; i++)
        {
            if (pointInside(HelperFunctions.xz(points[i]), frontLeft, rearRight, fwd, strafe, -slack))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The four dot products check that the point is behind the front edge, ahead of the rear edge,
    /// right of the left edge and left of the right edge, with strafe pointing right. With slack
    /// 0.5 a point 0.3 past the front edge still counts as inside.
    /// </summary>
    private static bool pointInside(Vector2 point, Vector2 frontLeft, Vector2 rearRight, Vector2 fwd, Vector2 strafe, float negSlack)
    {
        Vector2 fromFrontLeft = point - frontLeft, fromRearRight = point - rearRight;
        return HelperFunctions.dot(fromFrontLeft, -fwd) > negSlack && HelperFunctions.dot(fromRearRight, fwd) > negSlack && HelperFunctions.dot(fromFrontLeft, strafe) > negSlack && HelperFunctions.dot(fromRearRight, -strafe) > negSlack;
    }

    public float getProjected2DExtent(Vector3 projectionVector)
    {
        Vector3 localMax = getMaxExtentsLocal();
        return HelperFunctions.abs(HelperFunctions.dot(localMax.z * getForwardDirection(), projectionVector)) + HelperFunctions.abs(HelperFunctions.dot(getMaxExtentsLocal().x * getStrafeDirection(), projectionVector));
    }

    public int getIgnitionState()
    {
        return _ignitionState;
    }
    public int getIgnitionMaxState()
    {
        return _maxIgnitionState;
    }
    /// <summary>
    /// The all-lights check starts only on a step from 0 to 1. With a maximum of 2, state 0 stops
    /// the engine, 2 starts it and 1 leaves it as it was; with a maximum of 3, states 0 and 1 stop
    /// it and only 3 starts it.
    /// </summary>
    public virtual void setIgnitionState(int state)
    {
        if (_ignitionState == 0 && state == 1)
        {
            _allControlLightsOnTime = Time.time;
        }

        _ignitionState = Mathf.Clamp(state, 0, _maxIgnitionState);
        if (_ignitionState <= (_maxIgnitionState <= 2 ? 0 : 1))
        {
            setEngineRunning(false);
        }
        else if (_ignitionState == _maxIgnitionState)
        {
            setEngineRunning(true);
        }
    }
    public bool areAllControlLightsOn()
    {
        // True only while the ignition stays at 1 and less than 1.5 seconds have passed since that
        // step.
        return _ignitionState == 1 && Time.time - _allControlLightsOnTime < 1.5f;
    }
    public virtual bool isEngineRunning()
    {
        return true;
    }
    public virtual void setEngineRunning(bool run)
    {

    }

    public void setOffRoad(bool offRoad)
    {
        _offRoad = offRoad;
    }
    public bool isOffRoad()
    {
        return _offRoad;
    }

    public void setOnRoadSpline(bool onRoadSpline)
    {
        _onRoadSpline = onRoadSpline;
    }
    public bool isOnRoadSpline()
    {
        return _onRoadSpline;
    }

    public int getLaneIndex()
    {
        return _laneIndex;
    }

    public bool isInsideLane()
    {
        // An offroad vehicle is never reported as inside a lane, whatever the lane flag says.
        return !_offRoad && _insideLane;
    }

    public float getLateralLaneDev()
    {
        return _lateralLaneDev;
    }

    public float getMinLaneMargin()
    {
        return Mathf.Min(_laneMarginLeft, _laneMarginRight);
    }

    public bool isDrivingStreetForward()
    {
        return Vector3.Dot(getSampledStreetTangent(), getForwardDirection()) > 0;
    }

    public float getDistanceToEndOfStreet()
    {
        Street street = getOnStreet();
        if (street == null)
        {
            return -1;
        }
        // Distance left in the driving direction, or -1 when there is no street.
        return isDrivingStreetForward() ? street.getLength() - getOnStreetDistance() : getOnStreetDistance();
    }

    public virtual float getOnStreetForwardFactor()
    {
        return isDrivingStreetForward() ? 1 : -1;
    }

    /// <summary>
    /// Computed at most once per frame and returned as the same list instance every time. A
    /// negative margin means the body overhangs that lane edge, and each lane width of overhang
    /// adds one more neighbour lane. Example: lane 2, left margin -4, lane width 3.5, driving with
    /// the street: lane 1 is added at -4 and lane 0 at -0.5, and the loop stops at 3.0.
    /// </summary>
    public List<int> getAllOccupiedLanes()
    {
        if (_lastFrameCalculatedLanes != Time.frameCount)
        {
            _lastFrameCalculatedLanes = Time.frameCount;
            _occupiedLanes.Clear();
            int lane = getLaneIndex();
            _occupiedLanes.Add(lane);
            if (!isOffRoad())
            {
                //if the car stands partially in another lane, add that lane
                Street st = getOnStreet();
                float marginLeft = _laneMarginLeft;
                int currLane = lane;
                while (marginLeft < 0)
                {
                    // Left is the lower lane index when driving with the street and the higher one
                    // against it.
                    currLane += getOnStreetForwardFactor() > 0 ? -1 : 1;
                    _occupiedLanes.Add(currLane);
                    marginLeft += st.getLaneWidth();
                }
                float marginRight = _laneMarginRight;
                currLane = lane;
                while (marginRight < 0)
                {
                    currLane += getOnStreetForwardFactor() > 0 ? 1 : -1;
                    _occupiedLanes.Add(currLane);
                    marginRight += st.getLaneWidth();
                }
            }
        }
        return _occupiedLanes;
    }

    public float getLateralStreetPos()
    {
        return _lateralStreetPos;
    }

    public Vector3 getSampledStreetPos()
    {
        return _sampledStreetPos;
    }

    public Vector3 getSampledStreetTangent()
    {
        return _sampledStreetTangent;
    }

    public Vector3 getSampledStreetBitangent()
    {
        return _sampledStreetBitangent;
    }

    public void registerVehicleCollider(Collider coll)
    {
        // Only solid colliders on vehicle layers are kept; these are the colliders that
        // calcVehicleDimensions raycasts against.
        if (Layers.Start().AddVehicles().contains(coll.gameObject.layer) && !coll.isTrigger)
        {
            _vehicleColliders.Add(coll);
        }
    }

    public override void setPosition(Vector3 pos)
    {
        // Keeps the current facing.
        setPosition(pos, _trans.forward);
    }

    public override void setForwardDirection(Vector3 forward)
    {
        _trans.forward = forward;
    }

    public virtual void setPosition(Vector3 pos, Vector3 forward)
    {
        _trans.position = pos;
        _trans.forward = forward;
    }

    public void setMinBrakeAmount(float brake) 
    { 
      _minBrakeAmount = Mathf.Clamp01(brake); 
    }

    public float getMinBrakeAmount() 
    { 
      return _minBrakeAmount; 
    }
    public void setVehicleLightState(int state)
    {
        _vehLightState = state;
    }
    public int getVehicleLightState()
    {
        return _vehLightState;
    }
    public int getTotalVehLightStates()
    {
        return 3;
    }
    public int getWindscreenWiperState()
    {
        return _windowWiperState;
    }
    public void setWindscreenWiperState(int state)
    {
        _windowWiperState = Mathf.Clamp(state, 0, 2);
    }

    [HideInInspector]
    public bool isModded;

    public float getStreetSpeedLimit()
    {
        // Converts km/h to m/s: a 50 km/h limit gives about 13.9. The config default is used when
        // there is no street.
        return getOnStreet() != null ? getOnStreet().getSpeedLimitKMH() / 3.6f : Config.data.defaultSpeedLimit / 3.6f;
    }

    /// <summary>
    /// With no wheels this reports none grounded and all grounded. The loop stops early once it has
    /// seen both a grounded and an ungrounded wheel.
    /// </summary>
    public void checkGroundedState(out bool anyGrounded, out bool allGrounded)
    {
        anyGrounded = false;
        allGrounded = true;
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i].wheelCollider.isGrounded)
            {
                anyGrounded = true;
                if (!allGrounded) { break; }
            }
            else
            {
                allGrounded = false;
                if (anyGrounded) { break; }
            }
        }
    }

    public EVP.Wheel[] getWheels()
    {
        return wheels;
    }

    [ContextMenu("Copy Wheels")]
    public void copyWheelsFromVehicleController()
    {
        VehicleController c = GetComponent<VehicleController>();
        if(c != null)
        {
            wheels = c.wheels;
        }
    }

    /// <summary>
    /// Colliders are registered before setup runs, because the dimension raycasts see only
    /// registered colliders. A CollisionDelegate is added to the rigidbody object if it has none.
    /// </summary>
    protected override void onAwake()
    {
        base.onAwake();
        _carVisuals = GetComponent<VehicleExtraVisuals>();

        EVP.VehicleController c = GetComponent<VehicleController>();
        if(c != null)
        {
            wheels = c.wheels;
        }
        setEngineRunning(false);

        _rb = GetComponent<Rigidbody>();
        if(_rb.GetComponent<CollisionDelegate>() == null)
        {
            _rb.gameObject.AddComponent<CollisionDelegate>();
        }

        foreach (Collider coll in GetComponentsInChildren<Collider>())
        {
            registerVehicleCollider(coll);
        }

        if (Registry.executeVehSetup)
        {
            VehicleSetup.instance<Vehicle>(this).setup(this, parseAndSetupVehicle, isModded);
        }
    }

    protected virtual void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Vector3[] corners = new Vector3[4];
            getWorldCorners(ref corners);
            foreach (Vector3 pos in corners)
            {
                Gizmos.DrawCube(pos, Vector.One);
            }
        }
    }

    public virtual void calcVehicleDimensions()
    {
        // Each ray starts 50 units outside the center of mass and points back inward, so the
        // 100-unit raycast crosses the whole body.
        Vector3 centerOfMass = getCenterOfMass();
        //RAYS: 0: right, 1: left, 2: front, 3: rear, 4: above
        Ray[] rays = new Ray[]
       {
         new Ray(centerOfMass + _trans.right*50, -_trans.right),
         new Ray(centerOfMass - _trans.right*50, _trans.right),
         new Ray(centerOfMass + _trans.forward*50, -_trans.forward),
         new Ray(centerOfMass - _trans.forward*50, _trans.forward),
         new Ray(centerOfMass + _trans.up*50, -_trans.up),
         new Ray(centerOfMass - _trans.up*50, _trans.up)
       };

        //for IVehicle we raycast with all colliders that are placed on a layer dedicated to vehicles only!
        for (int i = 0; i < rays.Length; i++)
        {
            bool hit = false;
            foreach (Collider coll in _vehicleColliders)
            {
                RaycastHit rayHit;
                if (!coll.Raycast(rays[i], out rayHit, 100)) { continue; }

                // Distance of the hit from the transform position along the outward side axis; for
                // each side the largest absolute value over all colliders is kept.
                float perp = Vector3.Dot(rayHit.point - _trans.position, -rays[i].direction);
                //if its not initialized with certain value or the perpendicular value is bigger than the so far biggest value override the value
                if (!hit || Mathf.Abs(_dimensions[i]) < Mathf.Abs(perp))
                {
                    _dimensions[i] = perp;
                }
                hit = true;
            }
            if (!hit)
            {
                // A side that no collider hits falls back to 1 so later sizes are not zero.
                _dimensions[i] = 1;
                Debug.LogError(name + ": Did not hit any collider where at least one hit is actually expected and needed!", gameObject);
            }
        }

        // Offset of the box middle from the transform position. Example: right 1.0 and left 0.8
        // give x 0.1; front 2.5 and rear 2.0 give z 0.25.
        _localExtentsCenter.x = (getSizeExtentRight() - getSizeExtentLeft()) * 0.5f;
        _localExtentsCenter.y = (getSizeExtentUpper() - getSizeExtentLower()) * 0.5f;
        _localExtentsCenter.z = (getSizeExtentFront() - getSizeExtentRear()) * 0.5f;

        // Larger half-extent per axis, which makes a box symmetric about the transform; its length
        // and its XZ length give the two radii.
        _maxExtentsLocal = new Vector3(Mathf.Max(getSizeExtentRight(), getSizeExtentLeft()), Mathf.Max(getSizeExtentUpper(), getSizeExtentLower()), Mathf.Max(getSizeExtentFront(), getSizeExtentRear()));
        _maxExtents = _maxExtentsLocal.magnitude;
        _maxExtentsXZ = HelperFunctions.projOnXZPlane(_maxExtentsLocal).magnitude; 
    }

    public virtual void postVehicleSetup()
    {
        // Takes the snapshot only after setup, when dimensions are known.
        _vehicleDatas[this] = new VehicleData(this);
        StartCoroutine(reinitializePhysics());
    }

    /// <summary>
    /// Keeps the body kinematic for one frame and until the next physics step, then hands it back
    /// to physics.
    /// </summary>
    private IEnumerator reinitializePhysics()
    {
        _rb.isKinematic = true;

        yield return null;
        yield return new WaitForFixedUpdate();

        _rb.isKinematic = false;
    }
}
