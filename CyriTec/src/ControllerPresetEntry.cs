/*
 * Forms one row of the controller list. It stores the joystick's robust GUID for later lookup and
 * shows the name from the config. When no configured controller preset is valid for the joystick,
 * it colors the name and sets a tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using CyriTec;

public class ControllerPresetEntry : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend
{
    #region members

    [SerializeField]
    private Text _name;

    private InputSetup.RobustGUID _robustGuid;

    [SerializeField]
    private Color _unsupportedColor = Color.red;

    [SerializeField]
    private GARRETRALocaKey _unsupportedTooltip = BUSLocaKeys.ui_dialog_controllerPresetsNoneTooltip;

    #endregion

    #region interface
    public void init(Joystick joystick)
    {
        _robustGuid = joystick.getRobustGUID();
        _name.text = Config.data.getControllerName(joystick);
        //Show Controller was not supported
        if (!Config.data.controllerPresets.Contains(x => x.isValidFor(joystick)))
        {
            // Runs only when no entry in Config.data.controllerPresets passes isValidFor for this
            // joystick.
            _name.color = _unsupportedColor;

            UIToggle toggle = GetComponent<UIToggle>();
            if (toggle != null)
                toggle.setTooltip(_unsupportedTooltip);
        }
    }

    public InputSetup.RobustGUID getGuid()
    {
        return _robustGuid;
    }
    #endregion
}
