/*
 * Shows a sensitivity slider for one named axis, taking its starting value from a Rewired
 * InputBehavior and reporting slider moves to subscribers by axis name. setup labels the row and
 * calls changeController. changeController loads the slider value for the controller type, then
 * applies the per-type visibility from EntryOptions. Slider changes go only to registered
 * callbacks; this class never writes back to the InputBehavior.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControlSettingsAxisSensitivity : GARRETRAMonoBehaviour
{
    [SerializeField] private CyriTec.UISlider sensitivitySlider;
    [SerializeField] private Text axisNameText;

    /// <summary>
    /// Source of the values shown; it is read on each controller change and never written here.
    /// </summary>
    private Rewired.InputBehavior _iBehavior;
    private Controller _controller;
    private ControlSettingsEntry.EntryOptions _entryOptions;
    private Action<string, float> _axisSensChangeRequestCallback;
    private string _axisName = string.Empty;

    protected override void onAwake()
    {
        base.onAwake();

        sensitivitySlider.registerOnInput(onAxSensValueChanged);
    }

    public void setup(string axisName, Rewired.InputBehavior iBehavior, ControlSettingsEntry.EntryOptions entryOptions, Controller controller)
    {
        _axisName = axisName;
        _entryOptions = entryOptions;
        _controller = controller;
        _iBehavior = iBehavior;
        var translatableName = axisName.Replace(" ", string.Empty);
        translatableName = translatableName.Replace("-", string.Empty);
        if (axisNameText != null)
        {
            axisNameText.text = Language.Get("ui_settings_controls_" + translatableName) + " " +
                                Language.Get(BUSLocaKeys.ui_settings_controlsTexts_sensitivity);
        }

        changeController(_controller);
        processEntryOptions();
    }

    public void changeController(Controller controller)
    {
        _controller = controller;
        updateSliderValue();
        processEntryOptions();
    }

    private void updateSliderValue()
    {
        // Only a visible row's slider is loaded. A hidden row keeps its previous value, and other
        // controller types leave the slider untouched.
        switch (_controller.type)
        {
            case ControllerType.Joystick:
            {
                if (_entryOptions.gamepadVisible)
                {
                    sensitivitySlider.setValue(_iBehavior.joystickAxisSensitivity);
                }
            }
                break;
            case ControllerType.Keyboard:
            {
                if (_entryOptions.keyboardVisible)
                {
                    // Mouse sensitivity is shown divided by 0.1, about ten times the stored value,
                    // so 0.5 shows as about 5. Joystick sensitivity above is shown as stored.
                    sensitivitySlider.setValue(_iBehavior.mouseXYAxisSensitivity / 0.1f);
                }
            }
                break;
        }
    }

    private void processEntryOptions()
    {
        // Rows only appear for keyboard or joystick; any other type hides the row.
        switch (_controller.type)
        {
            case ControllerType.Joystick:
                gameObject.SetActive(_entryOptions.gamepadVisible);
                break;
            case ControllerType.Keyboard:
                gameObject.SetActive(_entryOptions.keyboardVisible);
                break;
            default:
                gameObject.SetActive(false);
                break;
        }
    }

    private void onAxSensValueChanged(float value)
    {
        if (_axisSensChangeRequestCallback != null)
        {
            // Subscribers get the raw slider value, so for keyboard it is still in the ten-times
            // scale used for display.
            _axisSensChangeRequestCallback.Invoke(_axisName, value);
        }
    }

    public void registerAxisSensChangeRequest(Action<string, float> c)
    {
        _axisSensChangeRequestCallback += c;
    }

    public void unregisterAxisSensChangeRequest(Action<string, float> c)
    {
        if (_axisSensChangeRequestCallback != null)
            _axisSensChangeRequestCallback -= c;
    }
}
