using System;
using System.Collections.Generic;
using UnityEngine;

public class DriverInputBehavior : DefaultInputBehavior
{
    private VehicleInputBehavior _currentDrivingBehavior = null;

    public DriverInputBehavior() : base(1000) { }

    /// <summary>
    /// Fetches the current driving input behavior from the PlayerController
    /// and returns whether the behavior changed
    /// </summary>
    /// <returns></returns>
    public bool fetchInputDrivingBehavior()
    {
        // Compares by reference. It returns true only when PlayerController hands out a different
        // behavior instance than the cached one.
        if (_currentDrivingBehavior == PlayerController.fetchInputDrivingBehavior())
            return false;
        _currentDrivingBehavior = PlayerController.fetchInputDrivingBehavior();
        return true;
    }
    
    /// <summary>
    /// Returns the current driving input behavior (vehicle type)
    /// Does not fetch the behavior, in other words: might be slowly outdated
    /// </summary>
    public InputBehavior getCurrentDrivingBehavior()
    {
        return _currentDrivingBehavior;
    }

    #region Interactible hints (see executeOn)

    // has to be static so it will be shared even across different Driver puppets
    // not to sure if this is a good workaround
    // it ensures that there will only ever exist one hintbeacon per interactible
    private static Dictionary<Interactible, InteractibleHint> _interactableHintBeacons = new Dictionary<Interactible, InteractibleHint>(32);
    // since the same behavior is used across puppets this nees to be static, too
    private static bool _hintBeaconsActive = false;

    /// <summary>
    /// Whether we should show interactible hints or not
    /// </summary>
    /// <returns></returns>
    private bool showInteractibleHints()
    {
        bool inVehicle = ((Driver)_puppet).isDriving();
        if (inVehicle)
            return _currentDrivingBehavior.getLastCamMode() == CustomSettings.Settings.CameraMode.FirstPerson &&
                   _currentDrivingBehavior.isScreenLocked();
        return isScreenLocked();
    }

    /// <summary>
    /// Helper that ensures only unique and active interactibles have beacons
    /// Should be called every frame
    /// </summary>
    /// <param name="show"></param>
    /// <param name="pos">Defines the center for the interactible overlap/search - defaults to player position</param>
    /// <param name="sizeFactor"></param>
    public static void updateInteractibleHints(bool show, Vector3? pos = null, float sizeFactor = 1.0F)
    {
        // Hints are shown only when the caller asks for them, the setting is on, and no tutorial,
        // demo build or quick menu is active.
        enableInteractibleHints(show && CustomSettings.data.highlightInteractors && !Registry.Tutorial.doingTutorial && !Config.data.isDemoVersion && !GARRETRASingleton<QuickMenuController>.inst.isMenuShowing(), sizeFactor);
        updateInteractiblesCloseby(pos, sizeFactor);
    }

    private static List<Interactible> _tmpToBeDeleted = new List<Interactible>(32);
    private static float _lastInteractibleUpdate = -1.0F;

    private static void updateInteractiblesCloseby(Vector3? pos, float sizeFactor)
    {
        // Throttled to one search every 0.5 s. The initial -1 makes the first call run at once,
        // because -1 + 0.5 is below any Time.time.
        if (_lastInteractibleUpdate + 0.5F > Time.time)
            return;
        _lastInteractibleUpdate = Time.time;

        Vector3 dPos = Registry.player.getPosition();
        if (pos != null)
            dPos = pos.Value;

        // This list is trimmed in the loop below. Interactibles that are already tracked are
        // removed, so only new ones are left to add.
        IList<Interactible> newInter = Interactible.getInteractiblesInRadius(dPos, Config.data.maxInteractionDistance);
        _tmpToBeDeleted.Clear();
        foreach (var kvp in _interactableHintBeacons)
        {
            // interactible also exists in the beacon collection -> nothing needs to change
            if (newInter.Contains(kvp.Key))
                newInter.Remove(kvp.Key);
            // beacon entry not existing in newly found interactibles (e.g. interactible was destroyed) -> needs to be removed later
            else
                _tmpToBeDeleted.Add(kvp.Key); // cannot remove from dir when iterating over it :(
        }

        // add new elements
        for (int ind = 0; ind < newInter.Count; ind++)
        {
            // An id of -1 means "tracked, but no beacon shown". Keeping the entry lets
            // enableInteractibleHints create the beacon later.
            int bid = -1;
            if (_hintBeaconsActive)
                bid = addHintBeacon(newInter[ind], sizeFactor);
            // Dictionary.Add throws on an existing key. It relies on tracked keys having been
            // removed from newInter above.
            _interactableHintBeacons.Add(newInter[ind], new InteractibleHint { id = bid });
        }
        for (int j = 0; j < _tmpToBeDeleted.Count; j++)
        {
            // The beacon must be removed before the entry, because the entry holds the only copy
            // of its id.
            int id = _interactableHintBeacons[_tmpToBeDeleted[j]].id;
            if (id >= 0)
                GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(id);
            _interactableHintBeacons.Remove(_tmpToBeDeleted[j]);
        }
        _tmpToBeDeleted.Clear();
    }

