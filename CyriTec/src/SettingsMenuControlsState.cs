/*
 * Builds and drives the controls settings page. onStart instantiates one row per inspector-defined
 * list entry into entryContainer, then adds per-axis sensitivity and deadzone sliders and a block
 * of force-feedback sliders. A dropdown picks which Rewired controller the rows show, with the
 * keyboard at index 0 and connected controllers after it; switching passes curController to every
 * tracked row. Row callbacks write directly to Rewired maps and behaviors or to CustomSettings,
 * while rebinding runs as a coroutine that polls the chosen controller while a dialogue is open.
 * onEnter subscribes to controller connect and disconnect events, and onLeave unsubscribes and
 * saves both the input settings and the custom settings.
 */
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using CyriTec;

public class SettingsMenuControlsState : BasicMenuState, InputSetup.Friend
{
    /// <summary>
    /// Referenced here only in the ControlListEntry tooltip, which tells designers that each
    /// controlName needs a localisation entry with this prefix.
    /// </summary>
    public const string LOCA_KEY_PREFIX = "ui_settings_controls_";

    [SerializeField] private UIStringDropdown controllerDropdown;
    [SerializeField] private UIButton resetButton;
    [SerializeField] private GARRETRALocaKey keyboardLocaKey = BUSLocaKeys.ui_settings_controller_keyboard;

    [SerializeField] private ControlSettingsEntry entryPrefab;
    [SerializeField] private ControlSettingsSeparator separatorPrefab;
    [SerializeField] private ControlSettingsAxisSensitivity axSensPrefab;
    [SerializeField] private ControlSettingsAxisInvert axInvPrefab;
    [SerializeField] private ControlSettingsFakeAxisSensitivity fakeAxSensPrefab;
    /// <summary>
    /// Same component type as fakeAxSensPrefab but a separate prefab, used both for the deadzone
    /// rows and for the force-feedback rows.
    /// </summary>
    [SerializeField] private ControlSettingsFakeAxisSensitivity ffbSliderPrefab;

    [HeaderAttribute("Control List")]
    [SerializeField] private List<ControlListEntry> controlList = new List<ControlListEntry>();

    [SerializeField] private RectTransform entryContainer;

