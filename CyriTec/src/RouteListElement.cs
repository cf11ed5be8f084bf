/*
 * A clickable row for one bus route, showing its id and a start-to-end description. Its edit and
 * delete buttons forward to the TabletMenuRouteState passed into setRouteID. A coroutine polls the
 * company and shows a warning sign when the route is missing or inactive. Deletion asks for
 * confirmation in a yes/no dialogue first.
 */
using System.Collections;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class RouteListElement : UIButton, GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField]
    private Text _routeIDText;
    [SerializeField]
    private Text _routeDescText;
    [SerializeField]
    private GameObject highlightObject;
    [SerializeField]
    private UIButton editButton;
    [SerializeField]
    private UIButton deleteButton;
    [SerializeField]
    private GameObject nonActiveWarningSign;
    
    private TabletMenuRouteState _routeState;
    /// <summary>
    /// Starts at -1, so the polling loop does nothing until setRouteID stores a positive id.
    /// </summary>
    private int _routeID = -1;
    private bool _highlighted = false;

    public int getRouteID()
    {
        return _routeID;
    }

    public Transform getEditButton()
    {
        return editButton.transform;
    }

    protected override void onStart()
    {
        // Applies any highlight set before Start, since setHighlighted only touches the object
        // when the value changes.
        highlightObject.SetActive(_highlighted);
        deleteButton.registerOnInput(handleDeleteClicked);
        editButton.registerOnInput(handleEditClicked);
    }

    protected override void onEnable()
    {
        base.onEnable();
        StartCoroutine(slowUpdateCo());
    }

    private IEnumerator slowUpdateCo()
    {
        while (true)
        {
            if (_routeID > 0)
            {
                var route = GARRETRAFriendSingleton<Company>.instance(this).getBusRoute(_routeID);
                if (nonActiveWarningSign != null)
                {
                    nonActiveWarningSign.SetActive(route == null || !route.isActiveRoute());
                }
            }

            yield return WaitForSecondsRT(0.2f);
        }
    }

    public void setRouteID(int routeID, TabletMenuRouteState routeState)
    {
        _routeID = routeID;
        _routeIDText.text = routeID.ToString();
        _routeState = routeState;
        updateStartEndText();
    }

    public void updateStartEndText()
    {
        Company.CompanyData.RouteInfo route = GARRETRAFriendSingleton<Company>.instance(this).getBusRoute(_routeID);
        // Routes with zero or one stop show the in-progress text instead of a start and end
        // description.
        _routeDescText.text = route.route.Count <= 1 ? Language.Get(BUSLocaKeys.ui_routeCreationInProgress) : route.getRouteFromTo();
    }

    public void setHighlighted(bool highlight)
    {
        // Skipped when unchanged, so repeated calls with the same value do no work.
        if (_highlighted != highlight)
        {
            _highlighted = highlight;

            if (highlightObject != null)
            {
                highlightObject.SetActive(_highlighted);
            }
        }
    }

    private void handleEditClicked(byte value)
    {
        // The route state has this row's id selected by the time onEditRoutePressed is called.
        _routeState.setSelectedRouteID(_routeID);
        _routeState.onEditRoutePressed(value);
    }

    private void handleDeleteClicked(byte value)
    {
        DialogueManager.inst.openGeneralDialogue((res) => {
            // Any result other than Yes leaves the route in place. deleteRouteWithIndex receives
            // the route id.
            if (res == DialogueResult.Yes)
            {
                _routeState.deleteRouteWithIndex(_routeID);
            }
        }, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_deleteRoute_title.localized, BUSLocaKeys.dlg_deleteRoute_content.localized);
    }

    protected override void onDestroy()
    {
        editButton.unregisterOnInput(handleEditClicked);
        deleteButton.unregisterOnInput(handleDeleteClicked);

        base.onDestroy();
    }
}
