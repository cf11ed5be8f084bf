using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CyriTec;

/// <summary>
/// Basic State of a map drawn on a canvas that draws static color lines on given street nodes in canvas space.
/// </summary>
public abstract class BasicMenuMapState : BasicBusMenuState, GARRETRAFriendSingleton<Company>.Friend
{
    public bool allowScrolling = true;
    private const float ZOOM_SPEED = 0.15f;
    private const float MAX_ZOOM = 1.3f;
    private const float MIN_ZOOM = 0.6f;
    [Header ("-= Basic Menu Map State =-")]
    public GameObject mapContainer = null;
    public bool startsVisible = false;
    public RectTransform lineContainer = null;
    public RectTransform cityMap = null;
    [Tooltip ("The button component lying on the map to process click events")]
    public UIButton mapButton = null;
    private const float LINE_WIDTH = 12f;
    [Tooltip ("Determines if the routes will be drawn in a way that they exceed the map (Enlongated) or that they fall short at the border (Shortened).")]
    public UIRoute.DrawType routeDrawMode = UIRoute.DrawType.Shortened;

    [Header ("Garages")]
    public bool showGarages = true;
    public RectTransform garageContainer = null;
    public GameObject garageIconPrefab = null;

    protected float _desiredZoom = 1f;
    private List<UIRoute> _visibleRoutes = new List<UIRoute>();
    private bool _currentlyDragging = false;
    private bool _currentlyScrolling = false;
    private System.Action<UIRoute> _onClick = null;

    private Vector2 _lastAnchorPos = new Vector2 ();
    private Pair<float, float> _xRange = new Pair<float, float> ();
    private Pair<float, float> _yRange = new Pair<float, float> ();

    private static List<UIRoute> _tmpRoutes = new List<UIRoute> ();


    protected override void onAwake()
    {
        mapContainer.SetActive (startsVisible);
    }

    protected override void onEnter()
    {
        // The zoom is read back from the scale on every entry. The map is re-anchored, and the
        // ranges are forced because the anchor may equal the last cached value.
        _desiredZoom = cityMap.transform.localScale.x;
        _lastAnchorPos = cityMap.anchoredPosition = Vector.Zero2;
        updateRanges (true);

        mapContainer.SetActive (true);

        // Register map button events
        if (mapButton != null)
        {
            if (allowScrolling)
                mapButton.registerOnScroll (onScroll);
            mapButton.registerOnDrag (onDrag);
            mapButton.registerOnPointerClick (onPointerClick);
        }

        // Draw unlocked garages, if enabled
        if (showGarages && Company.instance<BasicMenuMapState>(this) != null && Company.instance<BasicMenuMapState>(this).getCompanyData () is Company.CompanyData data)
        {
            if (garageContainer != null)
            {
                foreach (var id in data.unlockedGarages)
                {
                    // Only ids strictly above None and below the number of enum names are looked
                    // up. Others are skipped silently.
                    if (id <= CompanyGarage.ID.None || id >= (CompanyGarage.ID) System.Enum.GetNames (typeof (CompanyGarage.ID)).Length) continue;

                    var garage = CompanyGarage.getByID (id);
                    if (garage == null)
                    {
                        // Outside the editor, a missing garage is logged before it is skipped.
                        if (!Application.isEditor) Debug.LogError ("BasicMenuMapState: Garage with id " + id + ", could not be found! Either it does not exist or is not initialized yet", gameObject);
                        continue;
                    }

                    var garageIcon = Instantiate (garageIconPrefab);
                    if (garageIcon != null)
                    {
                        // Attach Garage icon to garage container
                        garageIcon.transform.SetParent (garageContainer, false);
                        garageIcon.transform.localScale = Vector.One;
                        var garagePos = garage.getPosition ();
                        // The garage's world x/z becomes the map's x/y and its height is dropped.
                        // This relies on map local units matching world units.
                        garagePos.y = garagePos.z;
                        garagePos.z = 0f;
                        garageIcon.transform.localPosition = garagePos;
                    }
                    else
                    {
                        Debug.LogError ("BasicMenuMapState: Couldn't create the unlocked garage, because the prefab could not be instantiated as a Gameobject!", gameObject);
                        continue;
                    }
                }
            }
            else Debug.LogError ("BasicMenuMapState: Garage container not set! Can't draw unlocked garages!", gameObject);
        }
    }
    protected override void onLeave()
    {
        // Unregister map events.
        if (mapButton != null)
        {
            mapButton.unregisterOnScroll (onScroll);
            mapButton.unregisterOnDrag (onDrag);
            mapButton.unregisterOnPointerClick (onPointerClick);
        }

        mapContainer.SetActive (false);

        // Delete unlocked garages
        if (garageContainer != null) garageContainer.destroyChildren ();
    }

