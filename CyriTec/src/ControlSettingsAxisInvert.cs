/*
 * Shows one action's axis-invert toggle for the current Rewired controller and passes user clicks
 * to subscribers; it does not change the mapping itself. setup stores the action name, controller
 * and visibility options and labels the row. It then calls changeController, which reads the
 * current invert flag from the controller's map in the InputSetup singleton and shows or hides the
 * row by controller type. Clicks go through invertToggleClicked to every callback added with
 * registerAxisInvertChangeRequest.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControlSettingsAxisInvert : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<InputSetup>.Friend
{
    [SerializeField] private Text axisNameText;
    [SerializeField] private CyriTec.UIToggle axisInvertToggle;

    private string _actionName = string.Empty;
    /// <summary>
    /// Subscribers receive the action name, the new invert state and the controller it applies to.
    /// It stays null until something registers.
    /// </summary>
    private Action<string, bool, Controller> _axisInvertChangeCallback;
    private Controller _controller;
    private ControlSettingsEntry.EntryOptions _entryOptions;

    protected override void onAwake()
    {
        base.onAwake();

        axisInvertToggle.registerOnInput(invertToggleClicked);
    }

    public void setup(string actionName, Controller controller, ControlSettingsEntry.EntryOptions entryOptions)
    {
        _actionName = actionName;
        _controller = controller;
        _entryOptions = entryOptions;

        // Spaces and hyphens are dropped to form the localization key suffix, so "Look - Up"
        // becomes "ui_settings_controls_LookUp".
        var translatableName = actionName.Replace(" ", string.Empty);
        translatableName = translatableName.Replace("-", string.Empty);

        if (axisNameText != null)
        {
            axisNameText.text = Language.Get(BUSLocaKeys.ui_settings_controlsTexts_invert) + " " +
                                Language.Get("ui_settings_controls_" + translatableName);
        }

        // changeController already ends with processEntryOptions, so visibility is applied twice
        // here; both runs give the same result.
        changeController(controller);

        processEntryOptions();
    }

    private void processEntryOptions()
    {
        // Only keyboard and joystick rows can be shown; any other controller type, such as a
        // mouse, hides the row.
        switch (_controller.type)
        {
            case ControllerType.Keyboard:
                gameObject.SetActive(_entryOptions.keyboardVisible);
                break;
            case ControllerType.Joystick:
                gameObject.SetActive(_entryOptions.gamepadVisible);
                break;
            default:
                gameObject.SetActive(false);
                break;
        }
    }

    public void changeController(Controller controller)
    {
        _controller = controller;
        // The map comes from the InputSetup singleton, reached through the friend access this
        // class declares.
        var map = GARRETRAFriendSingleton<InputSetup>.instance(this).getOrCreateMap(controller);

        var inputAction = InputSetup.getActionByName(_actionName);

        // Only the first element map bound to the action sets the toggle. With no binding, the
        // toggle is cleared and disabled, so there is nothing to invert.
        var axisActions = map.GetElementMapsWithAction(inputAction.id);
        if (axisActions != null && axisActions.Length > 0)
        {
            axisInvertToggle.setSelected(axisActions[0].invert, false);
            axisInvertToggle.setInteractable(true);
        }
        else
        {
            axisInvertToggle.setSelected(false, false);
            axisInvertToggle.setInteractable(false);
        }

        processEntryOptions();
    }

    private void invertToggleClicked(bool selected)
    {
        if (_axisInvertChangeCallback != null)
        {
            _axisInvertChangeCallback.Invoke(_actionName, selected, _controller);
        }
    }

    public void registerAxisInvertChangeRequest(Action<string, bool, Controller> c)
    {
        _axisInvertChangeCallback += c;
    }

    public void unregisterAxisInvertChangeRequest(Action<string, bool, Controller> c)
    {
        if (_axisInvertChangeCallback != null)
            _axisInvertChangeCallback -= c;
    }
}
