/*
 * Shows a localized heading row among the control settings and hides it for controller types its
 * EntryOptions exclude. The text is set on awake from the serialized key, and again in setup,
 * which can replace that key.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ControlSettingsSeparator : GARRETRAMonoBehaviour
{
    [SerializeField] private GARRETRALocaKey locaKey;
    [SerializeField] private Text separatorText;

    private ControlSettingsEntry.EntryOptions entryOptions;
    private Controller controller;

    protected override void onAwake()
    {
        updateText();
    }

    public void setup(GARRETRALocaKey locaKey, Controller controller, ControlSettingsEntry.EntryOptions entryOptions)
    {
        this.locaKey = locaKey;
        this.entryOptions = entryOptions;
        this.controller = controller;

        // setup needs a non-null controller and options, because updateVisibility reads both.
        updateVisibility();
        updateText();
    }

    protected void updateText()
    {
        if (separatorText != null)
        {
            separatorText.text = Language.Get(locaKey);
        }
    }

    protected void updateVisibility()
    {
        // Only keyboard and joystick can show the separator; other types hide it.
        switch (controller.type)
        {
            case ControllerType.Keyboard:
                gameObject.SetActive(entryOptions.keyboardVisible);
                break;

            case ControllerType.Joystick:
                gameObject.SetActive(entryOptions.gamepadVisible);
                break;

            default:
                gameObject.SetActive(false);
                break;
        }
    }

    public void changeController(Controller controller)
    {
        this.controller = controller;
        // The text does not depend on the controller, so only visibility is refreshed.
        updateVisibility();
    }
}
