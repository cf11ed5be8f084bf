/*
 * Drives the tablet map view: it places a rotating player icon, the stops of the active bus route,
 * GPS route lines, the time left to the next stop and traffic markers. Traffic indications live in
 * a static registry that any code can add to, move or remove by integer id; the map only mirrors
 * that registry into UI markers. A coroutine started on entering refreshes stops, route lines,
 * remaining time and traffic markers every 0.2 seconds while the player drives with the route UI
 * enabled, and LateUpdate moves and turns the player icon every frame. onLeave hides the map
 * layers and destroys both route lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;
using CyriTec;

public class TabletMenuMapState : BasicMenuMapState
{
    [SerializeField]
    [Header("-= Tablet Menu Map State =-")]
    private bool _recenterOnUpdate = false;
    [SerializeField]
    private RectTransform _playerIcon;

    [Header("Current Route")]
    [SerializeField]
    private RectTransform _routeStopsContainer;
    [SerializeField]
    private GameObject _routeStopPrefab;
    [SerializeField]
    private bool _showBusstopNames = true;
    [SerializeField, Tooltip("If set to true it will draw the rest of the route after the next goal as well.")]
    private bool drawRemainingRoute = false;
    private UIRoute _route;
    private UIRoute _remainingRoute;
    /// <summary>
    /// Last seen value of Session.showActiveRouteUI, used to notice when the route UI is switched
    /// off.
    /// </summary>
    private bool _oldShowRoute = false;
    /// <summary>
    /// Stop markers keyed by busstop ID, so one marker is shared by a stop wherever it appears in
    /// the route.
    /// </summary>
    private Dictionary<int, BusstopButton> _busstops = new Dictionary<int, BusstopButton>();
    /// <summary>
    /// Stops shown in the previous refresh; whatever is left here after the current stops are
    /// updated has its marker destroyed.
    /// </summary>
    private List<BusRouteRuntime.RouteStop> _oldStops = new List<BusRouteRuntime.RouteStop>();
    [SerializeField]
    private UnityEngine.UI.Text remainingTime = null;

    /// <summary>
    /// Compared in squared form, so the limit is 100 square units.
    /// </summary>
    private const float PATH_DISTANCE_TRESHOLD = 10;

    [Header("Traffic Indicators")]
    [SerializeField]
    private RectTransform trafficIndicationsContainer;
    [SerializeField]
    private RectTransform trafficIndicationPrefab;
    /// <summary>
    /// UI markers keyed by the same ids as the static registry below.
    /// </summary>
    private Dictionary<int, RectTransform> _trafficIndicationsTrans = new Dictionary<int, RectTransform>(8);
    #region static traffic indication lib
    class TrafficIndicationInfo
    {
        public Vector2 position;
        public Sprite sprite;
        public GARRETRALocaKey tooltipLocaKey;

        public TrafficIndicationInfo(Vector2 position, Sprite sprite, GARRETRALocaKey tooltipLocaKey)
        {
            this.position = position;
            this.sprite = sprite;
            this.tooltipLocaKey = tooltipLocaKey;
        }
    }

    /// <summary>
    /// Static, so indications added before the map exists or while it is closed are still shown
    /// once the map updates.
    /// </summary>
    private static Dictionary<int, TrafficIndicationInfo> _trafficIndications = new Dictionary<int, TrafficIndicationInfo>(8);
    private static int _nextFreeTrafficIndicationID = 0;
    public static int addTrafficIndication(Sprite sprite, Vector3 globalPos, GARRETRALocaKey tooltipLocalKey)
    {
        // Ids come from an ever-increasing counter, so a removed id is not handed out again.
        var nextId = _nextFreeTrafficIndicationID++;
        // Only the x and z of the world position are kept; these are later used directly as the
        // marker's anchored position.
        _trafficIndications[nextId] = new TrafficIndicationInfo(globalPos.xz(), sprite, tooltipLocalKey);

        return nextId;
    }
    /// <summary>
    /// Returns false for an unknown id or a null entry; otherwise moves the indication and returns
    /// true.
    /// </summary>
    public static bool updateTrafficIndication(int id, Vector3 globalPos)
    {
        TrafficIndicationInfo value;
        if (!_trafficIndications.TryGetValue(id, out value) || value == null)
            return false;
        
        value.position = globalPos.xz();
        return true;
    }
    /// <summary>
    /// Returns whether the id was present; the marker itself disappears on the next map refresh.
    /// </summary>
    public static bool removeTrafficIndication(int id)
    {
        return _trafficIndications.Remove(id);
    }
    /// <summary>
    /// Scratch list for ids to remove, since the dictionary can't be changed while it is being
    /// enumerated.
    /// </summary>
    private static List<int> _tmpIntList = new List<int>(8);
    #endregion

    protected override void onAwake()
    {
        base.onAwake();

        // The icon and stops follow startsVisible until the state is first entered.
        _playerIcon.gameObject.SetActive(this.startsVisible);
        _routeStopsContainer.gameObject.SetActive(this.startsVisible);
    }

    protected override void onEnter()
    {
        base.onEnter();

        _playerIcon.gameObject.SetActive(true);
        _routeStopsContainer.gameObject.SetActive(true);
        if (trafficIndicationsContainer)
            trafficIndicationsContainer.gameObject.SetActive(true);

        if (Registry.player)
        {
            Vector3 playerPos = Registry.player.getPosition();
            Vector2 playerPosWithoutHeight = new Vector2(playerPos.x, playerPos.z);

            // Centres on the player's x and z, dropping the height.
            centerOnPosition(playerPosWithoutHeight);
        }

        // A new coroutine is started on each entry.
        StartCoroutine(slowUpdateCo());
    }

    protected override void onLeave()
    {
        base.onLeave();

        lineContainer.gameObject.SetActive(true);
        _playerIcon.gameObject.SetActive(false);
        _routeStopsContainer.gameObject.SetActive(false);
        if (trafficIndicationsContainer)
            trafficIndicationsContainer.gameObject.SetActive(false);

        // Route lines are destroyed and nulled so the next entry starts without old lines.
        if (_route != null)
        {
            _route.destroy(true);
            _route = null;
        }
        if(_remainingRoute != null)
        {
            _remainingRoute.destroy(true);
            _remainingRoute = null;
        }
    }

    private IEnumerator slowUpdateCo()
    {
        while (true)
        {
            // Any exception in one pass is logged and the loop goes on, so one failure doesn't
            // stop later refreshes.
            try
            {

                #region destroy route if needed
                // Acts only on a change of the flag; when it goes off, the existing lines are
                // destroyed.
                if (Registry.Session.showActiveRouteUI != _oldShowRoute)
                {
                    if (!Registry.Session.showActiveRouteUI)
                    {
                        if (_route != null)
                        {
                            _route.destroy(true);
                            if(_remainingRoute != null)
                                _remainingRoute.destroy(true);
                            UnityEngine.Debug.Log("Destroying GPS lines");
                        }
                    }
                    _oldShowRoute = Registry.Session.showActiveRouteUI;
                }
                #endregion

                if (Registry.player.isDriving() && Registry.Session.showActiveRouteUI)
                {
                    _routeStopsContainer.gameObject.SetActive(true);
                    Bus bus = Registry.player.getDrivenVehicle() as Bus;
                    BusRouteRuntime activeRoute = Registry.Session.activeRoute;

                    // Stop markers are refreshed whenever there is an active route, even if the
                    // driven vehicle is not a Bus.
                    updateBusstops(activeRoute);

                    if (bus != null)
                    {
                        #region draw remaningRoute
                        if (drawRemainingRoute)
                        {
                            // The previous remaining-route line is destroyed on every pass before
                            // a new one may be drawn.
                            if (_remainingRoute != null)
                            {
                                _remainingRoute.destroy(true);
                            }
 
                            // Drawn only when more than one stop is left; with 5 stops and next
                            // index 2, 5 - 2 = 3, so GetRange(2, 3) passes route entries 2, 3 and
                            // 4.
                            if (activeRoute != null && activeRoute.isNextStopAvailable() && activeRoute.getStopCount() - activeRoute.getNextStopIndex() > 1)
                            {
                                int currentStop = activeRoute.getNextStopIndex();
                                List<int> remainingRoute = new List<int>(activeRoute.getRawRoute().GetRange(currentStop, activeRoute.getStopCount() - currentStop));
                                _remainingRoute = calculateAndDrawRoute(-1, remainingRoute, Config.data.curRouteOtherLineColor, activeRoute.getStop(currentStop).forwardFactor);
                            }
                        }
                        #endregion

                        // The line to the next target is rebuilt from the bus's current position
                        // on every pass.
                        if (_route != null)
                            _route.destroy(true);

                        IOnStreetObject goal = activeRoute != null ? activeRoute.getNextTargetOnRoute() : null;
                        if (goal != null)
                        {
                            _route = calculateAndDrawRoute(bus, goal, Config.data.curRouteNextLineColor);

                            if (_route != null)
                            {
                                Vector3 busPos = bus.getPosition();
                                Vector2 busPos2D = new Vector2(busPos.x, busPos.z);
                                Vector2? routeStart = _route.getRoutePoint(0);
                                if (routeStart.HasValue)
                                {
                                    // If the line starts more than 10 units from the bus, the bus
                                    // position becomes its start point, otherwise null is passed;
                                    // for example 12 units gives 144 > 100, so the bus position is
                                    // used, while 5 units gives 25 and null.
                                    float distance = (routeStart.Value - busPos2D).sqrMagnitude;
                                    if (distance > HelperFunctions.squared(PATH_DISTANCE_TRESHOLD))
                                        routeStart = busPos2D;
                                    else
                                        routeStart = null;
                                }
                                _route.setStartPoint(routeStart);
                            }
                        }
                    }

                    if (activeRoute != null)
                    {
                        // Seconds are rounded to whole numbers and shown as minutes:seconds; 125.4
                        // becomes 125 s and shows 02:05. TimeSpan.Minutes drops whole hours, so
                        // 3700 s shows 01:40.
                        float leftTime = activeRoute.getScheduleTimeToStop(activeRoute.getNextStopIndex());
                        TimeSpan leftTimeAsTime = new TimeSpan(0, 0, Mathf.RoundToInt(leftTime));
                        if (remainingTime != null)
                            remainingTime.text = leftTimeAsTime.Minutes.ToString("00") + ":" + leftTimeAsTime.Seconds.ToString("00");
                    }

                    #region Traffic Indications
                    updateTrafficIndications();
                    #endregion
                }
                else 
                {
                    _routeStopsContainer.gameObject.SetActive(false);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            // The wait comes after the try/catch, so it also follows a failed pass.
            yield return WaitForSecondsRT(0.2f);
        }
    }

    private void updateBusstops(BusRouteRuntime activeRoute)
    {
        if (activeRoute == null)
            return;

        ReadOnlyCollection<BusRouteRuntime.RouteStop> remainingRoute = activeRoute.getRemainingStops();
        // Display number of the next stop, one more than its zero-based index; with next index 2
        // the next stop shows 3 and later stops 4, 5 and so on.
        int goldenStopIndex = activeRoute.getNextStopIndex() + 1;

        if (remainingRoute.Count > 0)
        {
            #region handle first entry
            updateBusstop(remainingRoute, 0, goldenStopIndex);
            #endregion
        }

        // Later stops get markers only when the remaining route is drawn; otherwise only the next
        // stop is shown.
        if (drawRemainingRoute)
        {
            #region handle remaining routes
            for (int i = 1; i < remainingRoute.Count; i++)
            {
                updateBusstop(remainingRoute, i, goldenStopIndex + i);
            }
            #endregion
        }

        // Every stop updated above removed itself from _oldStops, so only markers for stops that
        // have dropped out of the route are destroyed here.
        foreach (var o in _oldStops)
        {
            if (o == null)
                continue;
            BusstopButton b;
            if (_busstops.TryGetValue(o.busstopID, out b))
            {
                if(b)
                    Destroy(b.gameObject);
                _busstops.Remove(o.busstopID);
            }
        }
        _oldStops.Clear();
        // Stores the full remaining list, including stops that got no marker this time.
        _oldStops.AddRange(remainingRoute);
    }

    /// <summary>
    /// Creates a marker for the stop or recolours the existing one, index 0 getting the next-stop
    /// colour and every other index the other-stop colour, then sets its number and shows it only
    /// where isVisibleOnMap accepts its position.
    /// </summary>
    private void updateBusstop(ReadOnlyCollection<BusRouteRuntime.RouteStop> remainingRoute, int index, int displayIndex = -1)
    {
        var thisStop = remainingRoute[index];
        #region create Prefab
        if (!_busstops.ContainsKey(thisStop.busstopID))
        {
            createBusstop(remainingRoute[index], index != 0 ? Config.data.curRouteOtherStopColor : Config.data.curRouteNextStopColor);
        }
        else
        {
            #region change Color
            _busstops[thisStop.busstopID].setColor(index != 0 ? Config.data.curRouteOtherStopColor : Config.data.curRouteNextStopColor);
            #endregion
        }
        #endregion

        #region set the displayIndex
        _busstops[thisStop.busstopID].setIndex(displayIndex);
        #endregion

        var busstopGO = _busstops[thisStop.busstopID];
        if (busstopGO != null)
            busstopGO.gameObject.SetActive(isVisibleOnMap(busstopGO.getAnchoredPosition()));
        else
            Debug.LogError("TabletMenuMapState: Either no busstop was created or the creation did not work correctly (e.g. no BusstopButton on Prefab)! But this shouldn't happen!", gameObject);

        // Marks this stop as still in use, so updateBusstops keeps its marker.
        _oldStops.Remove(thisStop);
    }

    private void createBusstop(BusRouteRuntime.RouteStop routeStop, Color stopColor)
    {
        // The marker comes from the object pool and is placed at the busstop's world position
        // inside the stops container.
        var busStopObj = ObjectPoolController.Instantiate(_routeStopPrefab);
        var busstop = busStopObj.GetComponent<BusstopButton>();
        busstop.setBusstop(routeStop.busstop, stopColor);
        busstop.setParent(_routeStopsContainer, routeStop.busstop.getPosition());
        busstop.setLabelVisibility(_showBusstopNames);
        _busstops[routeStop.busstopID] = busstop;
    }

    /// <summary>
    /// Syncs the UI markers with the static registry in three steps: destroy markers whose id is
    /// gone or whose transform was destroyed, drop those keys, then create any missing markers and
    /// move every marker to its stored position.
    /// </summary>
    private void updateTrafficIndications()
    {
        _tmpIntList.Clear();
        foreach (var ti in _trafficIndicationsTrans)
        {
            if (!_trafficIndications.ContainsKey(ti.Key) || ti.Value == null)
            {
                _tmpIntList.Add(ti.Key);
                if (ti.Value != null) GameObject.Destroy(ti.Value.gameObject);
            }
        }
        foreach (var tiKey in _tmpIntList)
        {
            _trafficIndicationsTrans.Remove(tiKey);
        }
        foreach (var ti in _trafficIndications)
        {
            RectTransform tiInstance;
            if (!_trafficIndicationsTrans.TryGetValue(ti.Key, out tiInstance))
            {
                // Without a prefab, or when the instance has no RectTransform, the indication is
                // skipped and creation is tried again on the next refresh.
                if (trafficIndicationPrefab == null)
                    continue;
                GameObject instanceObject = ObjectPoolController.Instantiate(trafficIndicationPrefab.gameObject);
                if (instanceObject == null)
                    continue;
                tiInstance = instanceObject.transform as RectTransform;
                if (tiInstance == null)
                    continue;
                _trafficIndicationsTrans[ti.Key] = tiInstance;

                tiInstance.SetParent(trafficIndicationsContainer, false);
                var image = tiInstance.GetComponent<UnityEngine.UI.Image>();
                if (image)
                    image.sprite = ti.Value.sprite;
                var tooltip = instanceObject.GetComponent<UITooltipElement>();
                if (tooltip != null)
                {
                    tooltip.setTooltip(ti.Value.tooltipLocaKey);
                }
            }
            tiInstance.anchoredPosition = ti.Value.position;

            // Markers outside the visible map area are deactivated, not destroyed.
            tiInstance.gameObject.SetActive(isVisibleOnMap(tiInstance.anchoredPosition));
        }
    }

    public void LateUpdate()
    {
        #region player or bus is more important than the other
        // Uses the player's own position unless driving a Bus, in which case the bus position and
        // heading take over.
        Vector3 playerPosition = Registry.player.getPosition();
        Vector3 playerForwardDir = Vector.Zero;
        if (Registry.player.isDriving())
        {
            // GPS lines are shown only while driving and hidden on foot; activeSelf is checked
            // first, so SetActive is only called when the state actually changes.
            if (!lineContainer.gameObject.activeSelf)
                lineContainer.gameObject.SetActive(true);

            Bus drivenBus = Registry.player.getDrivenVehicle() as Bus;
            if (drivenBus != null)
            {
                playerPosition = drivenBus.getPosition();
                playerForwardDir = drivenBus.getForwardDirection();
            }
        }
        else
        {
            if (lineContainer.gameObject.activeSelf)
                lineContainer.gameObject.SetActive(false);

            playerForwardDir = Registry.player.getForwardDirection();
        }
        #endregion
        #region rotation
        // The heading is flattened to the ground plane before the angle is taken, so slopes don't
        // tilt the icon.
        playerForwardDir.y = 0;
        float angle = HelperFunctions.signedAngle(Vector.Forward, playerForwardDir.normalized, Vector.Up);
        // The signed angle from world forward is negated for the UI z rotation, turning the icon
        // in the opposite sense.
        _playerIcon.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));
        #endregion

        #region position
        Vector2 playerPos = new Vector2(playerPosition.x, playerPosition.z);
        // World x and z are used unchanged as the anchored position, the same mapping used for
        // stops and traffic markers.
        _playerIcon.anchoredPosition = playerPos;

        if (_recenterOnUpdate)
            centerOnPosition(playerPos);
        #endregion
    }
}