    private static int addHintBeacon(Interactible inter, float sizeFactor)
    {
        return GARRETRASingleton<HintBeaconSystem>.inst.showBeacon(HintBeaconSystem.beacons.interact, inter.getTargetTransform(), null, false, -1.0F, null, false, null, 25.0F,
            sizeFactor);
    }

    /// <summary>
    /// Returns early when the state is unchanged, so beacons are not recreated every frame.
    /// </summary>
    private static void enableInteractibleHints(bool enable, float sizeFactor = 1.0F)
    {
        if (_hintBeaconsActive == enable)
            return;

        _hintBeaconsActive = enable;
        foreach (var kvp in _interactableHintBeacons)
        {
            // A destroyed Unity object compares equal to null. Its beacon is dropped here, and the
            // entry itself goes on the next proximity update.
            if (kvp.Key == null)
            {
                if (kvp.Value.id >= 0)
                    GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(kvp.Value.id);
                // Assigning to kvp.Value.id inside foreach only compiles because InteractibleHint
                // is a class. It changes no dictionary structure, so enumeration stays valid.
                kvp.Value.id = -1;
            }
            else
            {
                if (_hintBeaconsActive)
                    kvp.Value.id = addHintBeacon(kvp.Key, sizeFactor);
                else
                {
                    if (kvp.Value.id >= 0)
                        GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(kvp.Value.id);
                    kvp.Value.id = -1;
                }
            }
        }
    }

    #endregion

    public override void removedFromPuppet(Puppet pup)
    {
        base.removedFromPuppet(pup);

        Driver driver = pup as Driver;
        // Clears the driving behavior so the driver does not keep a vehicle behavior owned by this
        // input.
        if (driver)
            driver.setDrivingBehavior(null);
    }

    public override bool executeBehavior(Puppet pup, float dt)
    {
        base.executeBehavior(pup, dt);

        // get the character's camera mode
        if (pup is Character && FirstPersonCamVolume.isPlayerInAnyVolume())
            _thisFrameCamMode = CustomSettings.Settings.CameraMode.FirstPerson;

        // game is not inside the menus
        if (!GARRETRASingleton<QuickMenuController>.inst.isMenuShowing()) {
            pup.setForwardInput(InputSetup.getExponentialAxis(InputSetup.ExpAxis.forward));
            pup.setStrafeInput(InputSetup.getExponentialAxis(InputSetup.ExpAxis.lateral));
        }

        executeOnCharacter(pup as Character);
        executeOnDriver(pup as Driver);

        // In first person the hint search is centred on the camera, otherwise on the puppet.
        // Beacons are scaled to 0.3 while driving.
        updateInteractibleHints(showInteractibleHints(),
                _thisFrameCamMode == CustomSettings.Settings.CameraMode.FirstPerson ? getCameraPosition() : pup.getPosition(),
                pup is Driver && (pup as Driver).isDriving() ? 0.3f : 1.0f);

        return true;
    }

    private void executeOnCharacter(Character character)
    {
        if (character == null)
            return;

        character.setForwardDirection(_cameraDirection);
        character.setRunning(InputSetup.GetButton("Sprint"));

        // hide mesh in first person, or when nobody is in bus AND local player is within bus -> so character does not block driver view
        Vector3 pos = character.getPosition();
        Vector3 camPos = GARRETRACamera.main.transform.position;
        // Squared horizontal distance, ignoring height. Below 0.5 means the camera is within about
        // 0.71 m of the character in x/z.
        bool inBusInFistPerson = ((pos.x - camPos.x) * (pos.x - camPos.x) + (pos.z - camPos.z) * (pos.z - camPos.z)) < 0.5;
        character.hideMesh(inBusInFistPerson || _thisFrameCamMode == CustomSettings.Settings.CameraMode.FirstPerson);
    }

    private Collider _driverCollider = null;
    private bool _wasDriving = false;

