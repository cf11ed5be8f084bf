/*
 * Builds a selectable list with one entry per joystick reported by InputSetup and keeps one chosen
 * controller, identified by its robust GUID. fillEntries rebuilds the list and re-marks the toggle
 * of the remembered selection. Toggling an entry updates that selection and, when an entry is
 * selected, notifies the callbacks added through registerOnSelected. setSelectedID can set the
 * selection before or after filling. Disabling the component tears the list down, so fillEntries
 * has to run again when it is shown.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

public class ControllerPresetEntriesController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend
{
    public delegate void BusIDCallback(int busID);

    #region member

    [SerializeField]
    private GameObject entryPrefab;
    
    [SerializeField]
    private RectTransform listTransform;

    [SerializeField]
    private ToggleGroup toggleGroup;

    private InputSetup.RobustGUID _selectedID = InputSetup.RobustGUID.NotSet;
    private System.Action<InputSetup.RobustGUID> _onControllerSelected;

    /// <summary>
    /// Maps each listed controller's GUID to its toggle so setSelectedID can select a row later; it
    /// is rebuilt together with the rows.
    /// </summary>
    private Dictionary<InputSetup.RobustGUID, UIToggle> _controllerToggles = new Dictionary<InputSetup.RobustGUID, UIToggle>();

    #endregion
    #region interface

    public void fillEntries()
    {        
        // Old rows and the map are cleared first, so repeated calls neither duplicate rows nor
        // keep toggles of destroyed objects.
        listTransform.destroyChildren();
        _controllerToggles.Clear();

        //use new Controller-System
        foreach (Rewired.Joystick joystick in InputSetup.getAllJoysticks())
        {
        	InputSetup.RobustGUID guid = joystick.getRobustGUID();

            var entryGo = Instantiate(entryPrefab);
            var entryRect = (RectTransform)entryGo.transform;
            entryRect.SetParent(listTransform);
            entryRect.localScale = Vector.One;

            var entry = entryGo.GetComponent<ControllerPresetEntry>();
            if(entry != null)
            {
                entry.init(joystick);
            }

            var toggle = entryGo.GetComponent<UIToggle>();
            if (toggle != null)
            {
                toggle.setToggleGroup(toggleGroup);
                toggle.registerOnInput(onControllerToggled);
                // Only the joystick matching the remembered ID starts selected, so a controller
                // chosen before a refill stays marked.
                toggle.setSelected(_selectedID.isSameController(joystick));
                // Indexer assignment means a second joystick with the same GUID replaces the first
                // toggle instead of throwing.
                _controllerToggles[guid] = toggle;
            }
        }
    }
    #endregion

    protected override void onDisable()
    {
        listTransform.destroyChildren();
        _controllerToggles.Clear();
    }

    /// <summary>
    /// Selecting stores the entry's GUID and fires the callback; deselecting only resets the ID to
    /// NotSet and notifies no one.
    /// </summary>
    private void onControllerToggled(bool selected, GameObject sender)
    {
        if(selected)
        {
            ControllerPresetEntry entry = sender.GetComponent<ControllerPresetEntry>();
            if (entry != null)
            {
                _selectedID = entry.getGuid();
                if (_onControllerSelected != null)
                    _onControllerSelected(_selectedID);
            }
        }
        else
        {
            _selectedID = InputSetup.RobustGUID.NotSet;
        }
    }

    public void setSelectedID(InputSetup.RobustGUID guid)
    {
        _selectedID = guid;
        // If the GUID is not in the map, for example before fillEntries ran, the ID is still
        // stored and applied by the next fill.
        if(_controllerToggles.ContainsKey(_selectedID))
            _controllerToggles[_selectedID].setSelected(true);
    }

    #region events
    public void registerOnSelected(System.Action<InputSetup.RobustGUID> del)
    {
        _onControllerSelected += del;
    }

    public void unregisterOnSelected(System.Action<InputSetup.RobustGUID> del)
    {
        _onControllerSelected -= del;
    }
    #endregion
}