    /// <summary>
    /// Controller every row currently displays; it starts as the keyboard and changes through the
    /// dropdown, setCurController or a controller list rebuild.
    /// </summary>
    private Rewired.Controller curController;
    /// <summary>
    /// Each spawned row is kept in a list for its kind so updateEntries and updateAllKeyMappings
    /// can reach it; a row is added only if its component was found.
    /// </summary>
    private List<ControlSettingsSeparator> separatorEntries = new List<ControlSettingsSeparator>();
    private List<ControlSettingsEntry> controlEntries = new List<ControlSettingsEntry>();
    private List<ControlSettingsAxisInvert> invertEntries = new List<ControlSettingsAxisInvert>();
    private List<ControlSettingsAxisSensitivity> sensEntries = new List<ControlSettingsAxisSensitivity>();
    private List<ControlSettingsFakeAxisSensitivity> fakeSensEntries = new List<ControlSettingsFakeAxisSensitivity>();
    /// <summary>
    /// Parallel to the dropdown's entries: dropdown index i is controllerList[i], and index 0 is
    /// always the keyboard.
    /// </summary>
    private List<Rewired.Controller> controllerList = new List<Rewired.Controller>();
    /// <summary>
    /// Set by onEnter and cleared by onLeave, so an onLeave without a matching onEnter neither
    /// unsubscribes nor saves.
    /// </summary>
    private bool _wasEntered;
    /// <summary>
    /// Rows are built from this list only in onStart, so replacing it later does not change the
    /// rows on screen.
    /// </summary>
    public List<ControlListEntry> ControlList 
    {
        get { return controlList; }
        set { controlList = value; }
    }
    protected override void onStart()
    {
        curController = InputSetup.instance(this).getKeyboardController();
        // Fills the dropdown before any row exists.
        updateControllerList();
        //default controller should always be the keyboard!
        controllerDropdown.setSelectionIndex(0, false);
        // Registered after the initial selection, so setting index 0 above does not reach
        // updateControlEntryList.
        controllerDropdown.registerOnIndexChange(updateControlEntryList);
        resetButton.registerOnInput(onResetToDefaultsPressed);

        // Rows are parented to entryContainer in creation order, so list order is display order,
        // followed by the axis rows and the force-feedback block added below.
        foreach (var listEntry in controlList)
        {
            GameObject spawnedEntry = null;
            if (listEntry.type == ControlListEntry.Type.ControlSetting)
            {
                spawnedEntry = instantiateEntry(entryPrefab.gameObject);
            }
            else if (listEntry.type == ControlListEntry.Type.Separator)
            {
                spawnedEntry = instantiateEntry(separatorPrefab.gameObject);
            }
            else if (listEntry.type == ControlListEntry.Type.AxisSensitivitySetting)
            {
                spawnedEntry = instantiateEntry(axSensPrefab.gameObject);
            }
            else if (listEntry.type == ControlListEntry.Type.AxisInvertSetting)
            {
                spawnedEntry = instantiateEntry(axInvPrefab.gameObject);
            }


            // A second pass over the same type fetches the component and wires its callbacks; a
            // row whose prefab lacks the expected component stays in the container but is never
            // tracked or updated.
            if (listEntry.type == ControlListEntry.Type.ControlSetting)
            {
                var control = spawnedEntry.GetComponent<ControlSettingsEntry>();
                if (control != null)
                {
                    controlEntries.Add(control);
                    control.setup(listEntry.controlName, listEntry.axisName, InputSetup.instance(this).getKeyboardController(), listEntry.controlOptions);
                    control.registerOnKeyMapChangeRequest(onKeyMapChangeRequest);
                }
            }
            else if (listEntry.type == ControlListEntry.Type.Separator)
            {
                var separator = spawnedEntry.GetComponent<ControlSettingsSeparator>();
                if (separator != null)
                {
                    separatorEntries.Add(separator);
                    separator.setup(listEntry.separatorLocaKey, curController, listEntry.controlOptions);
                }
            }

            else if (listEntry.type == ControlListEntry.Type.AxisInvertSetting)
            {
                var control = spawnedEntry.GetComponent<ControlSettingsAxisInvert>();
                if (control != null)
                {
                    control.setup(listEntry.axisName, curController, listEntry.controlOptions);
                    control.registerAxisInvertChangeRequest(onAxisInvertChangeRequest);
                    invertEntries.Add(control);
                }
            }
            else if (listEntry.type == ControlListEntry.Type.AxisSensitivitySetting)
            {

                var control = spawnedEntry.GetComponent<ControlSettingsAxisSensitivity>();
                if (control != null)
                {
                    // Sensitivity lives on the action's Rewired input behavior, looked up for
                    // player 0, so every action sharing that behavior shares the value.
                    InputAction action = ReInput.mapping.GetAction(listEntry.axisName);
                    Rewired.InputBehavior behavior = ReInput.mapping.GetInputBehavior(ReInput.players.GetPlayer(0).id, action.behaviorId);
                    control.setup(listEntry.axisName, behavior, listEntry.controlOptions, curController);
                    control.registerAxisSensChangeRequest(onAxisSensChangeRequest);
                    sensEntries.Add(control);
                }
            }
        }

        // One options object is shared by every row added below the list loop.
        ControlSettingsEntry.EntryOptions options = new ControlSettingsEntry.EntryOptions() { keyboardVisible = false };
        // Each call adds two rows for the axis: exponent sensitivity and deadzone.
        createFakeAxisSensitivitySlider(InputSetup.ExpAxis.forward, BUSLocaKeys.ui_settings_controls_ForwardAxis, options);
        createFakeAxisSensitivitySlider(InputSetup.ExpAxis.lateral, BUSLocaKeys.ui_settings_controls_LateralAxis, options);
        createFakeAxisSensitivitySlider(InputSetup.ExpAxis.steeringWheel, BUSLocaKeys.ui_settings_controls_SteeringWheelAxis, options);
        createFakeAxisSensitivitySlider(InputSetup.ExpAxis.brake, BUSLocaKeys.ui_settings_controls_Brake, options);

        // Built directly rather than from controlList, so this separator always sits just above
        // the force-feedback sliders.
        GameObject spawnedSeparator = instantiateEntry(separatorPrefab.gameObject);
        ControlSettingsSeparator ffbSeparator = spawnedSeparator.GetComponent<ControlSettingsSeparator>();
        ffbSeparator.setup(BUSLocaKeys.ui_settings_controlSeparator_forceFeedback, curController, options);
        separatorEntries.Add(ffbSeparator);

        // Wheel range is the only integer slider, spanning 180 to 1080; the other five use float
        // ranges up to 2, with collision threshold starting at 0.1.
        createForceFeedbackSlider(CustomSettings.Settings.FFBSettings.WheelRange, BUSLocaKeys.ui_settings_forceFeedback_wheelRange, options, 180f, 1080f, true);
        createForceFeedbackSlider(CustomSettings.Settings.FFBSettings.OverallStrength, BUSLocaKeys.ui_settings_forceFeedback_overallForce, options, 0f, 2.0f);
        createForceFeedbackSlider(CustomSettings.Settings.FFBSettings.WheelForces, BUSLocaKeys.ui_settings_forceFeedback_wheelForces, options, 0f, 2.0f);
        createForceFeedbackSlider(CustomSettings.Settings.FFBSettings.Damping, BUSLocaKeys.ui_settings_forceFeedback_damping, options, 0f, 2.0f);
        createForceFeedbackSlider(CustomSettings.Settings.FFBSettings.CollisionThreshold, BUSLocaKeys.ui_settings_forceFeedback_collisionThreshold, options, 0.1f, 2.0f);
        createForceFeedbackSlider(CustomSettings.Settings.FFBSettings.CollisionForces, BUSLocaKeys.ui_settings_forceFeedback_collisionForces, options, 0f, 2.0f);
    }

