using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for a fun mission.
/// </summary>
public abstract class FunMissionController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend, GARRETRAFriendSingleton<PlayerObserver>.Friend, GARRETRAFriendSingleton<FunMissionOverlayController>.Friend, GARRETRAFriendSingleton<BusAnnouncementsManager>.Friend {

    #region Overridable methods

    /// <summary>
    /// Sets up and shows the starting dialogue.
    /// </summary>
    public abstract void showStartingDialogue();

    /// <summary>
    /// Triggers next goal.
    /// </summary>
    /// <param name="goalIndex">Goal index (0 = first goal).</param>
    public abstract void goalReached(int goalIndex);

    #endregion Overridable methods

    /// <summary>
    /// Marker transform where the mission should start.
    /// </summary>
    [SerializeField]
    protected Transform startTransform;

    /// <summary>
    /// NPC pedestrian trigger which starts the mission.
    /// </summary>
    [SerializeField]
    private GameObject triggerNPC;

    /// <summary>
    /// Goals for bus race.
    /// </summary>
    [SerializeField]
    protected List<BusRaceGoal> busRaceGoals = new List<BusRaceGoal>();

    /// <summary>
    /// Money which will be paid if mission completed.
    /// </summary>
    [SerializeField]
    protected int moneyReward = 20000;

    /// <summary>
    /// While false, touching the trigger NPC shows the starting dialogue.
    /// </summary>
    protected bool _isStarted = false;
    /// <summary>
    /// -1 means no goal reached yet.
    /// </summary>
    protected int _currentGoalIndex = -1;

    protected float _oldTime = 0;
    protected float _currentTime = 0;

    /// <summary>
    /// Key and value strings handed to the overlay's updateWith.
    /// </summary>
    protected Dictionary<string, string> _updateValues;

    protected AIDirector _aiDirector;

    /// <summary>
    /// Sets up the pre-start state and the overlay values.
    /// </summary>
    protected override void onAwake() {
        // Goals get their index and are hidden before any mission starts.
        setPreStartState();
        _updateValues = new Dictionary<string, string>();
    }

    protected override void onStart() {
        _aiDirector = GameSessionManager.inst.getIngameController().aiDirector;
    }

    /// <summary>
    /// Sets up state before mission is started.
    /// </summary>
    protected void setPreStartState() {
        _isStarted = false;

        for (int i = 0; i < busRaceGoals.Count; i++) {
            busRaceGoals[i].init(i, this);
            busRaceGoals[i].gameObject.SetActive(false);
        }

        _currentTime = 0;
        _oldTime = 0;
    }

    /// <summary>
    /// Starts the mission.
    /// </summary>
    protected virtual void startFunMission() {
        // Announcements stay disabled for the whole mission; stopMission turns them back on.
        if (GARRETRAFriendSingleton<BusAnnouncementsManager>.instance<FunMissionController>(this)) {
            GARRETRAFriendSingleton<BusAnnouncementsManager>.instance<FunMissionController>(this).enabled = false;
        }
    }

    #region Fun Mission Bus and Driver start and end position

    //Stored position.
    private Vector3 _driverPreStartPos = Vector3.zero;
    /// <summary>
    /// Default directions used if the bus was never moved to the start.
    /// </summary>
    private Vector3 _driverPreStartForward = Vector3.forward;
    private Vector3 _busPreStartPos = Vector3.zero;
    private Vector3 _busPreStartForward = Vector3.forward;

    /// <summary>
    /// Move the bus and driver to his starting position of the mission.
    /// </summary>
    public void moveBusAndDriverToStart() {
        Driver driver = Registry.player;

        if (driver == null) {
            return;
        }

        // Stored before any move so moveBusAndDriverToPreMissionPos can put things back. If no bus
        // is found, only the driver's position is updated and nothing moves.
        _driverPreStartPos = driver.getPosition();
        _driverPreStartForward = driver.getForwardDirection();

        Bus bus = driver.getLastDrivenVehicle() as Bus;

        // Falls back to the first spawned bus when the driver has not driven one.
        if (bus == null && Registry.spawnedBusses.Count > 0) {
            bus = Registry.spawnedBusses[0];
        }

        if (bus == null) {
            Debug.Log("No bus found to board for fun mission", gameObject);
            return;
        }

        _busPreStartPos = bus.getPosition();
        _busPreStartForward = bus.getForwardDirection();

        //Disable trigger NPC
        triggerNPC.SetActive(false);

        // Place the bus first, then board, then set it ready to drive in gear D.
        bus.setPosition(startTransform.position, startTransform.forward);
        driver.boardVehicle(bus, driver.getDrivingBehavior());
        bus.setIgnitionState(bus.getIgnitionMaxState());
        bus.setEngineRunning(true);
        bus.setVehicleLightState(2);
        bus.setPermaHandbrakeInput(0);
        bus.setGear(Vehicle.Gears.D);

        // The camera jumps to the new pivot, then LOD is fully updated so the area around the
        // start is ready.
        GARRETRACamera.main.transform.position = Registry.player.getCameraPivotPosition();
        GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<FunMissionController>(this).forceCompleteUpdate();
    }

