/*
 * Represents a bus garage on the street network and keeps every awake garage in a static list for
 * route lookups. Each garage registers in onAwake, finds its street and distance along it in
 * onStart, and leaves the list in onDestroy. Lookups therefore see only live garages, and path
 * searches need onStart to have placed them on a street. The static finders pick a garage by
 * straight-line distance, or by path length to a route's first stop or from its last, skipping
 * locked garages unless asked. A periodic update shows the parking marker once a route is
 * completed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompanyGarage : GARRETRAMonoBehaviour, IOnStreetObject
{
    public enum ID : int
    {
        /// <summary>
        /// None is the first value, so it is the default of an unassigned identifier.
        /// </summary>
        None,
        Suburbs1,
        Residential1,
        Modern1,
        Industry1,
        InnerCity1
    }

    public List<BusSpawnPoint> busSpawnPoints = new List<BusSpawnPoint>();
    /// <summary>
    /// Distance along the spawn point's forward direction added for bendy buses.
    /// </summary>
    public float bendyBusSpawnOffset = 3f;
    public SpawnPoint driverSpawnPoint;
    public Transform funMissionTransform;
    public ParticleSystem parkingSpotMarker;

    private bool _locked = false;
    private Street _onStreet = null;

    private float _onStreetDistance = 0f;


    [SerializeField]
    private CompanyGarage.ID _identifier;


    private static List<CompanyGarage> _allGarages = new List<CompanyGarage>();

    /// <summary>
    /// Compares squared straight-line distances, which rank the same as distances; ties keep the
    /// garage met first.
    /// </summary>
    public static CompanyGarage findClosestGarage(Vector3 pos, bool includeLockedOnes = false)
    {
        CompanyGarage retGarage = null;
        float closestDist = float.MaxValue;

        foreach (CompanyGarage garage in _allGarages)
        {
            if (garage == null)
            {
                continue;
            }
            else if (!includeLockedOnes && garage.isLocked())
            {
                continue;
            }

            float distSq = Vector3.SqrMagnitude(garage.getPosition() - pos);

            if (retGarage == null || distSq < closestDist)
            {
                retGarage = garage;
                closestDist = distSq;
            }
        }

        return retGarage;
    }

    /// <summary>
    /// Ranks garages by path length from the garage's street to the start stop's street, arriving
    /// in the stop's direction. Garages with no path are skipped, and null is returned if none
    /// remain.
    /// </summary>
    public static CompanyGarage findClosestGarageToStartStop(SmartBusstop startStop, float startDirection, bool includeLockedOnes = false)
    {
        CompanyGarage retGarage = null;
        float closestDist = float.MaxValue;
        List<NavigationGPS.Node> tmpPath = new List<NavigationGPS.Node>();

        foreach (CompanyGarage garage in _allGarages)
        {
            if (garage == null)
            {
                continue;
            }
            else if (!includeLockedOnes && garage.isLocked())
            {
                continue;
            }

            float pathLength = 0.0f;
            if (GARRETRASingleton<NavigationGPS>.inst.calcPath(garage.getOnStreet(), startStop.getOnStreet(), startStop.getOnStreetForwardFactor(), ref tmpPath, out pathLength))
            {
                if (retGarage == null || pathLength < closestDist)
                {
                    retGarage = garage;
                    closestDist = pathLength;
                }
            }
        }

        return retGarage;
    }

    public static CompanyGarage findClosestGarageFromEndStop(SmartBusstop endStop, float startDirection, bool includeLockedOnes = false)
    {
        CompanyGarage retGarage = null;
        float closestDist = float.MaxValue;
        List<NavigationGPS.Node> tmpPath = new List<NavigationGPS.Node>();
        foreach (CompanyGarage garage in _allGarages)
        {
            if (garage == null)
            {
                continue;
            }
            else if (!includeLockedOnes && garage.isLocked())
            {
                continue;
            }

            float pathLength = 0.0f;
            // Mirrors the start-stop search, pathing from the end stop in its own direction to
            // each garage's street.
            if (GARRETRASingleton<NavigationGPS>.inst.calcPath(endStop.getOnStreet(), endStop.getOnStreetForwardFactor(), garage.getOnStreet(), ref tmpPath, out pathLength))
            {
                if (retGarage == null || pathLength < closestDist)
                {
                    retGarage = garage;
                    closestDist = pathLength;
                }
            }
        }

        return retGarage;
    }

    public static CompanyGarage getByID(CompanyGarage.ID garageID)
    {
        return _allGarages.Find((x) => x._identifier == garageID);
    }

    /// <summary>
    /// Every garage whose ID is absent from the list becomes locked, and every listed one is
    /// unlocked.
    /// </summary>
    public static void setGaragesLocked(List<ID> unlockedList)
    {
        foreach (CompanyGarage garage in _allGarages)
        {
            if (garage != null)
            {
                garage.setLocked(!unlockedList.Contains(garage.getID()));
            }
        }
    }

    public CompanyGarage.ID getID()
    {
        return _identifier;
    }

    private void setLocked(bool locked)
    {
        _locked = locked;
    }

    public bool isLocked()
    {
        return _locked;
    }

    public Vector3 getPosition()
    {
        return transform.position;
    }

    public Street getOnStreet()
    {
        return _onStreet;
    }

    public float getOnStreetDistance()
    {
        return _onStreetDistance;
    }

    public int getBusSpawnPointCount()
    {
        return busSpawnPoints.Count;
    }

    public Vector3 getBusSpawnPointForward(int i)
    {
        // Out-of-range indices are clamped, so 5 with three spawn points returns the third.
        return busSpawnPoints[Mathf.Clamp(i, 0, busSpawnPoints.Count - 1)].transform.forward;
    }

    public Vector3 getBusSpawnPointPosition(int i, bool bendyBus)
    {
        // A bendy bus is placed bendyBusSpawnOffset ahead of the point, 3 by default, while other
        // buses stand on it.
        return busSpawnPoints[Mathf.Clamp(i, 0, busSpawnPoints.Count - 1)].transform.position + getBusSpawnPointForward(i) * ((bendyBus) ? bendyBusSpawnOffset : 0.0f);
    }

    public Transform getPlayerSpawnPoint()
    {
        return driverSpawnPoint != null ? driverSpawnPoint.transform : null;
    }

    protected override void onAwake()
    {
        base.onAwake();

        _allGarages.Add(this);

        // register all children busspawnpoints
        foreach (BusSpawnPoint bsp in GetComponentsInChildren<BusSpawnPoint>())
        {
            // Child spawn points are appended after any assigned in the inspector, without
            // duplicates.
            if (bsp != null && !busSpawnPoints.Contains(bsp))
            {
                busSpawnPoints.Add(bsp);
            }
        }

        // setup player spawn point
        if (driverSpawnPoint == null)
        {
            driverSpawnPoint = GetComponentInChildren<SpawnPoint>();
        }
    }

    protected override void onStart()
    {
        base.onStart();

        // Takes the closest street node to the garage and projects its position onto that street's
        // spline. This gives the distance along the street that IOnStreetObject consumers read.
        StreetNode onStreetNode = GARRETRASingleton<StreetSystem>.inst.getClosestStreetNode(getPosition(), false);
        _onStreet = GARRETRASingleton<StreetSystem>.inst.getStreet(onStreetNode.streetID);
        _onStreetDistance = _onStreet.projOntoSpline(getPosition(), onStreetNode.nodeID);
    }

    protected override void onEnable()
    {
        base.onEnable();
        InvokeRepeating(new System.Action(slowUpdate), 0.25f);
    }

    protected override void onDestroy()
    {
        base.onDestroy();

        _allGarages.Remove(this);
    }

    protected void OnDriveSessionStart()
    {
        if (parkingSpotMarker == null)
        {
            return;
        }

        foreach (ParticleSystem ps in parkingSpotMarker.GetComponentsInChildren<ParticleSystem>())
        {
            // At session start every marker particle system is silenced and cleared until
            // slowUpdate enables them.
            ps.enableEmission = false;
            ps.Clear();
        }
    }

    private void slowUpdate()
    {
        // sync parking spot with current state
        if (parkingSpotMarker != null)
        {
            // The marker shows only after the route is completed and while the player is at least
            // 15 m away on the horizontal plane. This matches the radius BusRouteRuntime uses for
            // the last stop.
            bool enablePS = Registry.Session.routeCompleted;

            Vector3 dp = Registry.player.transform.position - parkingSpotMarker.transform.position;
            dp.y = 0;
            if (enablePS && dp.magnitude < 15.0f /* shared with the route system*/)
            {
                enablePS = false;
            }

            foreach (ParticleSystem ps in parkingSpotMarker.GetComponentsInChildren<ParticleSystem>())
            {
                ps.enableEmission = enablePS;
            }
        }
    }
}