    /// <summary>
    /// Adds two rows for one expanded axis. Both take a getter lambda rather than a value, so every
    /// read goes back to CustomSettings for that axis' calibration, and every change is written
    /// through CustomSettings setters. The label joins the localized axis name and the localized
    /// word for sensitivity or deadzone with a space.
    /// </summary>
    private void createFakeAxisSensitivitySlider(InputSetup.ExpAxis axis, GARRETRALocaKey axisNameLoca, ControlSettingsEntry.EntryOptions entryOptions = null)
    {
        GameObject spawnedEntry = instantiateEntry(fakeAxSensPrefab.gameObject);

        ControlSettingsFakeAxisSensitivity setting = spawnedEntry.GetComponent<ControlSettingsFakeAxisSensitivity>();
        if (setting != null)
        {
            setting.setup(() => { return CustomSettings.data.getAxisCalibration(axis).expSensitivity; }, curController, Language.Get(axisNameLoca) + " " + Language.Get(BUSLocaKeys.ui_settings_controlsTexts_sensitivity), entryOptions, false);
            setting.registerAxisSensChangeRequest(delegate(float value)
            {
                CustomSettings.data.setExpAxisSensitivity(axis, value);
            });
            fakeSensEntries.Add(setting);
        }

        GameObject spawnedSlider = instantiateEntry(ffbSliderPrefab.gameObject);

        ControlSettingsFakeAxisSensitivity slider = spawnedSlider.GetComponent<ControlSettingsFakeAxisSensitivity>();
        if (slider != null)
        {
            slider.setup(() => { return CustomSettings.data.getAxisCalibration(axis).deadzone; }, curController, Language.Get(axisNameLoca) + " " + Language.Get(BUSLocaKeys.ui_settings_controlsTexts_deadzone), entryOptions, false);
            // Set after setup; the sensitivity row gets no range here and keeps whatever its
            // prefab or setup gives it.
            slider.setMinMax(0f, 0.5f);
            slider.registerAxisSensChangeRequest(delegate (float value)
            {
                CustomSettings.data.setAxisDeadzone(axis, value);
            });
            fakeSensEntries.Add(slider);
        }
    }