    protected void onScroll(PointerEventData data)
    {
        // HOTFIX: skip the subsequent scroll events, since the regular ui scroll logic does not like the zoom in of the map.
        if (_currentlyScrolling) return;
        _currentlyScrolling = true;
        StartCoroutine (resetScrollingCo ());

        var mousePos = getPositionOnMap (data.position); // Mouse position on the map
        var oldCenter = getCurrentCenterOnMap (); // Position of the currently centered point on the map
        var oldZoom = _desiredZoom;

        // Process the new zoom factor, prevent it from exceeding the limits
        _desiredZoom += ZOOM_SPEED * _desiredZoom * 0.75f * data.scrollDelta.y;
        _desiredZoom = _desiredZoom < MIN_ZOOM ? MIN_ZOOM : _desiredZoom;
        _desiredZoom = _desiredZoom > MAX_ZOOM ? MAX_ZOOM : _desiredZoom;

        // Create a vector between the old center and the mouse click
        var dcenter = mousePos - oldCenter;
        // The difference in zoom between the old and the current
        var dzoom = _desiredZoom - oldZoom;
        // Position of the soon to be center on the map
        var newCenter = oldCenter + dcenter * (dzoom / _desiredZoom);

        cityMap.transform.localScale = Vector.One * _desiredZoom;
        centerOnPosition (newCenter);
        updateRanges (true);

        // Redraw the routes on the map
        redrawVisibleRoutes ();
    }
    private System.Collections.IEnumerator resetScrollingCo ()
    {
        yield return new WaitForSeconds (0.05f * GARRETRATime.timeScale);
        _currentlyScrolling = false;
    }
    protected void onDrag(PointerEventData data)
    {
        // A drag only sets a flag. The click that ends the drag is consumed below.
        if (!_currentlyDragging)
        {
            _currentlyDragging = true;
        }

        redrawVisibleRoutes ();
    }
    protected void onPointerClick(PointerEventData data)
    {
        // A click ending a drag shows the lines, redraws and clears the flag. It never selects a
        // route.
        if (_currentlyDragging)
        {
            if (lineContainer != null)
                lineContainer.gameObject.SetActive (true);

            redrawVisibleRoutes ();
            _currentlyDragging = false;
            return;
        }

        // Only accept left mousebutton click events
        if (_onClick == null || data.pointerId != PointerInputModule.kMouseLeftId) return;

        var pos = getPositionOnMap (data.position);
        // The first route in the list that reports a hit wins, and at most one callback runs per
        // click.
        foreach (var route in _visibleRoutes)
        {
            if (route.hasBeenClicked (pos))
            {
                _onClick (route);
                break;
            }
        }
    }

    /// <summary>
    /// Redraws all the visible routes.
    /// </summary>
    protected void redrawVisibleRoutes ()
    {
        drawRoutes (_visibleRoutes);
    }
    /// <summary>
    /// Returns the position relative to the map.
    /// </summary>
    /// <param name="screenPos"></param>
    /// <returns></returns>
    protected Vector2 getPositionOnMap (Vector2 screenPos)
    {
        Vector2 pos;
        // A null camera is only correct for a Screen Space Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle (cityMap, screenPos, null, out pos);
        return pos;
    }
    /// <summary>
    /// The postion of the view extent's center in respect to the map.
    /// </summary>
    /// <returns></returns>
    private Vector2 getCurrentCenterOnMap ()
    {
        var mapSize = mapContainer.GetComponent<RectTransform> ();
        // The anchored position is the negative offset of the map. The visible center in unscaled
        // map units is (half container size - anchoredPosition) / zoom. Example: container
        // 800x600, anchor (-200,-100) and zoom 2 give (300,200).
        var pos = -(cityMap.anchoredPosition - mapSize.rect.size / 2f);

        return pos / _desiredZoom;
    }

