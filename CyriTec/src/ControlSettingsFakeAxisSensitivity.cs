/*
 * Drives a slider that is not tied to a Rewired axis: its value comes from a getter supplied by
 * the caller, and user changes go to AxisChangeCallback subscribers. setup stores the getter,
 * label and options, then calls changeController, which pulls the current value and sets
 * visibility by controller type. setMinMax and the integerValues flag shape the slider's range and
 * steps.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControlSettingsFakeAxisSensitivity : GARRETRAMonoBehaviour
{
    [SerializeField] private CyriTec.UISlider sensitivitySlider;
    [SerializeField] private Text axisNameText;

    private Controller _controller;
    private ControlSettingsEntry.EntryOptions _entryOptions;
    private AxisChangeCallback _axisSensChangeRequestCallback;
    /// <summary>
    /// Called on every controller change to refresh the slider, so setup must set it before
    /// changeController runs.
    /// </summary>
    private AxisSetMethod _axisSetValueMethod;

    protected override void onAwake()
    {
        base.onAwake();

        sensitivitySlider.registerOnInput(onAxSensValueChanged);
    }

    /// <summary>
    /// entryOptions may be null, which makes the row visible for both keyboard and joystick.
    /// </summary>
    public void setup(AxisSetMethod setValueMethod, Controller controller, string axisNameLocalized, ControlSettingsEntry.EntryOptions entryOptions = null, bool integerValues = false)
    {
        _entryOptions = entryOptions;
        _controller = controller;
        _axisSetValueMethod = setValueMethod;
        if (axisNameText != null)
        {
            axisNameText.text = axisNameLocalized;
        }

        sensitivitySlider.Element.wholeNumbers = integerValues;

        changeController(_controller);
        processEntryOptions();        
    }

    public void setMinMax(float min, float max)
    {
        sensitivitySlider.Element.minValue = min;
        sensitivitySlider.Element.maxValue = max;
    }

    public void changeController(Controller controller)
    {
        _controller = controller;
        updateSliderValue();
        processEntryOptions();
    }

    private void updateSliderValue()
    {
        // Unlike the axis sensitivity row, the value is read whatever the controller type or
        // visibility.
        sensitivitySlider.setValue(_axisSetValueMethod());
    }

    private void processEntryOptions()
    {
        // Other controller types hide the row even when the options are null.
        switch (_controller.type)
        {
            case ControllerType.Joystick:
                gameObject.SetActive(_entryOptions == null || _entryOptions.gamepadVisible);
                break;
            case ControllerType.Keyboard:
                gameObject.SetActive(_entryOptions == null || _entryOptions.keyboardVisible);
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
            // Subscribers get the slider value as it is; no scaling is applied here.
            _axisSensChangeRequestCallback(value);
        }
    }

    public void registerAxisSensChangeRequest(AxisChangeCallback c)
    {
        _axisSensChangeRequestCallback += c;
    }

    public void unregisterAxisSensChangeRequest(AxisChangeCallback c)
    {
        if (_axisSensChangeRequestCallback != null)
            _axisSensChangeRequestCallback -= c;
    }

    public delegate void AxisChangeCallback(float value);
    public delegate float AxisSetMethod();
}