    /// <summary>
    /// Adds one slider bound to a force-feedback setting in CustomSettings, read through a getter
    /// on each access and written on each change; integer is passed through to setup and is true
    /// only for wheel range.
    /// </summary>
    private void createForceFeedbackSlider(CustomSettings.Settings.FFBSettings setting, GARRETRALocaKey axisNameLoca, ControlSettingsEntry.EntryOptions entryOptions, float min, float max, bool integer = false)
    {
        GameObject spawnedEntry = instantiateEntry(ffbSliderPrefab.gameObject);

        ControlSettingsFakeAxisSensitivity slider = spawnedEntry.GetComponent<ControlSettingsFakeAxisSensitivity>();
        if (slider != null)
        {
            slider.setup(() => { return CustomSettings.data.getFfbSetting(setting); }, curController, axisNameLoca.localized, entryOptions, integer);
            slider.setMinMax(min, max);
            slider.registerAxisSensChangeRequest(delegate (float value)
            {
                CustomSettings.data.setFfbSetting(setting, value);
            });
            fakeSensEntries.Add(slider);
        }
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the prefab's local layout under
    /// entryContainer, and the scale is then reset to one.
    /// </summary>
    private GameObject instantiateEntry(GameObject prefab)
    {
        GameObject spawnedEntry = Instantiate(prefab);
        spawnedEntry.transform.SetParent(entryContainer, false);
        spawnedEntry.transform.localScale = Vector.One;
        return spawnedEntry;
    }

    /// <summary>
    /// Rebuilds the controller list on every entry, because connect and disconnect events are only
    /// handled while the page is entered.
    /// </summary>
    protected override void onEnter()
    {
        _wasEntered = true;
        updateControllerList();
        // Removed again in onLeave, so these handlers only run between enter and leave.
        Rewired.ReInput.ControllerConnectedEvent += onControllerConnectedOrDisconnected;
        Rewired.ReInput.ControllerDisconnectedEvent += onControllerConnectedOrDisconnected;
    }

    private void onControllerConnectedOrDisconnected(ControllerStatusChangedEventArgs eventArgs)
    {
        // Defers the rebuild by 0.1 seconds rather than rebuilding inside the Rewired event;
        // several events in a short span each schedule their own rebuild.
        Invoke(updateControllerList, 0.1f);
    }

    protected override void onLeave()
    {
        if(!_wasEntered)
        {
            return;
        }

        Rewired.ReInput.ControllerConnectedEvent -= onControllerConnectedOrDisconnected;
        Rewired.ReInput.ControllerDisconnectedEvent -= onControllerConnectedOrDisconnected;

        // Controls are saved through InputSetup only when an instance exists; CustomSettings is
        // saved either way, which covers the axis and force-feedback sliders.
        if (InputSetup.instance(this) != null)
        {
            InputSetup.instance(this).saveControlsSettings();
        }
        CustomSettings.save();
        _wasEntered = false;
    }

    /// <summary>
    /// Only opens a Yes/No dialogue; the reset itself runs in onResetDialogueResult.
    /// </summary>
    private void onResetToDefaultsPressed(byte value)
    {
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onResetDialogueResult, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.ui_settings_dialog_resetKeyBinding_Title, BUSLocaKeys.ui_settings_dialog_resetKeyBinding_Text);
    }

    private void onResetDialogueResult(DialogueResult result)
    {
        // Any result other than OkYes leaves bindings untouched. After a reset, key labels are
        // refreshed first and then every row is given curController again.
        if (result == DialogueResult.OkYes)
        {
            InputSetup.instance(this).resetToDefault();
            updateAllKeyMappings();
            updateEntries();
        }
    }

