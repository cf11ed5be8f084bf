/*
 * Builds a bus route from a list of stop IDs and tracks the player's progress through it. The
 * constructor drops IDs with no usable bus stop, asks NavigationGPS for a path between each
 * consecutive pair, and stores per-stop path, length and cumulative length and duration. It then
 * picks the closest reachable start and end garages. At runtime moveToNextStop advances
 * _nextStopIndex and shrinks _remainingRoute, while getScheduleTimeToStop compares stored
 * durations with time elapsed since the first stop. The static helpers compute paths, lengths and
 * durations, and share one scratch list, _tmpRoute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

[System.Serializable]
public class BusRouteRuntime
{
    /// <summary>
    /// One stop on the route. The total fields accumulate from the first stop, so the first stop
    /// holds 0 and the last holds the route totals.
    /// </summary>
    public class RouteStop
    {
        public int busstopID;
        public float forwardFactor;
        public SmartBusstop busstop;
        public float totalLengthUpHere;
        public float totalDurationUpHere;         // [s]
        public float lengthToNext;              // totalLength - previousStop.totalLength
        public List<NavigationGPS.Node> pathToNext;

        /// <summary>
        /// Picks the first bus stop registered under busstopID whose on-street forward factor has
        /// the same sign as the given one; a product of zero never matches. Interior stops are
        /// called twice, first as a segment's arrival end and then as the next segment's departure
        /// end. A failed second call keeps the stop found by the first, which also suppresses the
        /// warning.
        /// </summary>
        public void setForwardFactor(float _forwardFactor)
        {
            forwardFactor = _forwardFactor;
            IList<BusStopID> stopList = BusStopID.getBusstops(busstopID);
            for (int i = 0; stopList != null && i < stopList.Count; i++)
            {
                if (stopList[i].getSmartBusstop().getOnStreetForwardFactor() * this.forwardFactor > 0.0f)
                {
                    this.busstop = stopList[i].getSmartBusstop();
                    break;
                }
            }

            if (this.busstop == null)
            {
                Debug.LogWarning("No busstop was found facing the correct direction!");
            }
        }
    }

    private int _id = -1;
    private bool _quickStart = true;
    private List<RouteStop> _route;
    private List<RouteStop> _remainingRoute;
    private List<int> _initRoute;
    private float _startTime = 0.0f;          // When the route first started [s]
    private float _firstStopTime = 0.0f;      // When the player arrived at the first stop of the route [s]
    private float _lastStopTime = 0.0f;       // When was the most recent stop created [s]
    private float _removedEarlyTime = 0.0f;   // How much time was removed from EVERY stop due to other routes arriving early to a stop [s]
    private int _nextStopIndex = 0;

    private float _totalLength = 0.0f;   // Total path length [m]
    private float _totalDuration = 0.0f; // Total path duration [s]


    private CompanyGarage _startGarage = null;
    private CompanyGarage _endGarage = null;

    public BusRouteRuntime(int originalID, List<int> originalRoute, bool quickStart)
    {
        this._id = originalID;

        this._nextStopIndex = 0;
        this._removedEarlyTime = 0f;
        this._startTime = Time.time;
        this._quickStart = quickStart;

        this._totalLength = 0f;
        this._totalDuration = 0f;

        this._initRoute = new List<int>();

        // Keeps only IDs that resolve to at least one bus stop whose first entry has a
        // SmartBusstop; for example IDs 4, 9, 7 where 9 has none become 4, 7.
        for (int i = 0; i < originalRoute.Count; i++)
        {
            IList<BusStopID> busstopIDs = BusStopID.getBusstops(originalRoute[i]);
            if (busstopIDs == null || busstopIDs.Count <= 0)
            {
                continue;
            }
            else if (busstopIDs[0].getSmartBusstop() == null)
            {
                continue;
            }
            _initRoute.Add(originalRoute[i]);
        }

        // With no usable stops, the constructor returns before _route, the garages and
        // _remainingRoute are created.
        if (_initRoute.Count <= 0)
        {
            Debug.LogError("A route with zero stops cannot exist!");
            return;
        }

        this._route = new List<RouteStop>(_initRoute.Count);

        for (int i = 0; i < _initRoute.Count; i++)
        {
            RouteStop newStop = new RouteStop();
            newStop.busstopID = _initRoute[i];
            newStop.lengthToNext = 0.0f;
            newStop.pathToNext = null;


            _route.Add(newStop);
        }

        {
            // Each ID maps to its first registered bus stop for path finding; the stop facing the
            // right direction is picked afterwards by setForwardFactor.
            List<IOnStreetObject> onStreetObjects = _initRoute.ConvertAll<IOnStreetObject>((x) => BusStopID.getBusstops(x)[0].getSmartBusstop());

            // Called once per consecutive stop pair, in order. The totals are read before being
            // increased, so each stop records the length and duration accumulated before its own
            // segment. pathToNext is copied because the path list is the shared scratch buffer
            // that the next segment clears.
            createRoutePathAndProcess(onStreetObjects, 0.0f, (segmentIndex, path, length) =>
            {
                _route[segmentIndex].setForwardFactor(path[0].forwardFactor);
                _route[segmentIndex + 1].setForwardFactor(path[path.Count - 1].forwardFactor);
                _route[segmentIndex].lengthToNext = length;
                _route[segmentIndex].pathToNext = new List<NavigationGPS.Node>(path);
                _route[segmentIndex].totalLengthUpHere = _totalLength;
                _totalLength += length;
                _route[segmentIndex].totalDurationUpHere = _totalDuration;
                _totalDuration += calcRouteDuration(_route[segmentIndex].pathToNext, length);
            });
        }
        {
            // The last stop has no segment of its own, so it receives the full totals here.
            RouteStop lastRouteStop = _route[_route.Count - 1];
            lastRouteStop.totalLengthUpHere = _totalLength;
            lastRouteStop.totalDurationUpHere = _totalDuration;


            _startGarage = CompanyGarage.findClosestGarageToStartStop(_route[0].busstop, _route[0].forwardFactor);
            _endGarage = CompanyGarage.findClosestGarageFromEndStop(lastRouteStop.busstop, lastRouteStop.forwardFactor);

            // In the editor, locked garages are also considered when no unlocked one is reachable.
            if (Application.isEditor)
            {
                if (_startGarage == null)
                {
                    _startGarage = CompanyGarage.findClosestGarageToStartStop(_route[0].busstop, _route[0].forwardFactor, true);
                }
                if (_endGarage == null)
                {
                    _endGarage = CompanyGarage.findClosestGarageFromEndStop(lastRouteStop.busstop, lastRouteStop.forwardFactor, true);
                }
            }

            if (_startGarage == null)
            {
                Debug.LogError("No garage was found near bus stop " + _route[0].busstop, _route[0].busstop);
            }
            if (_endGarage == null)
            {
                Debug.LogError("No garage was found near bus stop " + lastRouteStop.busstop, lastRouteStop.busstop);
            }
      }

        // Starts as a copy holding the same RouteStop objects, so moveToNextStop can remove them
        // by reference.
        _remainingRoute = new List<RouteStop>(_route);
    }

    /// <summary>
    /// Scratch path shared by every call of the static path helpers; its contents are only valid
    /// until the next call.
    /// </summary>
    private static List<NavigationGPS.Node> _tmpRoute = new List<NavigationGPS.Node>();

    public int getID()
    {
        return _id;
    }

    public bool hasQuickStarted()
    {
        return _quickStart;
    }

    public float getStartTime()
    {
        return _startTime;
    }

    public float getFirstStopTime()
    {
        return _firstStopTime;
    }

    public float getLastStopTime()
    {
        return _lastStopTime;
    }

    public float getPassedTime()
    {
        return Time.time - getStartTime();
    }

    public float getScheduleTimeToStop(int stopIndex)
    {
        // The first stop and out-of-range indices have no schedule and return 0.
        if (stopIndex <= 0 || stopIndex >= _route.Count)
        {
            return 0.0f;
        }

        // Example: a stop with 600 s accumulated duration, 400 s since arriving at the first stop
        // and 50 s removed early gives 150 s left. A negative result means the bus is behind
        // schedule.
        float exceededTime = (Time.time - _firstStopTime);
        return getStop(stopIndex).totalDurationUpHere - exceededTime - _removedEarlyTime;
    }

    public int getNextStopIndex()
    {
        return _nextStopIndex;
    }

    public int getNumberOfStopsLeft()
    {
        // Counts the next stop and everything after it, so it reaches 0 once every stop has been
        // visited.
        return _route.Count - _nextStopIndex;
    }

    public int getStopCount()
    {
        return _route.Count;
    }

    public RouteStop getStop(int index)
    {
        return _route[index];
    }

    public bool containsStop(int busstopID)
    {
        return _route.Find((x) => x.busstopID == busstopID) != null;
    }

    public bool isNextStopAvailable()
    {
        return _nextStopIndex < _route.Count && _nextStopIndex >= 0;
    }

    public RouteStop getNextStop()
    {
        if (!isNextStopAvailable())
        {
            return null;
        }
        return _route[_nextStopIndex];
    }

    public ReadOnlyCollection<RouteStop> getRemainingStops()
    {
        return _remainingRoute.AsReadOnly();
    }

    public List<int> getRawRoute()
    {
        return this._initRoute;
    }

    public CompanyGarage getStartingGarage()
    {
        return _startGarage;
    }

    public CompanyGarage getEndGarage()
    {
        return _endGarage;
    }

    public IOnStreetObject getNextTargetOnRoute()
    {
        if (isNextStopAvailable())
        {
            return getNextStop().busstop;
        }

        // Once all stops are passed, a completed route points to the end garage until the player
        // is within 25 m. Otherwise the last stop stays the target until the player is within 15
        // m. In both cases null is returned when close enough.
        if (Registry.Session.routeCompleted && !Config.data.isDemoVersion && getEndGarage() != null)
        {
            CompanyGarage endGarage = getEndGarage();
            Vector3 distVector = Registry.player.getPosition() - endGarage.getPosition();

            if (distVector.sqrMagnitude > HelperFunctions.squared(25.0f/*shared with CompanyGarage*/))
            {
                return endGarage;
            }
        }
        else
        {
            RouteStop lastStop = getStop(getStopCount() - 1);
            if (lastStop != null && (SmartBusstop)lastStop.busstop != null)
            {
                if ((Registry.player.getPosition() - lastStop.busstop.getPosition()).sqrMagnitude > HelperFunctions.squared(15.0f/*shared with CompanyGarage*/))
                {
                    return lastStop.busstop;
                }
            }
        }


        return null;
    }

    public void moveToNextStop()
    {
        if (!isNextStopAvailable())
        {
            return;
        }

        // The scheduled time is read before the index advances. A stop reached with more than 2
        // minutes of schedule left removes the surplus from every later stop: 200 s left adds 80 s
        // to _removedEarlyTime.
        float stopTime = this.getScheduleTimeToStop(_nextStopIndex);
        if (stopTime > 2.0f * 60.0f)
        {
            _removedEarlyTime += stopTime - (2.0f * 60.0f);
        }

        // Schedule timing begins at the first stop; getScheduleTimeToStop measures elapsed time
        // from here.
        if (_nextStopIndex == 0)
        {
            _firstStopTime = Time.time;
        }
        _lastStopTime = Time.time;
        _remainingRoute.Remove(_route[_nextStopIndex]);
        _nextStopIndex += 1;
    }

    /// <summary>
    /// Paths each consecutive pair of route nodes in order and reports every segment with its
    /// index, path and length. Fewer than two nodes reports nothing. A null node or a failed path
    /// search ends processing, so callers see only the segments before it.
    /// </summary>
    public static void createRoutePathAndProcess(List<IOnStreetObject> routeNodes, float startFromDir /* pass 1.0 if starting from locationA and arriving to locationB */, Action<int, List<NavigationGPS.Node>, float> processSegment /* params = segment index, path, length */)
    {
        if (routeNodes == null)
        {
            return;
        }

        if (routeNodes.Count < 2)
        {
            return;
        }

        float pathLength = 0f;


        // will be a [+/-] from a node to the end (if within the path) or a +pathLength from the end to a node (if not in the path)
        Func<int, float, float> cutLengthBeforeAndAfter = (x, ff) => (ff >= 0.0f) ? routeNodes[x].getOnStreet().getLength() - routeNodes[x].getOnStreetDistance() : routeNodes[x].getOnStreetDistance();

        // Each segment starts in the direction in which the previous path ended; the first uses
        // startFromDir.
        float fromDir = startFromDir;
        for (int segmentIndex = 0; segmentIndex < routeNodes.Count - 1; segmentIndex++)
        {
            _tmpRoute.Clear();

            if (routeNodes[segmentIndex] == null || routeNodes[segmentIndex + 1] == null)
            {
                return;
            }

            if (!GARRETRASingleton<NavigationGPS>.inst.calcPath(routeNodes[segmentIndex].getOnStreet(), fromDir, routeNodes[segmentIndex + 1].getOnStreet(), ref _tmpRoute, out pathLength))
            {
                Debug.LogError("No path between " + routeNodes[segmentIndex].getOnStreet() + " and " + routeNodes[segmentIndex + 1].getOnStreet() + " could be found (" + segmentIndex + "-" + (segmentIndex + 1) + ")! Cannot proceed!");
                return;
            }

            // path starts where the from street is
            // therefore, first adjust length for the offset where the from node is positioned
            {
                // path ends where the to street is
                // therefore, first adjust length for the offset where the to node is positioned
                pathLength += cutLengthBeforeAndAfter(segmentIndex, _tmpRoute[0].forwardFactor) + cutLengthBeforeAndAfter(segmentIndex + 1, -_tmpRoute[_tmpRoute.Count - 1].forwardFactor);

                // Example: a 100 m start street with the node at 30 m and a forward first path
                // node adds 70 m. A destination at 40 m on a street reached moving forward adds 40
                // m. Both are added to the length calcPath returned.
                processSegment(segmentIndex, _tmpRoute, pathLength);

                fromDir = _tmpRoute[_tmpRoute.Count - 1].forwardFactor;
            }
        }
    }

    /// <summary>
    /// Paths from a directed start to one goal and reports it as segment 0. A directed goal is
    /// approached in its own direction. If no path respects the start direction, the search is
    /// retried without it. No on-street offsets are added to the length, and on total failure
    /// processSegment is not called.
    /// </summary>
    public static void createRoutePathAndProcess(IOnStreetObjectDirected start, IOnStreetObject goal, Action<int, List<NavigationGPS.Node>, float> processSegment /* params = segment index, path, length */)
    {
        float pathLength = 0f;

        IOnStreetObjectDirected goalDirected = goal as IOnStreetObjectDirected;

        _tmpRoute.Clear();

        if (goalDirected != null)
        {
            // A ------------> B

            if (!GARRETRASingleton<NavigationGPS>.inst.calcPath(start, goalDirected, ref _tmpRoute, out pathLength))
            {
                Debug.LogWarning("Could not find path between " + start.getOnStreet() + " and " + goalDirected.getOnStreet() + "! Trying to find a path ignoring the start direction.");

                if (!GARRETRASingleton<NavigationGPS>.inst.calcPath(start.getOnStreet(), goalDirected.getOnStreet(), goalDirected.getOnStreetForwardFactor(), ref _tmpRoute, out pathLength))
                {
                    Debug.LogError("No path between " + start.getOnStreet() + " and " + goalDirected.getOnStreet() + " (directed) could be found! Cannot proceed.");
                    return;
                }
            }
        }
        else
        {
            // A ----------------|> B
            if (!GARRETRASingleton<NavigationGPS>.inst.calcPath(start.getOnStreet(), start.getOnStreetForwardFactor(), goal.getOnStreet(), ref _tmpRoute, out pathLength))
            {
                Debug.LogWarning("Could not find path between " + start.getOnStreet() + " and " + goal.getOnStreet() + "! Trying to find a path ignoring the start direction.");

                if (!GARRETRASingleton<NavigationGPS>.inst.calcPath(start.getOnStreet(), goal.getOnStreet(), ref _tmpRoute, out pathLength))
                {
                    Debug.LogError("No path between " + start.getOnStreet() + " and " + goal.getOnStreet() + " could be found! Cannot proceed.");
                    return;
                }
            }
        }

        processSegment(0, _tmpRoute, pathLength);
    }

    public static float calcRouteDuration(List<int> stops, float pathLength)
    {
        // Stop lists count two intersection crossings per stop.
        return calcRouteDuration(stops.Count, pathLength, 2 * stops.Count);
    }

    public static float calcRouteDuration(List<int> stops)
    {
        return calcRouteDuration(stops.Count, calcRouteLength(stops), 2 * stops.Count);
    }

    public static float calcRouteDuration(List<NavigationGPS.Node> path, float pathLength)
    {
        // A single segment counts one stop and one intersection between each pair of consecutive
        // path nodes.
        return calcRouteDuration(1, pathLength, path.Count - 1);
    }

    public static float calcRouteDuration(int busstopCount, float pathLength, int intersectionCount)
    {
        // Speed is divided by 3.6 to turn km/h into m/s. With a speed of 36 and a 1000 m path the
        // driving part is 100 s, and fixed per-stop and per-intersection durations are added to
        // it.
        return (pathLength / ((Config.data.avgBusSpeedForTimings / 3.6f))) + busstopCount * Config.data.avgBusStopDuration + intersectionCount * Config.data.avgIntersectionCrossDuration;
    }

    public static float calcRouteLength(List<int> route)
    {
        float totalLength = 0.0f;
        // IDs without a bus stop map to null, which stops path creation, so only segments before
        // that stop are summed.
        createRoutePathAndProcess(route.ConvertAll<IOnStreetObject>((x) => { IOnStreetObject ret = null; IList<BusStopID> busstop = BusStopID.getBusstops(x); if (busstop != null) { ret = busstop[0].getSmartBusstop(); } return ret; }), 0.0f, (segmentIndex, path, length) =>
        {
            totalLength += length;
        });
        return totalLength;
    }
}
