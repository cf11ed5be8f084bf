/*
 * A list button showing one driver's name, skill description and current route, with an optional
 * remove button that unassigns the driver from the given route. setDriverInfo must run first,
 * since removal uses the IDs it stores. The remove handler is attached only while the element is
 * enabled. After a removal, listeners registered through registerOnRemove are told which element
 * was removed.
 */
using CyriTec;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RouteDriverListElement : UIButton
        , GARRETRAFriendSingleton<Company>.Friend
        , GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField] Text _driverName; // Text containing driver's name
    [SerializeField] Text _driverEfficiency; // Text containing driver's efficiency
    [SerializeField] Text assignedToRoute; // Text containing the name of the route the driver is assigned to
    [SerializeField] UIButton _removeButton;

    private Action<RouteDriverListElement> _onRemove;
    /// <summary>
    /// -1 means not set; the remove coroutine skips the unassignment while either ID is -1.
    /// </summary>
    int _driverID = -1;
    int _routeID = -1;

    protected override void onEnable()
    {
        if (_removeButton != null)
        {
            _removeButton.registerOnInput(onRemovePressed);
        }
    }

    protected override void onDisable()
    {
        if (_removeButton != null)
        {
            _removeButton.unregisterOnInput(onRemovePressed);
        }
    }

    public void setDriverInfo(int driverID, int routeID = -1)
    {
        _driverID = driverID;
        _routeID = routeID;

        Company.CompanyData.DriverInfo driverInfo = GARRETRAFriendSingleton<Company>.instance(this).getDriverInfo(_driverID);
        Company.CompanyData.RouteInfo selectedRouteInfo = GARRETRAFriendSingleton<Company>.instance(this).getBusRoute(_routeID);

        _driverName.text = driverInfo.name;
        _driverEfficiency.text = BUSHelper.getSkillLevelDescFrom(driverInfo.efficiency);

        if (_removeButton != null)
        {
            // The remove button appears only when the route lookup returns a route.
            _removeButton.gameObject.SetActive(selectedRouteInfo != null);
        }
        if (assignedToRoute != null)
        {
            // Shows "-" unless some route lists this driver, and the first matching route's name
            // is used.
            assignedToRoute.text = "-";
            foreach (Company.CompanyData.RouteInfo routeInfo in GARRETRAFriendSingleton<Company>.instance(this).getAllBusRoutes())
            {
                if (routeInfo.assignedDrivers.Contains(driverID))
                {
                    assignedToRoute.text = routeInfo.name;
                    break;
                }
            }
        }
    }

    public int getDriverID()
    {
        return _driverID;
    }
    void onRemovePressed(byte value)
    {
        StartCoroutine(onRemovePressedCo());
    }

    IEnumerator onRemovePressedCo()
    {
        if (_routeID != -1 && _driverID != -1)
        {
            // Waits for the unassignment coroutine to finish before notifying other players, and
            // only notifies when the company is shared and online.
            yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance(this).updateDriverAssignment(_driverID, _routeID, false));

            if (GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline())
            {
                GARRETRAFriendSingleton<NetworkManager>.instance(this).sendEventToPhoton(NetworkManager.EventCode.RouteStateUpdated, null);
            }
        }
        // Remove listeners run even when either ID is still -1 and no unassignment happened.
        if (_onRemove != null)
            _onRemove(this);
    }

    public void registerOnRemove(Action<RouteDriverListElement> del)
    {
        _onRemove += del;
    }

    public void unregisterOnRemove(Action<RouteDriverListElement> del)
    {
        _onRemove -= del;
    }
}
