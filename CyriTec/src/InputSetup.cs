/*
 * Connects the game's input to a single Rewired player, keeps its key bindings in sync with a save
 * file, and handles joystick rumble and joystick connect and disconnect events. onStart adds every
 * controller to player 0, records the default maps, then applies the saved maps or a copy of the
 * current ones. Editing methods (bindKeyMap, unbindKeyMap, removeConflicts) change a controller
 * map and then call reApplyCurrentSettings, which serializes the live maps into _currentControls
 * and applies them again. Joystick maps are stored by RobustGUID rather than Rewired's runtime id,
 * so a controller gets its bindings back after it is reconnected. Static accessors go through
 * _player, so they need onStart to have run first.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;

using Random = UnityEngine.Random;
public class InputSetup : GARRETRAFriendSingleton<InputSetup> {


    /// <summary>
    /// Action names passed as strings to the Rewired player; each must match an action name in the
    /// Rewired input configuration, because every lookup here is by name.
    /// </summary>
    public const string lookXAxis = "LookX";
    public const string lookYAxis = "LookY";
    public const string scrollAxis = "Scroll";
    public const string forwardAxis = "Forward Axis";
	public const string lateralAxis = "Lateral Axis";
	public const string steeringWheelAxis = "Steering Wheel Axis";
    public const string gear = "Gear";

	public const string interact = "Interact";
    public const string lockScreen = "Lock Screen";
	public const string changeCamera = "Change Camera-Mode";
	public const string menu = "Menu";
	public const string sprint = "Sprint";
	public const string map = "Map";
	public const string confirm = "Confirm";
	public const string cashier = "Cashier";
	public const string mirrorView = "Mirror View";
	public const string toggleQuickMenu = "Toggle QuickMenu";

	public const string handBrake = "Hand brake";
	public const string cruiseControl = "Cruise Control";

	public const string unboard = "Exit Vehicle";

	public const string engineOnOff = "Engine Toggle";
	public const string ignitionLeft = "Turn Ignition Left";
	public const string ignitionRight = "Turn Ignition Right";
    public const string ignitionCycle = "Cycle Ignition";

    public const string leftIndicator = "Left Indicator";
	public const string rightIndicator = "Right Indicator";
	public const string warningLight = "Warning Light";
	public const string lightSwitch = "Light Switch";
	public const string kneelingOnOff = "Kneeling";

	public const string doorsFront = "Open Front Doors";
	public const string doorsMiddle = "Open Middle Doors";
	public const string doorsRear = "Open Rear Doors";
	public const string doorsAll = "Open All Doors";
    public const string automatedRamp = "Automated Ramp";



	public const string busstopBrake = "Busstop Brake";
    public const string parkingBrake = "Parking Brake";

	public const string soundHorn = "Sound Horn";
	public const string actionCam = "Action Cam";
	public const string mirrorViewLeft = "Look At Left Mirror";
	public const string mirrorViewRight = "Look At Right Mirror";

	/// <summary>
	/// The same path is used by saveControlsSettings and loadControlsFromFile, so a file written by
	/// one is found by the other. It points to a file named InputSetup in the parent folder of
	/// Application.dataPath.
	/// </summary>
	private static string _saveIdentifier { get { return Application.dataPath + "/../InputSetup"; } }

    /// <summary>
    /// Static and set only in onStart to Rewired player 0. It is null before then, so static calls
    /// such as GetButton made earlier fail, while setXInputRumble and saveControlsSettings return
    /// early instead.
    /// </summary>
    private static Player _player;
    /// <summary>
    /// Filled with overwriteExisting false, so an entry is written once and later updates only add
    /// keyboard, mouse, behavior or joystick entries that are still missing.
    /// </summary>
    private RewiredData _defaultControls;
    /// <summary>
    /// Mirrors the live maps after each edit. This is what applyControlSettings reloads and what
    /// saveControlsSettings writes to disk.
    /// </summary>
    private RewiredData _currentControls;
    /// <summary>
    /// Stays false until checkAllControllers runs, about 2 after onStart. Until then, connect and
    /// disconnect events only update the maps and show no dialogue.
    /// </summary>
    private bool _allControllersChecked;

    /// <summary>
    /// Shared buffer behind getAllConnectedControllers. It is cleared and refilled on every call.
    /// </summary>
    private List<Rewired.Joystick> _connectedJoysticks = new List<Rewired.Joystick>();

	/// <summary>
	/// Blocking disables every map of the player. It also schedules an automatic unblock after 1 *
	/// GARRETRATime.timeScale, and cancelling first means repeated calls restart that timer. Unblocking
	/// with false only re-enables the maps and drops the pending unblock.
	/// </summary>
	public static void blockAllInputs(bool block) {
        _player.controllers.maps.SetAllMapsEnabled(!block);

        // Cancelling before scheduling keeps at most one unblock pending.
        inst.CancelInvoke(inst.unblockAllInputs);
		if (block) {
			inst.Invoke(inst.unblockAllInputs, 1 * GARRETRATime.timeScale); //in case something went wrong when blocking inputs, unblock them after 1 second passed
        }
	}

	private void unblockAllInputs() {
        // Cancels any pending call, so an unblock triggered by a timer or by another path cannot
        // run a second time later.
        inst.CancelInvoke(unblockAllInputs);
        _player.controllers.maps.SetAllMapsEnabled(true);
	}

	//Input methods
    /// Returns the value of the virtual axis identified by axisName.
    public static float GetAxis(string action) {
        return _player.GetAxis(action);
	}

    public static float getRawAxis(string action) {
        return _player.GetAxisRaw(action);
	}

    /// <summary>
    /// Returns true while the virtual button identified by buttonName is held down.
    /// </summary>
    public static bool GetButton(string action) {
        return _player.GetButton(action);
	}

    /// <summary>
    /// Returns true during the frame the user pressed down the virtual button identified by buttonName.
    /// </summary>
    public static bool GetButtonDown(string action) {
        return _player.GetButtonDown(action);
	}

    public static bool GetButtonUp(string action) {
        return _player.GetButtonUp(action);
	}

    /// <summary>
    /// Returns the player's joystick list as it stands, including entries with isConnected false.
    /// getAllConnectedControllers filters those out.
    /// </summary>
    public static IList<Rewired.Joystick> getAllJoysticks() {
        return _player.controllers.Joysticks;
	}

    // Kinda hacky. But the only way to check if last active device is keyboard or a joystick.
    public static Rewired.Controller getLastActiveController() {
        // Rewired returns null until any controller has been used. In that case the keyboard is
        // reported, so callers always get a controller.
        if (_player.controllers.GetLastActiveController() != null) {
            return _player.controllers.GetLastActiveController();
        }
        return _player.controllers.Keyboard;
    }

    /// <summary>
    /// Returns an exponential axis of the given axis.
    /// </summary>
    /// <param name="axis">Axis.</param>
    public static float getExponentialAxis(ExpAxis axis) {
        // An empty action returns -1 after logging. ExpAxis.brake is built with string.Empty, so
        // passing it always takes this path. Other axes read the raw value and leave the curve
        // shaping to CustomSettings.
        if (!string.IsNullOrEmpty(axis.action)) {
			float rawAxis = _player.GetAxisRaw(axis.action);
			return CustomSettings.Settings.getExponentialAxis(rawAxis, axis);
        }

        Debug.LogError(string.Format("This method is not supposed to be used without an axisname! Input: {0}", axis));
		return -1f;
	}

	/// <summary>
	/// Reapplies the defaults captured in updateDefaultControls. _currentControls is not
	/// overwritten here, so the reset reaches disk only once saveControlsSettings serializes the
	/// live maps again.
	/// </summary>
	public void resetToDefault() {
        applyControlSettings(_defaultControls);

		CustomSettings.data.resetFfbSettings();
	}

    protected override void onEnable() {
        base.onEnable();
        // The fallback loop is started on each enable, so rumble is cleared about once a second
        // even when a timed stop coroutine did not finish.
        StartCoroutine(rumbleDisableFallbackCo());
    }

    protected override void onStart() {
        // Get the Rewired Player object for this player.
        _player = ReInput.players.GetPlayer(0);

        // Adds every controller Rewired knows at startup to player 0. Controllers plugged in later
        // are added in onControllerConnected.
        foreach (Rewired.Controller c in ReInput.controllers.Controllers) {
            _player.controllers.AddController(c, true);
        }

        // Must run before the saved file is applied, so that _defaultControls holds Rewired's
        // original maps rather than the user's saved ones.
        updateDefaultControls();

        _currentControls = loadControlsFromFile();
        // With no usable file, the current live maps are copied into _currentControls. Later edits
        // and saves then start from the defaults.
        if (_currentControls == null) {
            serializeControls(ref _currentControls);
        }
        applyControlSettings(_currentControls);

        ReInput.ControllerConnectedEvent += onControllerConnected;
        ReInput.ControllerDisconnectedEvent += onControllerDisconnected;

        // Controllers are only considered connected for a (probably) unknown time after the event has been sent by ReInput
        Invoke(checkAllControllers, 2);
    }

	protected override void onDestroy() {
		// Only the instance that is the live singleton stops rumble and unsubscribes. A duplicate
		// being destroyed leaves the active instance's handlers in place.
		if (inst == this) { //check if super class has been removed
			setXInputRumble(0, 0);
            ReInput.ControllerConnectedEvent -= onControllerConnected;
            ReInput.ControllerDisconnectedEvent -= onControllerDisconnected;
		}
		base.onDestroy();
	}

    private void updateDefaultControls() {
        // Passing false means only missing entries are added. For example, a newly connected
        // joystick's map is recorded as its default, while entries already captured stay as they
        // were.
        serializeControls(ref _defaultControls, false);
    }

    /// <summary>
    /// Handle to the pending stop coroutine, so a new rumble request can cancel the previous stop
    /// timer.
    /// </summary>
    private IEnumerator _stopXInputRumbleCo;
    /// <summary>
    /// Time.time until which rumble is allowed. It starts at -1, so the fallback loop clears rumble
    /// from its first pass.
    /// </summary>
    private float _rumbleUntil = -1f;
    /// <summary>
    /// Fallback to stop rumble in case the player get's paused etc.
    /// </summary>
    private IEnumerator rumbleDisableFallbackCo() {
        while (true) {
            // Compares against Time.time, which is scaled game time, while the wait between passes
            // uses WaitForSecondsRT.
            if (_rumbleUntil < Time.time) {
                setXInputRumble(0, 0);
            }
            yield return WaitForSecondsRT(1);
        }
    }

	/// <summary>
	/// Scales both motors by the overall force feedback strength and clamps them to 0..1. For
	/// example, left 0.8 with strength 1.5 gives 1.2, which is clamped to 1. With force feedback
	/// off, both motors are set to 0 instead.
	/// </summary>
	public void setXInputRumble(float left, float right, float duration = 0.5f) {
		if (_player == null) {
			return;
		}

		if (!CustomSettings.data.forceFeedbackEnabled) {
			left = right = 0;
		}
		else {
			float ffbStrength = CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.OverallStrength);
			left *= ffbStrength;
			right *= ffbStrength;

			left = Mathf.Clamp01(left);
			right = Mathf.Clamp01(right);
		}

		// Stops the previous stop timer, so the latest request decides when rumble ends instead of
		// an older, shorter one.
		if (_stopXInputRumbleCo != null) {
			StopCoroutine(_stopXInputRumbleCo);
		}

        // A negative duration is treated as 0, so _rumbleUntil is never set in the past by the
        // caller.
        duration = Mathf.Max(duration, 0);
        _rumbleUntil = Time.time + duration;

        foreach (Rewired.Joystick joystick in _player.controllers.Joysticks) {
			// Vibration goes to every connected joystick that supports it, not only the last one
			// used.
			if (joystick != null && joystick.isConnected && joystick.supportsVibration) {
                joystick.SetVibration(left, right);
			}
		}

		_stopXInputRumbleCo = stopXInputRumbleCo(duration);
		StartCoroutine(_stopXInputRumbleCo);
	}

    private IEnumerator stopXInputRumbleCo(float delay) {
        yield return WaitForSecondsRT(delay);
		setXInputRumble(0, 0);
	}
    
    private void onControllerConnected(ControllerStatusChangedEventArgs args) {
        // The controller is added to the player before the maps are updated, so its joystick
        // appears in _player.controllers.Joysticks when applyControlSettings looks up its map by
        // RobustGUID.
        _player.controllers.AddController(args.controllerType, args.controllerId, true);

        updateDefaultControls();
        // Falls back to the defaults when no current setup exists, so a new joystick still gets
        // bindings.
        applyControlSettings(_currentControls ?? _defaultControls);

        if (!_allControllersChecked) return; // Connected event might be triggered before asset registers a controller

        Rewired.Joystick joystick = _player.controllers.GetController(args.controllerType, args.controllerId) as Rewired.Joystick;
        if (joystick != null) {
            // The placeholders are numbered out of order: {4} is args.controllerId and {1} to {3}
            // are the hardware fields.
            Debug.Log(string.Format("Connected: {0} with ID: {4}\nGUID: {1} hwID: {2} hwName: {3}",
                                    args.name,
                                    joystick.hardwareTypeGuid,
                                    joystick.hardwareIdentifier,
                                    joystick.hardwareName,
                                    args.controllerId));
        }

        // A new joystick always asks for the dialogue. onControllersChanged still closes it when
        // no joystick is present.
        onControllersChanged(true);
    }

    private void onControllerDisconnected(ControllerStatusChangedEventArgs args) {
        _player.controllers.RemoveController(args.controllerType, args.controllerId);

        if (!_allControllersChecked) return; // Connected event might be triggered before asset registers a controller

        // After a disconnect, the selection dialogue is shown only if the preferred controller is
        // now missing.
        bool showDialogue = !isPreferredControllerConnected();
        onControllersChanged(showDialogue);
    }

    private void checkAllControllers() {
        _allControllersChecked = true;
        // At the first check, the dialogue is shown if the preferred controller is absent or a
        // joystick appears that is not in lastConnectedJoysticks from the previous session.
        bool showMessage = !isPreferredControllerConnected() || wasNewControllerConnected();
        onControllersChanged(showMessage);
    }

    /// <summary>
    /// Returns whether a controller is connected which was the preferred one or the player has no preferred controller (will always be true for keyboard players).
    /// </summary>
    private bool isPreferredControllerConnected() {
        // RobustGUID.ToString gives an empty string only when both parts are empty, which is the
        // NotSet state.
        if (string.IsNullOrEmpty(CustomSettings.data.preferredConnectedController.ToString())) { // Never had a preferred controller so there is no need to show anything
            return true;
        }

        // Uses RobustGUID.Equals, so a connected joystick counts as preferred if its non-empty
        // Rewired GUID matches or its productGUID matches.
        if (!_player.controllers.Joysticks.Contains(javelinJoystick => javelinJoystick.isConnected &&
                                                   Equals(CustomSettings.data.preferredConnectedController, 
                                                          javelinJoystick.getRobustGUID()))) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns whether a new controller has been connected (start of the game or while running).
    /// </summary>
    private bool wasNewControllerConnected() {
        return _player.controllers.Joysticks.Contains(javelinJoystick => javelinJoystick.isConnected &&
                                                      !CustomSettings.data.lastConnectedJoysticks.Contains(javelinJoystick.getRobustGUID()));
    }

    private void onControllersChanged(bool showDialogue) {
        // The connected joystick list is saved on every change, so the next session's
        // wasNewControllerConnected compares against the latest set.
        CustomSettings.data.updateConnectedJoysticks(_player.controllers.Joysticks);
        CustomSettings.save();

        // DialogueManager may not exist in every scene. Without it, only the joystick list is
        // saved.
        if (GARRETRASingleton<DialogueManager>.inst) { // If in menu or game display / hide the message to select the controller the player is currently using
            // The dialogue opens only when requested and at least one joystick is present.
            // Unplugging the last joystick therefore closes it even when showDialogue is true.
            if (showDialogue && _player.controllers.joystickCount > 0) {
                GARRETRASingleton<DialogueManager>.inst.openPrefControllerDialogue();
            }
            else {
                GARRETRASingleton<DialogueManager>.inst.closePrefControllerDialogue();
            }
        }
    }

    /// <summary>
    /// Gets the first assigned key or button of the given action combined with any axis range.
    /// </summary>
    public static string getAssignedButton(string action) {
        // Searches across all of the player's maps and returns the first button binding. An
        // unbound action yields an empty string instead of null.
        ActionElementMap actionElementMap = _player.controllers.maps.GetFirstButtonMapWithAction(action, true);
        return actionElementMap == null ? string.Empty : actionElementMap.elementIdentifierName;
    }

    /// <summary>
    /// Gets the key or button of the given action combined with either the positive, negative or any axis range.
    /// Assumes that all actions of that type are stored "after" each other and sorted by axis contribution. (Rewired does that in loading/applying controls tho).
    /// </summary>
    public string getAssignedButton(Rewired.Controller controller, InputAction action, int elementIndex = 0, Pole axisContribution = Pole.Positive) {
        // For axis actions, elementIndex counts only the elements that match axisContribution. For
        // other actions, it indexes the action's element list directly.
        var map = getOrCreateMap(controller);
        var mapElements = map.GetElementMapsWithAction(action.id);

        if (mapElements != null) {   
            if (action.type == InputActionType.Axis) {
                var actionElementMap = findAxisElementMap(elementIndex, axisContribution, mapElements);

                if (actionElementMap != null) {
                    string range = string.Empty;
                    // Only axis elements get a range suffix: a full range adds nothing, a positive
                    // half adds " +", and a negative half adds " -". For example, a negative half
                    // of an element named "Stick X" becomes "Stick X -".
                    if (actionElementMap.elementType == ControllerElementType.Axis) {
                        range =  actionElementMap.axisRange == AxisRange.Full ? string.Empty : 
                                    actionElementMap.axisRange == AxisRange.Positive ? " +" : " -";
                    }
                    return actionElementMap.elementIdentifierName + range;
                }
            }
            else {
                // An index past the end returns an empty string instead of throwing.
                var actionElementMap = mapElements.Length <= elementIndex ? null : mapElements[elementIndex];
                return actionElementMap == null ? string.Empty : actionElementMap.elementIdentifierName;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the first located element map of the given action on the given controller.
    /// </summary>
    public ActionElementMap getElementMap(Rewired.Controller controller, InputAction action, int elementIndex = 0, Pole axisContribution = Pole.Positive) {
        var map = getOrCreateMap(controller);
        var mapElements = map.GetElementMapsWithAction(action.id);

        if (mapElements != null) {
            // Uses the same element indexing as getAssignedButton, so both return the same binding
            // for the same arguments.
            if (action.type == InputActionType.Axis) {
                var axisElementMap = findAxisElementMap(elementIndex, axisContribution, mapElements);
                return axisElementMap;
            }

            var actionElementMap = mapElements.Length <= elementIndex ? null : mapElements[elementIndex];
            return actionElementMap;
        }

        return null;
    }

    /// <summary>
    /// Counts only the elements that match the pole. With elements [A split Positive, B split
    /// Negative, C Normal axis], asking for Negative index 1 skips A, counts B as 0 and returns C
    /// as 1. It returns null when fewer elements match.
    /// </summary>
    private static ActionElementMap findAxisElementMap(int elementIndex, Pole axisContribution, ActionElementMap[] mapElements) {
        int axisElementIndex = 0;
        for (int i = 0; i < mapElements.Length; i++) {
            var actionElementMap = mapElements[i];

            if (matchesAxisContribution(axisContribution, actionElementMap)) {
                if (elementIndex == axisElementIndex) {
                    return actionElementMap;
                }
                
                axisElementIndex++;
            }
        }

        return null;
    }

	private static bool matchesAxisContribution(Pole axisContribution, ActionElementMap element) {
        // A Normal axis contributes to both poles, so it matches either pole. Split elements match
        // only their own contribution.
        return element.axisType == AxisType.Normal || element.axisContribution == axisContribution;
    }

    /// <summary>
    /// Returns the ControllerMap for the given controller and creates it if it doesn't exist.
    /// </summary>
    public ControllerMap getOrCreateMap(Rewired.Controller controller) {
        // Always uses map category 0 and layout 0. Bindings in other categories or layouts are not
        // seen by the methods that use this map.
        ControllerMap map = _player.controllers.maps.GetMap(controller.type, controller.id, 0, 0);
        if (map == null) {
            _player.controllers.maps.AddEmptyMap(controller.type, controller.id, 0, 0);
        }
        
        // Looked up again after AddEmptyMap, because the first result is null on that path.
        map = _player.controllers.maps.GetMap(controller.type, controller.id, 0, 0);
        if (map == null) {
            Debug.LogError("InputSetup: Could neither find nor create a map for controller '" + controller + "'.");
        }
        return map;
    }

    /// <summary>
    /// Gets the action with the given name. Same as ReInput.mapping.GetAction(actionName). This is the fastest path to get an action
    /// </summary>
    public static InputAction getActionByName(string actionName) {
        return ReInput.mapping.GetAction(actionName);
    }

    public Rewired.Controller getKeyboardController() {
        return _player.controllers.Keyboard;
    }

    public Rewired.Controller getMouseController() {
        return _player.controllers.Mouse;
    }

    /// <summary>
    /// Returns all currently connected joysticks.
    /// </summary>
    public IList<Rewired.Joystick> getAllConnectedControllers() {
        // The returned read-only view wraps this same list, so a later call changes what an
        // earlier caller sees.
        _connectedJoysticks.Clear();
        
        foreach (Rewired.Joystick joystick in _player.controllers.Joysticks) {
            if (joystick.isConnected)
                _connectedJoysticks.Add(joystick);
        }

        return _connectedJoysticks.AsReadOnly();
    }

    /// <summary>
    /// Polls the given controller for the first element (button) currently being pressed.
    /// </summary>
    public ControllerPollingInfo PollControllerForAssignment(Rewired.Controller controller) {
        // Keyboard and mouse are polled through ReInput's global controllers, and joysticks
        // through the player. Any other controller type returns an empty polling info.
        switch (controller.type) {
            case ControllerType.Keyboard:
                return ReInput.controllers.Keyboard.PollForFirstKeyDown();         
            case ControllerType.Joystick:
                return _player.controllers.polling.PollControllerForFirstElementDown(controller.type, controller.id);
            case ControllerType.Mouse:
                return ((ControllerWithAxes)ReInput.controllers.Mouse).PollForFirstElementDown();
        }

        return new ControllerPollingInfo();
    }

    private static ElementAssignmentConflictCheck createElementAssignmentConflictCheck(Rewired.Controller controller,
                                                                                InputAction action,
                                                                                Pole axisContribution,
                                                                                ControllerPollingInfo pollingInfo,
                                                                                ControllerMap controllerMap) {
        ElementAssignmentConflictCheck conflictCheck = new ElementAssignmentConflictCheck();
        // The default instance is replaced on every branch. Keyboard checks use the polled key
        // with no modifiers, matching how bindKeyMap assigns keys.
        if (controller.type == ControllerType.Keyboard) {
            conflictCheck = new ElementAssignmentConflictCheck(_player.id,
                                                               controller.type,
                                                               controller.id,
                                                               controllerMap.id,
                                                               pollingInfo.keyboardKey,
                                                               ModifierKeyFlags.None,
                                                               action.id,
                                                               axisContribution);
        }
        else {
            if (pollingInfo.elementType == ControllerElementType.Axis) {
                // A polled axis is checked as a half axis on the side that moved, the same range
                // that bindKeyMap assigns.
                AxisRange axisRange = pollingInfo.axisPole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative;
                conflictCheck = new ElementAssignmentConflictCheck(_player.id,
                                                                   controller.type,
                                                                   controller.id,
                                                                   controllerMap.id,
                                                                   pollingInfo.elementIdentifierId,
                                                                   axisRange,
                                                                   action.id,
                                                                   axisContribution);
            }
            else {
                conflictCheck = new ElementAssignmentConflictCheck(_player.id,
                                                                   controller.type,
                                                                   controller.id,
                                                                   controllerMap.id,
                                                                   pollingInfo.elementIdentifierId,
                                                                   action.id,
                                                                   axisContribution);
            }
        }

        return conflictCheck;
    }

    public bool causesConflict(Rewired.Controller controller, InputAction action, Pole axisContribution, int elementIndex, ControllerPollingInfo pollingInfo) {
        var controllerMap = getOrCreateMap(controller);
        ElementAssignmentConflictCheck conflictCheck = createElementAssignmentConflictCheck(controller, action, axisContribution, pollingInfo, controllerMap);
        return controllerMap.DoesElementAssignmentConflict(conflictCheck);
    }

    public void removeConflicts(Rewired.Controller controller, InputAction action, Pole axisContribution, int elementIndex, ControllerPollingInfo pollingInfo) {
        var controllerMap = getOrCreateMap(controller);
        ElementAssignmentConflictCheck conflictCheck = createElementAssignmentConflictCheck(controller, action, axisContribution, pollingInfo, controllerMap);
        controllerMap.RemoveElementAssignmentConflicts(conflictCheck);

		// For joysticks, the id is recorded before serializing, so this joystick's edited map is
		// the one stored under its GUID.
		reApplyCurrentSettings(controller as Rewired.Joystick);
    }

    /// <summary>
    /// Tries to replace the assignment based on the given parameters, if there is no such assignment than a new assignment is created.
    /// </summary>
    public bool bindKeyMap(Rewired.Controller controller, InputAction action, Pole axisContribution, int elementIndex, ControllerPollingInfo pollingInfo) {
        var controllerMap = getOrCreateMap(controller);

        if (controllerMap != null) {
            var newElementAssignment = new ElementAssignment();
            var mapElements = controllerMap.GetElementMapsWithAction(action.id);

            if (controller.type == ControllerType.Keyboard) {
                // The assignment is built the same way as in createElementAssignmentConflictCheck,
                // so a conflict check made just before describes this binding.
                newElementAssignment = ElementAssignment.KeyboardKeyAssignment(pollingInfo.keyboardKey, ModifierKeyFlags.None, action.id, axisContribution);
            }
            else {
                if (pollingInfo.elementType == ControllerElementType.Axis) {
                    AxisRange axisRange = pollingInfo.axisPole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative;
                    newElementAssignment = ElementAssignment.SplitAxisAssignment(pollingInfo.elementIdentifierId, axisRange, action.id, axisContribution);
                }
                else {
                    newElementAssignment = ElementAssignment.ButtonAssignment(pollingInfo.elementIdentifierId, action.id, axisContribution);
                }
            }

            // When an element already exists at that index, its id is copied into the assignment
            // so ReplaceOrCreateElementMap replaces it. Otherwise a new element is added. For axis
            // actions, the bounds check uses the total count, and findAxisElementMap may still
            // return null.
            if (mapElements != null && mapElements.Length > elementIndex) {
                if (action.type == InputActionType.Axis) {
                    var actionElementMap = findAxisElementMap(elementIndex, axisContribution, mapElements);
                    if (actionElementMap != null) {
                        newElementAssignment.elementMapId = actionElementMap.id;
                    }
                }
                else {
                    newElementAssignment.elementMapId = mapElements[elementIndex].id;
                }
            }
            controllerMap.ReplaceOrCreateElementMap(newElementAssignment);

            // The new binding is written to _currentControls right away but reaches disk only
            // through saveControlsSettings.
            reApplyCurrentSettings(controller as Rewired.Joystick);

            return true;
        }
        Debug.LogError("InputSetup: There could no controller mapping be found!");
        return false;
    }

    /// <summary>
    /// Unbinds the key map. Returns success (might return false if there is no mapping with the given parameters).
    /// </summary>
    public bool unbindKeyMap(Rewired.Controller controller, InputAction action, Pole axisContribution, int elementIndex) {
        var controllerMap = getOrCreateMap(controller);

        if (controllerMap != null) {
            int axisElementIndex = 0;
            var mapElements = controllerMap.GetElementMapsWithAction(action.id);

            // An action with no elements counts as already unbound. It returns true without
            // serializing again.
            if (mapElements == null) return true;

            if (action.type == InputActionType.Axis) {
                // Walks every element and deletes only the one whose matching-pole position equals
                // elementIndex. An index past the matches deletes nothing but still returns true.
                for (int i = 0; i < mapElements.Length; i++) {
                    var actionElementMap = mapElements[i];
                    if (matchesAxisContribution(axisContribution, actionElementMap)) {
                        if (axisElementIndex == elementIndex) {
                            controllerMap.DeleteElementMap(actionElementMap.id);
                        }
                        axisElementIndex++;
                    }
                }
            }
            else {
                if (mapElements.Length > elementIndex) {
                    controllerMap.DeleteElementMap(mapElements[elementIndex].id);
                }
            }

            reApplyCurrentSettings(controller as Rewired.Joystick);

            return true;
        }

        Debug.LogError("InputSetup: There could no controller mapping be found!");
        return false;
    }

    /// <summary>
    /// Serializes whole Input map settings (binding & sensitivity) for all controllers and saves them to disk. 
    /// </summary> 
    public void saveControlsSettings() {
        if (_player == null) return;

        // Serializing first makes the file match the live maps, including changes not yet made
        // through reApplyCurrentSettings.
        serializeControls(ref _currentControls);
        if (_currentControls == null) {
            Debug.LogError("Current control setup could not be gathered!", gameObject);
            return;
        }

        try {
            // Any exception from serializing or writing is caught and logged, so a failed save
            // leaves the old file and the game running.
            ES2.SaveRaw(GARRETRASerializer.Serialize(_currentControls, true), _saveIdentifier);
        }
        catch {
            Debug.LogError("Saving controls setup failed!", gameObject);
        }
    }

    /// <summary>
    /// Each map and behavior is stored as Rewired XML text. Joystick maps are keyed by RobustGUID,
    /// so an entry survives the joystick's runtime id changing.
    /// </summary>
    public class RewiredData {
        public string keyboardMap;
        public string mouseMap;
        /// <summary>
        /// RobustGUID.GetHashCode is constant, so every key shares one bucket and lookups rely on
        /// Equals. A joystick whose Rewired GUID or productGUID matches finds the entry.
        /// </summary>
        public Dictionary<RobustGUID, string> joystickMaps;

        public Dictionary<int, string> inputBehaviors;
    }

    /// <summary>
    /// Maps a joystick's GUID to the runtime id of the joystick last edited with it. When several
    /// joysticks share a GUID, only that one's map is written back.
    /// </summary>
    private Dictionary<RobustGUID, int> _lastChangedJoysticks = new Dictionary<RobustGUID, int>(4);
    /// <summary>
    /// Serializes keymaps and inputbehaviors.
    /// Will keep settings of joysticks that are not connected active! -> Remember which controller it was.
    /// </summary>
    private void serializeControls(ref RewiredData data, bool overwriteExisting = true) {
        // Leaves data untouched when the player is not ready yet. The caller's existing value, or
        // null, stays in place.
        if (_player == null) {
            return;
        }

        var saveData = _player.GetSaveData(true);

        if (data == null) {
            data = new RewiredData();
        }
        if (data.inputBehaviors == null) {
            data.inputBehaviors = new Dictionary<int, string>();
        }
        // Behaviors are keyed by their id. With overwriteExisting false, an id already present
        // keeps its stored XML.
        foreach (var inputBehavior in saveData.inputBehaviors) {
            if (overwriteExisting || !data.inputBehaviors.ContainsKey(inputBehavior.id)) data.inputBehaviors[inputBehavior.id] = inputBehavior.ToXmlString();
        }
        // Only the first keyboard map and the first mouse map are kept. Further maps in the save
        // data are not stored.
        if (saveData.keyboardMapSaveData != null && saveData.keyboardMapSaveData.Length > 0 && saveData.keyboardMapSaveData[0] != null) {
            if (overwriteExisting || string.IsNullOrEmpty(data.keyboardMap)) data.keyboardMap = saveData.keyboardMapSaveData[0].map.ToXmlString();
        }
        if (saveData.mouseMapSaveData != null && saveData.mouseMapSaveData.Length > 0 && saveData.mouseMapSaveData[0] != null) {
            if (overwriteExisting || string.IsNullOrEmpty(data.mouseMap)) data.mouseMap = saveData.mouseMapSaveData[0].map.ToXmlString();
        }

        if (data.joystickMaps == null) {
            data.joystickMaps = new Dictionary<RobustGUID, string>(saveData.joystickMapCount);
        }

        // Entries for joysticks that are not connected are never removed here, so their bindings
        // remain in the file.
        foreach (var joystickMapSaveData in saveData.joystickMapSaveData) {
            RobustGUID controllerGuid = joystickMapSaveData.joystick.getRobustGUID();

            if (overwriteExisting || !data.joystickMaps.ContainsKey(controllerGuid)) {
                int lastJoystickId;
                // Writes the map when this GUID has no edit record or this joystick is the one
                // last edited. For example, with two identical wheels, ids 3 and 5, after editing
                // 5 only id 5's map is stored, and id 3 does not overwrite it.
                if (!_lastChangedJoysticks.TryGetValue(controllerGuid, out lastJoystickId) || lastJoystickId == joystickMapSaveData.joystick.id) {
                    data.joystickMaps[controllerGuid] = joystickMapSaveData.map.ToXmlString();
                }
            }
        }
	}

    /// <summary>
    /// Deserializes Input map settings (binding & sensitivity) for all controllers from disk.
    /// Returns null if no data could be found!
    /// </summary> 
    private RewiredData loadControlsFromFile() {
        // Returns null when the file is missing, unreadable or cannot be deserialized. onStart
        // then falls back to the live maps.
        if (!ES2.Exists(_saveIdentifier)) {
            return null;
        }

        byte[] bytes = ES2.LoadRaw(_saveIdentifier);
        if (bytes == null) {
            Debug.LogWarning("RewiredData could not be loaded from file!", gameObject);
            return null;
        }

        RewiredData defaultData = null;

        try {
            defaultData = GARRETRASerializer.Deserialize<RewiredData>(bytes, true);
        }
        catch (Exception e) {
            Debug.LogError("Exception while deserializing RewiredData!");
            Debug.LogException(e);
        }

        return defaultData;
    }

    private void reApplyCurrentSettings(Rewired.Joystick lastUsedJoystick) {
        if (lastUsedJoystick != null) {
            // Must come before serializeControls, which reads _lastChangedJoysticks to decide
            // which joystick's map to store for this GUID.
            _lastChangedJoysticks[lastUsedJoystick.getRobustGUID()] = lastUsedJoystick.id;
        }
        serializeControls(ref _currentControls);
        applyControlSettings(_currentControls);
    }

    private void applyControlSettings(RewiredData data) {
        if (data == null) {
            return;
        }

		// Create a list of all the InputBehavior Ids that are present in the XML file
		var inputBehaviors = ReInput.mapping.GetInputBehaviors(_player.id);

        // Only behaviors defined for this player are imported. Stored ids with no matching
        // behavior are ignored, and behaviors without stored XML keep their values.
        for (int i = 0; i < inputBehaviors.Count; i++) {
            string inputXml;
            data.inputBehaviors.TryGetValue(inputBehaviors[i].id, out inputXml);
            if (!string.IsNullOrEmpty(inputXml)) {
                inputBehaviors[i].ImportXmlString(inputXml);
            }
        }

        if (!string.IsNullOrEmpty(data.keyboardMap)) {
            // Keyboard and mouse maps are loaded with controller id 0, the id used for the
            // player's single keyboard and mouse.
            _player.controllers.maps.AddMapFromXml(ControllerType.Keyboard, 0, data.keyboardMap);
        }

        if (data.joystickMaps != null) {
            foreach (var joystick in _player.controllers.Joysticks) {

                string map;
                // Each joystick gets the stored map whose RobustGUID matches its own, so a
                // reconnected device receives its map whatever its new runtime id is.
                if (data.joystickMaps.TryGetValue(joystick.getRobustGUID(), out map)) {
                    _player.controllers.maps.AddMapFromXml(ControllerType.Joystick, joystick.id, map);
                }
            }
        }

        if (!string.IsNullOrEmpty(data.mouseMap)) {
            _player.controllers.maps.AddMapFromXml(ControllerType.Mouse, 0, data.mouseMap);
        }

        Debug.Log("Successfully applied controls setup.");
    }

    private string GetInputBehaviorXml(Rewired.Player player, int id) {
        // Builds the key as "input&dataType=InputBehavior&id=" plus the id. A missing key gives an
        // empty string.
        string key = "input";
        key += "&dataType=" + "InputBehavior";
        key += "&id=" + id;
        if (!PlayerPrefs.HasKey(key)) return string.Empty;
        return PlayerPrefs.GetString(key);
    }

    [System.Serializable]
    public struct RobustGUID {
        /// <summary>
        /// productGUID keeps at most this many trailing characters of hardwareIdentifier.
        /// </summary>
        private const int productGuidLength = 36;

        public readonly string rewiredGuid;
        public readonly string productGUID;

        /// <summary>
        /// Both parts empty, so isSet returns false and ToString returns an empty string.
        /// </summary>
        public static readonly RobustGUID NotSet = new RobustGUID(string.Empty, string.Empty);

        private RobustGUID(string reGuid, string proGuid) {
            rewiredGuid = reGuid;
            productGUID = proGuid;
        }

        public RobustGUID(Rewired.Joystick joystick) {
            var guid = joystick.hardwareTypeGuid;
            // An empty hardware type GUID is stored as null, so matching then depends only on
            // productGUID.
            rewiredGuid = guid != Guid.Empty ? guid.ToString() : null;
            // Takes the last 36 characters. A 50 character identifier starts at index 14, and a
            // shorter one is kept whole because the start is clamped to 0.
            productGUID = joystick.hardwareIdentifier.Substring(Mathf.Max(0, joystick.hardwareIdentifier.Length - productGuidLength));
        }

        public override string ToString() {
            if(string.IsNullOrEmpty(rewiredGuid) && string.IsNullOrEmpty(productGUID)) {
                return string.Empty;
            }
            // Written as rewiredGuid + "#" + productGUID. A null Rewired part leaves the string
            // starting with "#".
            return rewiredGuid + "#" + productGUID;
        }

        public override bool Equals(object obj) {
            if (obj is RobustGUID) {
                RobustGUID guid = (RobustGUID)obj;
                return isSameController(guid);
            }
            return false;
        }

        public bool isSameController(Rewired.Joystick other) {
            return isSameController(other.getRobustGUID());
        }

        public bool isSameController(RobustGUID other) {
            // Two values match if they have the same non-empty Rewired GUID or the same
            // productGUID, so either part alone is enough.
            return rewiredGuid == other.rewiredGuid && !string.IsNullOrEmpty(rewiredGuid) ||
                   productGUID == other.productGUID;
        }

        public override int GetHashCode() {
            // Either part alone can make two values equal, so all values share one hash.
            return 13;
        }

        public bool isSet() {
            return !string.IsNullOrEmpty(rewiredGuid) || !string.IsNullOrEmpty(productGUID);
        }
    }

	/// <summary>
	/// Wraps an action name for getExponentialAxis. Only the predefined instances can be created,
	/// because the constructor is private.
	/// </summary>
	public struct ExpAxis {
        public readonly string action;

        private ExpAxis(string action) {
            this.action = action;
        }

        /// <summary>
        /// Built with an empty action, so getExponentialAxis logs an error and returns -1 for it.
        /// </summary>
        public static readonly ExpAxis brake = new ExpAxis(string.Empty);
        public static readonly ExpAxis steeringWheel = new ExpAxis(steeringWheelAxis);
        public static readonly ExpAxis lateral = new ExpAxis(lateralAxis);
        public static readonly ExpAxis forward = new ExpAxis(forwardAxis);
	}
}

public static class JoystickExtension {
    /// <summary>
    /// Builds a new RobustGUID from the joystick's current hardware fields on every call. Nothing
    /// is cached.
    /// </summary>
    public static InputSetup.RobustGUID getRobustGUID(this Rewired.Joystick joystick) {
        return new InputSetup.RobustGUID(joystick);
    }
}
