using Rewired;
using UnityEngine;
using RootMotion.FinalIK;

/// <summary>
/// The player's character. While boarded, movement is blocked, the motor is off, and the character
/// is parented to the vehicle.
/// </summary>
public class Driver : Character, GARRETRAFriendSingleton<Company>.Friend
{
    [Tooltip("The transform of the right hand, used for virtual parenting.")]
    [SerializeField]
    private Transform rightHandTransform;

    [SerializeField]
    [RequiredAttribute(FindComponent.None)]
    [Tooltip("If any static object collides with this sphere, the camera near plane is reduced.")]
    private ColliderFinder _staticFinder;

    /// <summary>
    /// Returns true if the driver is near static geometry, else false.
    /// </summary>
    public bool isNearStaticGeometry()
    {
        return _staticFinder && _staticFinder.foundObjects().Count > 0;
    }

    /// <summary>
    /// Returns the right hand of the character, if there is any.
    /// </summary>
    public Transform getRightHand()
    {
        return rightHandTransform;
    }

    #region driving a vehicle
    private Vehicle _drivenVehicle;
    private Vehicle _lastDrivenVehicle;

    /// <summary>
    /// Returns true when we are driving a vehicle, else false.
    /// </summary>
    public bool isDriving()
    {
        return _drivenVehicle != null;
    }

    /// <summary>
    /// Returns the vehicle we are currently driving.
    /// </summary>
    public Vehicle getDrivenVehicle()
    {
        return _drivenVehicle;
    }

    /// <summary>
    /// Returns the vehicle we last time were driving.
    /// </summary>
    public Vehicle getLastDrivenVehicle()
    {
        return _lastDrivenVehicle;
    }
    #endregion driving a vehicle

    #region driving behavior
    private InputBehavior _driveBehavior;

    /// <summary>
    /// Gets the driving behavior.
    /// </summary>
    public InputBehavior getDrivingBehavior()
    {
        return _driveBehavior;
    }

    /// <summary>
    /// Sets the drivin behavior.
    /// </summary>
    public void setDrivingBehavior(InputBehavior drivingBehavior)
    {
        // When not driving, the behavior is only stored and is added to the vehicle on boarding.
        if (drivingBehavior == _driveBehavior)
            return;

        if (isDriving())
        {
            if (_driveBehavior != null)
                _drivenVehicle.removeBehavior(_driveBehavior);

            if (drivingBehavior != null)
                _drivenVehicle.addBehavior(drivingBehavior);
        }
        _driveBehavior = drivingBehavior;
    }
    #endregion driving behavior

    protected override void onAwake()
    {
        base.onAwake();
        // sync the detection radius with the BUSSettingsApplier
        SphereCollider sphereColl = _staticFinder != null ? _staticFinder.GetComponent<SphereCollider>() : null;
        if (sphereColl != null)
        {
            sphereColl.radius = BUSSettingsApplier.radiusForMaxNearPlane;
        }
        else
        {
            Debug.LogWarning("No sphere collider for static collider checks found!", gameObject);
        }
    }

    protected virtual void Update()
    {
        // Applies the move vector computed in FixedUpdate. CharMotor ignores it while disabled,
        // i.e. while boarded.
        _motor.moveNonAgent(getCurrMoveVector());
    }

    public void boardVehicle(Vehicle v, InputBehavior drivingBehavior)
    {
        if (v == null) //no vehicle, no boarding.
            return;

        if (isDriving())
            return;

        // This runs before _drivenVehicle is set, so isDriving is still false and the behavior is
        // added only once, below.
        setDrivingBehavior(drivingBehavior);

        _drivenVehicle = v;
        _lastDrivenVehicle = _drivenVehicle;
        _drivenVehicle.addBehavior(_driveBehavior);
        _drivenVehicle.setDriver(this);
        blockMovement(true);
        setSitting(true);
        parentTo(v.transform);
        setPosition(getDrivenVehicle().getDriverSeatPosition());
        setForwardDirection(getDrivenVehicle().getForwardDirection());
        // Snaps the mesh to the seat direction without smoothing.
        applyHeadDir(false);
        enableCharController(false);
        // Sent after setDriver, so listeners such as DriverIK can already read getDrivenVehicle.
        Messenger<GameObject>.Invoke<SoundEvent>(SoundEvent.onEnterCockpit, gameObject, gameObject);
    }

    public void unboardVehicle(Vector3 pos, Vector3 forward, bool force)
    {
        if (!isDriving())
            return;

        Bus bus = _drivenVehicle as Bus;
        // Unless forced, leaving requires the vehicle below 0.1 m/s and either the permanent
        // handbrake at or above 0.5 or, for a Bus, its bus-stop brake.
        if (!force && (_drivenVehicle.getVelocity().sqrMagnitude > 0.01f || (_drivenVehicle.getPermaHandbrakeInput() < 0.5 && (bus == null || !bus.getBusstopBrake()))))
        {
            Messenger<GameObject>.Invoke<MsgEvent>(MsgEvent.onFailedToLeaveCockpit, this.gameObject, _drivenVehicle.gameObject);
            return;
        }
        // Unparent before placing, so the exit position is not tied to the vehicle.
        parentTo(null);
        setPosition(pos);
        setForwardDirection(forward, true);
        _drivenVehicle.removeBehavior(_driveBehavior);
        _drivenVehicle.setDriver(null);
        // _lastDrivenVehicle is kept, so the previous vehicle is still reachable after leaving.
        _drivenVehicle = null;
        blockMovement(false);
        setSitting(false);
        enableCharController(true);

        Messenger<GameObject>.Invoke<SoundEvent>(SoundEvent.onLeaveCockpit, gameObject, this.gameObject);
        Messenger<GameObject>.Invoke<MsgEvent>(MsgEvent.onSuccesfullyLeaveCockpit, this.gameObject, this.gameObject);
    }

    #region bus
    private bool _inCashierMode;

    /// <summary>
    /// Returns if driver is cashier.
    /// </summary>
    public bool inCashierMode()
    {
        return _inCashierMode;
    }

    /// <summary>
    /// Set driver to be a cashier
    /// </summary>
    public void setCashierMode(bool enable)
    {
        _inCashierMode = enable;
    }
    #endregion bus
}