    private void onKeyMapChangeRequest(ControlSettingsEntry sender, Rewired.Controller controller, InputAction action, Pole axisContribution, int elementIndex)
    {
        // The Cancel dialogue is opened without a callback; pollKeysCo watches its isShown flag
        // instead, so closing the dialogue ends polling.
        DialogueManager.GeneralDialogueReference reference = GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Cancel, BUSLocaKeys.ui_settings_controlDialogue_Title, BUSLocaKeys.ui_settings_controlDialogue_Text);
        StartCoroutine(pollKeysCo(sender, controller, action, axisContribution, elementIndex,reference));
    }

    private void onAxisInvertChangeRequest(string actionName, bool invert, Rewired.Controller controller)
    {
        // Sets invert on every element in this controller's map that is bound to the action; a map
        // is created if the controller has none, and no bound elements means no change.
        ControllerMap map = InputSetup.instance(this).getOrCreateMap(controller);
        InputAction action = InputSetup.getActionByName(actionName);
        ActionElementMap[] elementMaps = map.GetElementMapsWithAction(action.id);
        if(elementMaps != null)
        {
            foreach (ActionElementMap elementMap in elementMaps)
            {
                elementMap.invert = invert;
            }
        }
    }

    private void onAxisSensChangeRequest(string actionName, float sens)
    {
        InputAction action = Rewired.ReInput.mapping.GetAction(actionName);
        Rewired.InputBehavior behavior = Rewired.ReInput.mapping.GetInputBehavior(ReInput.players.GetPlayer(0).id, action.behaviorId);
        // Dropdown index 0 is always the keyboard, so a higher index sets joystick sensitivity;
        // otherwise mouse XY sensitivity is set to a tenth of the slider value, e.g. 5 becomes
        // 0.5.
        if (controllerDropdown.getSelectionIndex() > 0)
        {
            behavior.joystickAxisSensitivity = sens;
        }
        else
        {
            behavior.mouseXYAxisSensitivity = sens * 0.1f;
        }
    }

    /// <summary>
    /// Polls the controller once per frame while the capture dialogue is open. A successful poll
    /// binds unless the key is Delete, and Delete read through Unity input also unbinds even if the
    /// poll did not report it. If the user closes the dialogue first, neither flag is set and only
    /// the key labels are refreshed.
    /// </summary>
    private IEnumerator pollKeysCo(ControlSettingsEntry sender, Rewired.Controller controller, InputAction action, Pole axisContribution, int elementIndex,DialogueManager.DialogueReference dialogueReference)
    {
        bool bind = false;
        bool unbind = false;

        InputSetup inputSetup = InputSetup.instance(this);
        ControllerPollingInfo pollInfo = new ControllerPollingInfo();
        while (dialogueReference.isShown)
        {
            pollInfo = inputSetup.PollControllerForAssignment(controller);
            if (pollInfo.success)
            {
                // unbind if del was pressed
                if (pollInfo.keyboardKey != KeyCode.Delete)
                {
                    bind = true;
                    break;
                }
                else
                {
                    unbind = true;
                    break;
                }
            }

            if (Input.GetKeyDown(KeyCode.Delete))
            {
                unbind = true;
                break;
            }
            
            yield return null;
        }

        // Closing only while still shown covers both a break out of the loop and a dialogue the
        // user already closed.
        if (dialogueReference.isShown)
        {
            dialogueReference.requestClose();
        }

        if (bind)
        {
            ActionElementMap currentBinding1 = inputSetup.getElementMap(controller, action, 0, axisContribution);
            ActionElementMap currentBinding2 = inputSetup.getElementMap(controller, action, 1, axisContribution);
            // If the pressed element already fills either of the two slots for this action and
            // pole, the coroutine ends with no change and no refresh.
            if (currentBinding1 != null && pollInfo.elementIdentifierName == currentBinding1.elementIdentifierName)
            {
                yield break;
            }
            else if (currentBinding2 != null && pollInfo.elementIdentifierName == currentBinding2.elementIdentifierName)
            {
                yield break;
            }
            else if (inputSetup.causesConflict(controller, action, axisContribution, elementIndex, pollInfo))
            {
                // A conflict asks for confirmation; the dialogue is checked every 0.1 seconds
                // through WaitForSecondsRT until it closes.
                DialogueManager.GeneralDialogueReference confirmationReference = GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.ui_settings_dialog_conflictKeyBinding_Title, BUSLocaKeys.ui_settings_dialog_conflictKeyBinding_Text);
                while (confirmationReference.isShown)
                {
                    yield return WaitForSecondsRT(0.1f);
                }

                // No result means the dialogue closed without an answer: refresh the labels and
                // stop.
                if (!confirmationReference.getResult().HasValue)
                {
                    this.updateAllKeyMappings();
                    yield break;
                }

                // Conflicting bindings are removed before the new one is bound; a No answer binds
                // nothing and falls through to the refresh at the end.
                if (confirmationReference.getResult() == DialogueResult.OkYes)
                {
                    inputSetup.removeConflicts(controller, action, axisContribution, elementIndex, pollInfo);
                    inputSetup.bindKeyMap(controller, action, axisContribution, elementIndex, pollInfo);
                }
            }
            else
            {
                inputSetup.bindKeyMap(controller, action, axisContribution, elementIndex, pollInfo);
            }
        }
        else if (unbind)
        {
            inputSetup.unbindKeyMap(controller, action, axisContribution, elementIndex);
        }
        // Refreshes every key row, not just sender, so bindings changed on other rows, for
        // instance by removeConflicts, are shown too.
        updateAllKeyMappings();
    }

    /// <summary>
    /// Only the key-binding rows show mappings; separators and sliders are not touched.
    /// </summary>
    private void updateAllKeyMappings()
    {
        foreach (var entry in controlEntries)
        {
            entry.updateKeyMappings();
        }
    }

    /// <summary>
    /// Dropdown callback; newindex indexes controllerList, which holds the same order as the
    /// dropdown.
    /// </summary>
    private void updateControlEntryList(int newindex)
    {
        curController = controllerList[newindex];
        updateEntries();
    }

    /// <summary>
    /// Lets other code select a controller. A controller missing from controllerList puts the
    /// dropdown on the keyboard row while curController still holds the given controller.
    /// </summary>
    public void setCurController(Rewired.Controller controller)
    {
        curController = controller;
        var newSelectedIndex = controllerList.IndexOf(curController);
        controllerDropdown.setSelectionIndex(newSelectedIndex < 0 ? 0 : newSelectedIndex, false);
        updateEntries();
    }

    /// <summary>
    /// Hands curController to every tracked row of all five kinds.
    /// </summary>
    private void updateEntries()
    {
        foreach (var sep in separatorEntries)
        {
            sep.changeController(curController);
        }
        
        foreach (var entry in controlEntries)
        {
            entry.changeController(curController);
        }

        foreach (var entry in invertEntries)
        {
            entry.changeController(curController);
        }

        foreach (var entry in sensEntries)
        {
            entry.changeController(curController);
        }

        foreach(var entry in fakeSensEntries)
        {
            entry.changeController(curController);
        }
    }

    /// <summary>
    /// Rebuilds controllerList and the dropdown names together, keyboard first, then each connected
    /// controller under its configured name. A previous non-keyboard selection is looked up again
    /// by name because its index can shift. Example: keyboard, pad A, pad B with pad B selected at
    /// index 2; if pad A disconnects, pad B is found at index 1 and rows are refreshed; if pad B
    /// disconnects, the lookup fails and the page falls back to the keyboard.
    /// </summary>
    private void updateControllerList()
    {
        controllerList.Clear();
        // The names list is only needed inside this block.
        using (GARRETRA.TempList<string> namesList = GARRETRA.TempList<string>.acquire())
        {
            controllerList.Add(InputSetup.instance(this).getKeyboardController());
            namesList.Add(Language.Get(keyboardLocaKey));
            foreach (var controller in InputSetup.instance(this).getAllConnectedControllers())
            {
                controllerList.Add(controller);
                namesList.Add(Config.data.getControllerName(controller));
            }

            // Read before setElementList replaces the entries.
            int oldSelectedIndex = controllerDropdown.getSelectionIndex();
            controllerDropdown.setElementList(namesList);

            if (oldSelectedIndex != 0 && controllerDropdown.setSelection(Config.data.getControllerName(curController), false))
            {
                // the previous controller is still available with the old name at a possibly different position...
                updateEntries();
            }
            else
            {
                // fall back to the keyboard
                controllerDropdown.setSelectionIndex(0, false);
                // When the keyboard was already selected, curController needs no change.
                if (oldSelectedIndex != 0)
                {
                    updateControlEntryList(0);
                }
            }
        }
    }

    /// <summary>
    /// One inspector-defined row. type decides which fields onStart reads: separators use
    /// separatorLocaKey, key rows use controlName and axisName, invert and sensitivity rows use
    /// axisName, and all four kinds pass controlOptions.
    /// </summary>
    [System.Serializable]
    public class ControlListEntry
    {
        /// <summary>
        /// Explicit values keep entries already serialized as numbers mapped to the same kind if
        /// members are reordered.
        /// </summary>
        public enum Type
        {
            Separator = 0,
            ControlSetting = 1,
            AxisSensitivitySetting = 2,
            AxisInvertSetting = 3
        }
        [HeaderAttribute("-= Separator - Type Only =-")]
        [TooltipAttribute("SEPARATOR ONLY!")]
        public GARRETRALocaKey separatorLocaKey;
        [HeaderAttribute("-= Control Setting - Type Only =-")]
        [TooltipAttribute("CONTROLSETTING ONLY: Should be the same as the name defined in Rewired. Also needs a Loca-Entry named "+LOCA_KEY_PREFIX+"[this value]!")]
        public string controlName;
        [TooltipAttribute("CONTROLSETTING ONLY: If set, the entry will be treated as axis and the controlName is its directionName")]
        public string axisName;
        [TooltipAttribute("CONTROLSETTING ONLY!")]
        public ControlSettingsEntry.EntryOptions controlOptions;
        [TooltipAttribute("Determines which type of list entry this is, separators are simply used to display header informations.")]
        public Type type = Type.ControlSetting;
    }
}