    /// <summary>
    /// Move the bus and driver to his stored position before starting.
    /// </summary>
    public void moveBusAndDriverToPreMissionPos() {
        StartCoroutine(moveBusAndDriverToPreMissionPosCo());
    }

    private System.Collections.IEnumerator moveBusAndDriverToPreMissionPosCo() {
        Driver driver = Registry.player;

        if (driver == null) {
            yield break;
        }

        //First unboard
        if (driver.isDriving()) {
            // Unboard straight at the stored driver position.
            driver.unboardVehicle(_driverPreStartPos, _driverPreStartForward, true);
        }

        //Wait for drivers actions to take effect
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        //Then wait a fixed update, the DriverInputBehavior removes the vehicle from target on unboarding
        driver.setPosition(_driverPreStartPos);
        driver.setForwardDirection(_driverPreStartForward);

        Bus bus = driver.getLastDrivenVehicle() as Bus;

        if (bus == null && Registry.spawnedBusses.Count > 0) {
            bus = Registry.spawnedBusses[0];
        }

        if (bus == null) {
            Debug.Log("There was no last driven or any spawned bus!");
            yield break;
        }

        // The bus is restored after the driver, using the same bus lookup as at the start.
        bus.setPosition(_busPreStartPos, _busPreStartForward);

        //Needs to be set, so that the driver may successfully board after the mission
        GARRETRACamera.main.transform.position = driver.getCameraPivotPosition();

        //Need to reset some stuff in behaviors
        DriverInputBehavior driverBehavior = PlayerController.getCharacterBehavior() as DriverInputBehavior;

        if (driverBehavior != null) {
            driverBehavior.updateSmoothedPivotNow(driver);
            driverBehavior.resetCameraTransition();
            driverBehavior.getCurrentDrivingBehavior().resetCameraTransition();
        }

        GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<FunMissionController>(this).forceCompleteUpdate();
    }
    #endregion Fun Mission Bus and Driver start and end position

    /// <summary>
    /// Get NPC which triggers start of this mission.
    /// </summary>
    /// <returns>Trigger NPC.</returns>
    public GameObject getTriggerNPC() {
        return triggerNPC;
    }

    /// <summary>
    /// Notify if someone touches the trigger.
    /// </summary>
    /// <param name="col">Collider touching the trigger.</param>
    public void notifyTriggered(Collider col) {

        // Only colliders carrying a Driver count. The dialogue can show again on each entry until
        // the mission starts.
        if (!_isStarted && col.gameObject.GetComponent<Driver>() != null) {

            showStartingDialogue();
        }
    }

    /// <summary>
    /// Ends current fun mission, enables BusAnnouncementsManager.
    /// </summary>
    public virtual void stopMission() {
        if (GARRETRAFriendSingleton<BusAnnouncementsManager>.instance<FunMissionController>(this)) {
            GARRETRAFriendSingleton<BusAnnouncementsManager>.instance<FunMissionController>(this).enabled = true;
        }
    }

    /// <summary>
    /// Is mission started.
    /// </summary>
    /// <returns>Is mission started.</returns>
    public bool isStarted() {
        return _isStarted;
    }

    /// <summary>
    /// Grants the mission reward.
    /// </summary>
    protected System.Collections.IEnumerator grantMissionReward() {
        // The reward is added inside the company's synced operation, the same way challenge
        // rewards are.
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<FunMissionController>(this).performSyncedOperation(() => {
            GARRETRAFriendSingleton<Company>.instance<FunMissionController>(this).addCompanyMoney(moneyReward);
        }));
    }
}