    /// <summary>
    /// Centers the view on the relative postion on the map. Does not consider the zoom factor.
    /// </summary>
    /// <param name="position"></param>
    public void centerOnPosition (Vector2 position)
    {
        var mapSize = mapContainer.GetComponent<RectTransform> ();
        var center = mapSize.rect.size / 2f;

        // The position is given in unscaled map units and is scaled by the current zoom here.
        var scaledPosition = position * _desiredZoom;
        var newPos = center - scaledPosition;

        // Clamp the new position so the map does not show any space that has no content
        var mapscaledSize = cityMap.rect.size * _desiredZoom;
        var minPos = -mapscaledSize;

        newPos.x = newPos.x > 0 ? 0 : newPos.x;
        newPos.y = newPos.y > 0 ? 0 : newPos.y;

        float minx = minPos.x + mapSize.rect.size.x;
        float miny = minPos.y + mapSize.rect.size.y;
        newPos.x = newPos.x < minx ? newPos.x : minx;
        newPos.y = newPos.y < miny ? newPos.y : miny;

        cityMap.anchoredPosition = newPos;
    }

    /// <summary>
    /// Creates and draws a line on the assigned lineContainer transform.
    /// </summary>
    /// <param name="nodeIDs"></param>
    public UIRoute calculateAndDrawRoute (int routeID, List<int> nodeIDs, Color color, float startFromDir)
    {
        if (nodeIDs == null) return null;
        var busStopNodes = new List<SmartBusstop> ();
        // Node ids that have no bus stop are skipped silently, and only the first stop of each id
        // is used.
        foreach (int id in nodeIDs)
        {
            var stops = BusStopID.getBusstops (id);
            if (stops != null && stops.Count > 0)
                busStopNodes.Add (stops[0].getSmartBusstop ());
        }

        return calculateAndDrawRoute (routeID, busStopNodes, color, startFromDir);
    }
    /// <summary>
    /// Creates and draws a line on the assigned lineContainer transform.
    /// </summary>
    /// <param name="routeNodes"></param>
    protected UIRoute calculateAndDrawRoute (int routeID, List<SmartBusstop> routeNodes, Color color, float startFromDir)
    {
        UIRoute route = null;

        if (routeNodes == null) return null;
        // Fewer than two usable stops draws nothing and returns null.
        if (routeNodes.Count > 1)
        {
            UIRoute.DrawType drawType = routeDrawMode;
            route = new UIRoute (routeID, lineContainer, color, LINE_WIDTH, 10f, 4f, drawType);

            BusRouteRuntime.createRoutePathAndProcess (routeNodes.ConvertAll<IOnStreetObject> (x => x), startFromDir, (segmentIndex, path, length) =>
            {
                // Segment i runs from stop i to stop i + 1, so each segment gets both stops'
                // street distances.
                var startDistance = routeNodes[segmentIndex].getOnStreetDistance ();
                var endDistance = routeNodes[segmentIndex + 1].getOnStreetDistance ();

                createRoute (ref route, path, startDistance, endDistance);
            });
            addToRouteListAndDraw (route);
        }
        return route;
    }
    /// <summary>
    /// Draws a route between the start and the end on street object
    /// </summary>
    /// <param name="start"></param>
    /// <param name="goal"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    public UIRoute calculateAndDrawRoute (IOnStreetObjectDirected start, IOnStreetObject goal, Color color)
    {
        UIRoute route = null;
        if (start == null || goal == null) return null;
        if (goal.getOnStreet () == null) return null;
        // A bus may be off-street; its closest street is used as the start instead.
        if (start.getOnStreet () == null && !(start is Bus)) return null;

        route = createStartEndRoute (start, goal, color);
        addToRouteListAndDraw (route);

        return route;
    }
    /// <summary>
    /// Creates an UIRoute from the start to the end
    /// </summary>
    /// <param name="start"></param>
    /// <param name="goal"></param>
    /// <param name="color"></param>
    /// <returns></returns>
    private UIRoute createStartEndRoute (IOnStreetObjectDirected start, IOnStreetObject goal, Color color)
    {
        // Calculate the path
        UIRoute.DrawType drawType = routeDrawMode;
        UIRoute route = new UIRoute (-1, lineContainer, color, LINE_WIDTH, 10f, 4f, drawType);

        var startForward = 0f;
        var startDistance = 0f;
        Street startStreet = null;

        var startODSO = start;
        Bus bus = start as Bus;
        if (bus != null && start.getOnStreet () == null)
        {
            startStreet = bus.getClosestStreet (out startDistance, out startForward);
            startODSO = new TempOnStreetObjectDirected (startStreet, startDistance, startForward);
        }
        else
        {
            startStreet = start.getOnStreet ();
            startDistance = start.getOnStreetDistance ();
            startForward = start.getOnStreetForwardFactor ();
        }

        var goalDistance = goal.getOnStreetDistance ();

        if (startStreet == goal.getOnStreet ())
        {
            // Draw the route in a simpler fashion, if the start and the goal are on the same street
            var goalODSO = goal as IOnStreetObjectDirected;
            bool sameForward = goalODSO == null ? true : goalODSO.getOnStreetForwardFactor () == startForward;
            // Positive means the goal lies ahead in the travel direction. Example: start 30, goal
            // 50 and forward -1 give -20, which falls through to full pathfinding.
            var realDist = (goalDistance - startDistance) * startForward;
            if (realDist >= 0 && sameForward)
            {
                route.addStreet (startStreet, startForward, startDistance, goalDistance, 0);
                return route;
            }
        }

        BusRouteRuntime.createRoutePathAndProcess (startODSO, goal, (segmentIndex, path, length) =>
        {
            var intersectionDistance = 0f;

            // HOTFIX: for some reason when the player is not close to the next waypoint and buses are spawned, buses are sometimes spawned
            // in the opposite direction to the actual route path. So here the route is corrected.
            bool sameDir = startForward > 0 == startDistance < 0.5f;
            if (!sameDir && bus != null && bus.isOnRoadlike () && !bus.isOnRoadSpline ())
            {
                if (segmentIndex > 0)
                {
                    Debug.LogWarning ("More than 1 segment were drawn from createStartEndRoute, that's not supported!", this);
                }
                else if (path.Count > 1)
                {
                    var startPos = startStreet.samplePosition (startDistance);
                    var nextStreet = path[1].street;
                    var nextStreetPos = nextStreet.samplePosition (path[1].forwardFactor > 0 ? 0f : nextStreet.getLength ());
                    var dir = nextStreetPos - startPos;
                    // This is the bus offset projected onto the start-to-next-street vector, as a
                    // fraction of its length. Example: dir (10,0) and offset (4,0) give 0.4.
                    intersectionDistance = HelperFunctions.dot (bus.getPosition () - startPos, dir) / dir.sqrMagnitude;
                }
            }

            createRoute (ref route, path, startDistance, goalDistance, intersectionDistance);
        });

        return route;
    }