    private void executeOnDriver(Driver driver)
    {
        if (driver == null)
            return;

        if (_driverCollider == null)
            _driverCollider = driver.GetComponent<Collider>();

        // driver needs to know which behavior he is currently using additionally to 
        // just enqueue a behavior execution
        fetchInputDrivingBehavior();
        // The driver must know its behavior even when it is not driving. The ticket lets the
        // vehicle behavior run only during this frame.
        driver.setDrivingBehavior(_currentDrivingBehavior);
        if (driver.isDriving())
            _currentDrivingBehavior?.giveBehaviorExecutionTicket();

        // interactible picking
        if (isScreenLocked() || (driver.isDriving() && _currentDrivingBehavior.isScreenLocked()))
        {
            // In third person the camera sits _thirdPersonCamDistance behind the player, so the
            // reach grows by that much to stay measured from the player.
            float maxDist = Config.data.maxInteractionDistance +
                            (_thisFrameCamMode == CustomSettings.Settings.CameraMode.ThirdPerson
                                ? _thirdPersonCamDistance
                                : 0);
            // Seated in first person, picking is done in screen space among the interactibles that
            // already have hint entries.
            if (driver.isDriving() && _thisFrameCamMode == CustomSettings.Settings.CameraMode.FirstPerson && _interactableHintBeacons != null)
                setFocusedInteractible(interactiblePickingScreenspace(GARRETRACamera.main, maxDist, driver, _interactableHintBeacons));
            else
            {
                Collider collToBeIgnored = _driverCollider;
                setFocusedInteractible(interactiblePicking(GARRETRACamera.main, maxDist, driver, ignoredCollider: collToBeIgnored));
            }
        }
        else
            setFocusedInteractible(null);

        // test if we just entered vehicle ->  set stuff up, so we already have proper camera values when switching to bus behavior (camera otherwise would be behind player)
        if (!_wasDriving && driver.isDriving())
        {
            // On entering, the vehicle camera starts from the current on-foot camera and blends
            // away. Without this it would jump behind the player.
            _currentDrivingBehavior.setCameraTransitionData(getCameraPosition(), getCameraDirection());
            _currentDrivingBehavior.setCameraDirection(getCameraDirection());
        }
        else if (_wasDriving && !driver.isDriving())
        {
            // On leaving, the reverse handoff lets the on-foot camera start where the vehicle
            // camera was.
            setCameraTransitionData(_currentDrivingBehavior.getCameraPosition(), _currentDrivingBehavior.getCameraDirection());
            setCameraDirection(_currentDrivingBehavior.getCameraDirection());
        }
        // Forcing hints off on every enter or exit makes the next enable recreate beacons with the
        // new size factor (0.3 or 1.0). Otherwise the early return keeps the old size.
        if (_wasDriving != driver.isDriving())
            enableInteractibleHints(false);
        // Must follow the transition checks above, which compare against the previous frame's
        // state.
        _wasDriving = driver.isDriving();

        // driving behavior execute
        if (driver.isDriving())
        {
            driver.setForwardDirection(driver.getDrivenVehicle().getForwardDirection());
            driver.setUpVector(driver.getDrivenVehicle().getUpVector());

            // Hotkeys run against the vehicle. The returned components decide whether manual
            // engine toggling is allowed.
            var comps = executeHotkeys(driver.getDrivenVehicle(), driver);

            // we still want to be able to manually control the engine
            // unless we really want to manually algorithmically turn it on anyways
            if (comps.Find(x => x is TurnEngineOnInteractor) == null && InputSetup.GetButtonDown("Engine Toggle"))
                driver.getDrivenVehicle().setEngineRunning(!driver.getDrivenVehicle().isEngineRunning());
        }
        // player not in vehicle
        else
        {
            // On foot, the player's own hotkeys run, plus those of the bus whose first-person
            // volume contains the player.
            executeHotkeys(driver, driver);
            FirstPersonCamVolume fpVol = FirstPersonCamVolume.getVolumeOfPlayer();
            if (fpVol != null)
            {
                Bus bus = fpVol.GetComponentInParent<Bus>();
                if (bus != null)
                {
                    executeHotkeys(bus, driver);
                }
            }
        }
    }

    // overriding this method is sadly necessary because of ordering in the ExecuteOn:
    // problem is: as soon as the Behavior detects that it has changed, it will set a new cam data
    // since I want the camera to know where it has been before it would need to be set in behavior already
    // and not inside the EmployeeDriver. Hacky, but worky :|
    public override void updateCameraFor(Puppet pup)
    {
        Driver d = pup as Driver;
        if (d != null && d.isDriving() && d.getDrivingBehavior() != null)
        {
            InputBehavior ib = d.getDrivingBehavior();
            // While driving, the vehicle behavior computes the camera for the vehicle. Its result
            // is copied here so this behavior reports the same camera.
            ib.updateCameraFor(d.getDrivenVehicle());
            _cameraDirection = ib.getCameraDirection();
            _cameraPosition = ib.getCameraPosition();

            updateSmoothedPivotNow(pup);
        } else
            base.updateCameraFor(pup);
    }

    public override void setCameraTransitionData(Vector3 pos, Vector3 dir)
    {
        base.setCameraTransitionData(pos, dir);

        Driver d = _puppet as Driver;
        // Forwards the transition to the active vehicle behavior, which is the one producing the
        // camera while driving.
        if (d != null && d.isDriving() && d.getDrivingBehavior() != null)
            d.getDrivingBehavior()?.setCameraTransitionData(pos, dir);
    }
}
