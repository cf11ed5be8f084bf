/*
 * Presents one input action's binding row with a primary and an alternative key button, reading
 * current assignments from the InputSetup singleton and asking subscribers to rebind when a button
 * is pressed. setup resolves the Rewired InputAction by axis or control name and works out which
 * pole of that action the row stands for. It then labels the row, applies EntryOptions and fills
 * in the key texts. changeController repeats the last two steps for a new controller. Button
 * presses only raise KeyMapChangeRequestCallback with an element index; the rebinding itself is
 * left to subscribers.
 */
using System;
using Rewired;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class ControlSettingsEntry : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<InputSetup>.Friend
{
    [SerializeField] private GARRETRALocaKey unboundLocaKey = BUSLocaKeys.ui_settings_controlButtonUnbound;
    [SerializeField] private Text entryText;
    [SerializeField] private UIButton primaryKeyButton;
    [SerializeField] private Text primaryKeyText;
    [SerializeField] private UIButton altKeyButton;
    [SerializeField] private Text altKeyText;

    private string controlName = "?";
    private string axisName = string.Empty;
    /// <summary>
    /// Which side of the action this row binds: Positive unless the control name matches the
    /// action's negative descriptive name.
    /// </summary>
    private Pole axisContribution;
    private InputAction action;
    private EntryOptions entryOptions;
    private Controller controller;
    private KeyMapChangeRequestCallback onKeyMapChangeRequestCallback;

    protected override void onAwake()
    {
        primaryKeyButton.registerOnInput(onKeyPress);
        altKeyButton.registerOnInput(onAltKeyPress);
    }

    protected void updateText()
    {
        // Spaces and hyphens are stripped to build the localization key, so "Jump - High" gives
        // "ui_settings_controls_JumpHigh".
        var translatableName = controlName.Replace(" ", string.Empty);
        translatableName = translatableName.Replace("-", string.Empty);

        if (entryText != null)
        {
            entryText.text = Language.Get("ui_settings_controls_" + translatableName);
        }
    }

    private void processEntryOptions()
    {
        switch (controller.type)
        {
            case ControllerType.Keyboard:

                var kT = entryOptions.keyboardInteractability;
                primaryKeyButton.setInteractable(kT == EntryOptions.KeyTypes.Primary || kT == EntryOptions.KeyTypes.Both);
                // A mouse primary cannot be rebound from the keyboard row, so this overrides the
                // interactability just set from the key type.
                if (entryOptions.primaryIsMouse)
                {
                    primaryKeyButton.setInteractable(false);
                }
                altKeyButton.setInteractable(kT == EntryOptions.KeyTypes.Alternative || kT == EntryOptions.KeyTypes.Both);

                gameObject.SetActive(entryOptions.keyboardVisible);

                break;

            case ControllerType.Joystick:
                var gT = entryOptions.gamepadInteractability;
                primaryKeyButton.setInteractable(gT == EntryOptions.KeyTypes.Primary || gT == EntryOptions.KeyTypes.Both);
                altKeyButton.setInteractable(gT == EntryOptions.KeyTypes.Alternative || gT == EntryOptions.KeyTypes.Both);

                gameObject.SetActive(entryOptions.gamepadVisible);

                break;

            // Controllers other than keyboard or joystick hide the row.
            default:
                gameObject.SetActive(false);

                break;
        }
    }

    private void onKeyPress(byte value)
    {
        if (onKeyMapChangeRequestCallback != null)
        {
            // The primary button always asks for element index 0.
            onKeyMapChangeRequestCallback.Invoke(this, controller, action, axisContribution, 0);
        }
    }

    private void onAltKeyPress(byte value)
    {
        // When the primary slot shows the mouse binding, the keyboard's first element is free for
        // the alternative button, so it uses index 0 instead of 1. This matches the index chosen
        // in updateKeyMappings.
        var index = entryOptions.primaryIsMouse && controller.type == ControllerType.Keyboard ? 0 : 1;

        if (onKeyMapChangeRequestCallback != null)
        {
            onKeyMapChangeRequestCallback.Invoke(this, controller, action, axisContribution, index);
        }
    }


    public void setup(string controlName, string axisName, Controller controller, EntryOptions entryOptions)
    {
        this.controlName = controlName;
        this.axisName = axisName;

        // A non-blank axis name takes priority over the control name for the action lookup; an
        // empty or whitespace-only axis name falls back to controlName.
        var desiredName = this.axisName != null && this.axisName.Trim() != string.Empty ? this.axisName : this.controlName;

        action = InputSetup.getActionByName(desiredName);

        if (action == null)
        {
            Debug.LogError("ControlSettingsEntry: No action could be found with the name: " + desiredName, gameObject);
            // Returning here leaves controller, entryOptions and the texts unset for this row.
            return;
        }

        // Example: for an action whose negative descriptive name is "Left", a row set up with
        // controlName "Left" binds the negative pole; any other name gives Positive.
        axisContribution = action.negativeDescriptiveName == controlName ? Pole.Negative : Pole.Positive;

        this.controller = controller;
        this.entryOptions = entryOptions;
        updateText();

        processEntryOptions();
        updateKeyMappings();
    }

    public void changeController(Controller controller)
    {
        this.controller = controller;

        processEntryOptions();
        updateKeyMappings();
    }

    public void updateKeyMappings()
    {
        // With primaryIsMouse on a keyboard row, the primary text reads element 0 of the mouse
        // controller rather than the keyboard.
        var controllerForPrimary = controller.type == ControllerType.Keyboard && entryOptions.primaryIsMouse
            ? GARRETRAFriendSingleton<InputSetup>.instance(this).getMouseController()
            : controller;

        var primaryKey = GARRETRAFriendSingleton<InputSetup>.instance(this).getAssignedButton(controllerForPrimary, action, 0, axisContribution);
        // An empty string from getAssignedButton means nothing is bound, and the unbound localized
        // text is shown instead.
        primaryKeyText.text = primaryKey != string.Empty
            ? primaryKey
            : Language.Get(unboundLocaKey);

        // Example: with primaryIsMouse on keyboard, mouse element 0 is shown as primary and
        // keyboard element 0 as alternative. Otherwise primary is element 0 and alternative is
        // element 1 of the same controller.
        var elementIndex = entryOptions.primaryIsMouse && controller.type == ControllerType.Keyboard ? 0 : 1;
        var altKey = GARRETRAFriendSingleton<InputSetup>.instance(this).getAssignedButton(controller, action, elementIndex, axisContribution);
        altKeyText.text = altKey != string.Empty
            ? altKey
            : Language.Get(unboundLocaKey);
    }

    public void registerOnKeyMapChangeRequest(KeyMapChangeRequestCallback del)
    {
        onKeyMapChangeRequestCallback += del;
    }

    public void unregisterOnKeyMapChangeRequest(KeyMapChangeRequestCallback del)
    {
        onKeyMapChangeRequestCallback -= del;
    }

    /// <summary>
    /// elementIndex is 0 or 1, as chosen by the two button handlers.
    /// </summary>
    public delegate void KeyMapChangeRequestCallback(ControlSettingsEntry sender, Controller controller, InputAction action, Pole axisContribution, int elementIndex);

    /// <summary>
    /// Per-row settings that decide on which controller types the row is visible and which key
    /// buttons can be pressed.
    /// </summary>
    [Serializable]
    public class EntryOptions
    {
        [Header("Interactability")] public bool primaryIsMouse;

        [Header("Visibility")] public bool keyboardVisible = true;
        public bool gamepadVisible = true;

        public KeyTypes keyboardInteractability = KeyTypes.Both;
        public KeyTypes gamepadInteractability = KeyTypes.Both;

        /// <summary>
        /// None disables both buttons; Both enables both.
        /// </summary>
        public enum KeyTypes
        {
            None,
            Primary,
            Alternative,
            Both
        }
    }
}