    public void destroyAllRoutes ()
    {
        // This only ends because destroy fires onRouteDestroy, which removes the route from the
        // list.
        while (_visibleRoutes.Count > 0)
        {
            _visibleRoutes[0].destroy (true);
        }
    }

    /// <summary>
    /// The first node runs from startDistance to its far end and the last node from its near end to
    /// goalDistance; middle nodes are drawn whole. intersectionStartDist is only passed on to the
    /// second node.
    /// </summary>
    private static void createRoute (ref UIRoute route, List<NavigationGPS.Node> path, float startDistance, float goalDistance, float intersectionStartDist = 0f)
    {
        for (int i = 0; i < path.Count; ++i)
        {
            var node = path[i];
            var nodeLength = node.street.getLength ();
            var forward = node.forwardFactor >= 0;

            if (i == 0)
                route.addStreet (node.street, node.forwardFactor, startDistance,
                    forward ? nodeLength : 0, 0, intersectionStartDist > 0);
            else if (i == path.Count - 1)
                route.addStreet (node.street, node.forwardFactor, forward ? 0 : nodeLength, goalDistance, i == 1 ? intersectionStartDist : 0);
            else
                route.addStreet (node.street, node.forwardFactor, forward ? 0 : nodeLength, forward ? nodeLength : 0, i == 1 ? intersectionStartDist : 0);
        }
    }

    private void addToRouteListAndDraw (UIRoute route)
    {
        _visibleRoutes.Add (route);
        // The destroy callback keeps _visibleRoutes from holding destroyed routes.
        route.registerOnDestroy (onRouteDestroy);
        drawRoute (route);
    }

    private void drawRoute (UIRoute route)
    {
        // The shared static list avoids allocating a list per call, and is cleared so it never
        // holds a route between calls.
        _tmpRoutes.Add (route);
        drawRoutes (_tmpRoutes);
        _tmpRoutes.Clear ();
    }

    private void drawRoutes (List<UIRoute> routes)
    {
        updateRanges ();

        // Redraw all routes in 2 passes, otherwise the GARRETRA Vectrosity lines will break
        UIRoute highlighted = null;
        foreach (var route in routes)
        {
            if (route.isHighlighted ())
                highlighted = route;
            route.draw (_xRange, _yRange);
        }
        // The highlighted route is drawn a second time after all others. If several are
        // highlighted, only the last one found gets this.
        if (highlighted != null) highlighted.draw (_xRange, _yRange);
    }

    /// <summary>
    /// Only updates the x and y ranges when the position of the map has changed.
    /// </summary>
    /// <param name="forceUpdate"></param>
    private void updateRanges (bool forceUpdate = false)
    {
        // A zoom change alone does not recompute the ranges. Only an anchor move or forceUpdate
        // does.
        if (_lastAnchorPos != cityMap.anchoredPosition || forceUpdate)
        {
            _lastAnchorPos = new Vector2 (cityMap.anchoredPosition.x, cityMap.anchoredPosition.y);

            var r = mapContainer.GetComponent<RectTransform> ().rect;
            float k = _desiredZoom;

            // These are the visible bounds in unscaled map units, used to clip route drawing and
            // by isVisibleOnMap. Example: anchor (-200,-100), container 800x600 and zoom 2 give x
            // 100..500 and y 50..350.
            _xRange.first = -_lastAnchorPos.x / k;
            _xRange.second = (-_lastAnchorPos.x + r.width) / k;
            _yRange.first = -_lastAnchorPos.y / k;
            _yRange.second = (-_lastAnchorPos.y + r.height) / k;
        }
    }

    protected void unhighlightRoutes ()
    {
        foreach (var route in _visibleRoutes)
        {
            route.setHighlighted (false);
        }
    }
    private void onRouteDestroy (UIRoute destroyedRoute)
    {
        _visibleRoutes.Remove (destroyedRoute);
        destroyedRoute.unregisterOnDestroy (onRouteDestroy);
    }

    public bool isVisibleOnMap (Vector2 positionOnMap)
    {
        updateRanges ();
        return positionOnMap.x >= _xRange.first && positionOnMap.x <= _xRange.second &&
            positionOnMap.y >= _yRange.first && positionOnMap.y <= _yRange.second;
    }

    /// <summary>
    /// This callback will be invoked if the user clicked on a route on the map.
    /// </summary>
    /// <param name="del"></param>
    public void registerOnClick (System.Action<UIRoute> del)
    {
        // The delegate is multicast: registering the same handler twice invokes it twice per
        // click.
        _onClick += del;
    }
    /// <summary>
    /// This callback won't be invoked anymore if the user clicked on a route on the map.
    /// </summary>
    /// <param name="del"></param>
    public void unregisterOnClick (System.Action<UIRoute> del)
    {
        _onClick -= del;
    }

    /// <summary>
    /// This holds a fixed street position, used as the route start for an off-street bus.
    /// </summary>
    private class TempOnStreetObjectDirected : TempOnStreetObject, IOnStreetObject, IOnStreetObjectDirected
    {
        private float forward = 0f;

        public TempOnStreetObjectDirected (Street street, float distance, float forward) : base (street, distance)
        {
            this.forward = forward;
        }

        public float getOnStreetForwardFactor ()
        {
            return forward;
        }
    }

    private class TempOnStreetObject : IOnStreetObject
    {
        private Street street = null;
        private float distance = 0f;

        public TempOnStreetObject (Street street, float distance)
        {
            this.street = street;
            this.distance = distance;
        }

        public Street getOnStreet () => street;
        public float getOnStreetDistance () => distance;
    }
}
