/*
 * Places construction sites along the active bus route when activated. It first blacklists every
 * street that holds a bus stop, then walks the route's stops from a random start. For each stop it
 * searches the path to the next stop for a straight stretch of a two-way street that is not
 * blacklisted, and spawns a random prefab there. Each spawned SmartTrafficJam gets its street, the
 * construction flag and the traffic director, and its street is blacklisted so no street gets two
 * sites. deactivate destroys all spawned sites.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialEventConstructions : SpecialEventBase
{
    [SerializeField]
    [Tooltip("For every construction site, one prefab is selected from this pool.")]
    private List<GameObject> prefabs;

    private HashSet<Street> _streetBlacklist = new HashSet<Street>();
    private List<SmartTrafficJam> _spawedConstructions = new List<SmartTrafficJam>(16);

    public override GARRETRALocaKey getDialogTitle() {
        return BUSLocaKeys.specialEvent_Construction;
    }

    public override GARRETRALocaKey getDialogText() {
        return BUSLocaKeys.specialEvent_ConstructionText;
    }

    public override bool activate(AIDirector aiDirector) {
        bool success = false;
        BusRouteRuntime route = Registry.Session.activeRoute;
        // No sites once the route is finished or when there is none.
        if(route == null || Registry.Session.routeCompleted) {
            return false;
        }
        _streetBlacklist.Clear();
        //try to create constructionSites between first and last stop
        #region fill blacklist with streets, that already contain a stop
        foreach(SmartBusstop smallStop in SmartBusstop.getAllBusstops()) {
            if(smallStop == null) {
                continue;
            }
            _streetBlacklist.Add(smallStop.getOnStreet());
        }
        #endregion
        // Integer Range excludes its upper bound: with 8 stops this gives 1 to 4 and the loop
        // tries stops up to index 6; with 2 stops it gives 1 and the loop does not run at all.
        int skipCounter = UnityEngine.Random.Range(1, Mathf.Min(5, route.getStopCount() - 1));
        while(skipCounter < route.getStopCount() - 1) {
            Street spawnedOnStreet;
            SmartTrafficJam newJam = createConstructionSite(route.getStop(skipCounter), out spawnedOnStreet);
            if(newJam != null) {
                //put some more fields
                _spawedConstructions.Add(newJam);
                newJam.trafficDirector = aiDirector.getTrafficDirector();
                success = true;
                //don't use same street for another constructionSite
                _streetBlacklist.Add(spawnedOnStreet);
                // After a site, 1 or 2 stops are skipped before the next try.
                skipCounter += UnityEngine.Random.Range(1, 3);
            } else {
                skipCounter++;
            }
        }
        return success;
    }

    public override void deactivate() {
        base.deactivate();
        foreach(SmartTrafficJam jam in _spawedConstructions) {
            if(jam != null) {
                GameObject.Destroy(jam.gameObject);
            }
        }
        _spawedConstructions.Clear();
    }

    private SmartTrafficJam createConstructionSite(BusRouteRuntime.RouteStop stop, out Street spawnedOnStreet) {
        spawnedOnStreet = null;
        if(stop == null) {
            return null;
        }
        List<NavigationGPS.Node> pathToNext = stop.pathToNext;
        if(pathToNext == null) {
            return null;
        }
        //seek for place on this path
        Vector3? spawnPos = null;
        Quaternion spawnRot = Vector.IdentityQuat;
        foreach(NavigationGPS.Node currNode in pathToNext) {
            if(currNode == null) {
                continue;
            }
            // check if street is already blacklisted - we don't want constructionSites near different stops, or another constructionSite on the same street
            if(_streetBlacklist.Contains(currNode.street)) {
                continue;
            }
            // we don't want construction sites on one-way streets
            if(currNode.street.isOneWay()) {
                continue;
            }
            float streetLen = currNode.street.getLength();
            // The search starts at the end the route enters from: offset 0 for forward travel, the
            // street length for backward travel, with all steps negated for backward.
            float searchStart = currNode.forwardFactor > 0 ? 0 : streetLen;
            float searchStepSize = 50f * currNode.forwardFactor;
            float checkStepSize = 15f * currNode.forwardFactor;
            // Random jitter of up to one check step, so repeated runs pick different spots.
            searchStart += UnityEngine.Random.value * checkStepSize;
            // Each candidate is a 50-unit window moved in 15-unit steps until its far end leaves
            // the street; for a 120-unit forward street starting at 7, the windows end at 57, 72,
            // 87, 102 and 117.
            for(float currSearchOffset = searchStart; currSearchOffset + searchStepSize > 0 && currSearchOffset + searchStepSize < streetLen; currSearchOffset += checkStepSize) {
                Vector3 startDir, endDir;
                //check that first and last vector each point in the same direction and check that both match the straight line between them
                int lane = currNode.street.getRightMostLane(currNode.forwardFactor);
                Vector3 startPos = currNode.street.sampleLanePosition(currSearchOffset, lane, out startDir);
                startDir = startDir * currNode.forwardFactor;
                Vector3 endPos = currNode.street.sampleLanePosition(currSearchOffset + searchStepSize, lane, out endDir);
                endDir = endDir * currNode.forwardFactor;
                // 0.98 is about cos 11.5°: both lane directions and the chord between them must
                // agree within about 11°, so only a straight stretch passes.
                if(HelperFunctions.dot(startDir, endDir) < 0.98f) {
                    continue;
                } else {
                    Vector3 forward = (endPos - startPos).normalized;
                    if(HelperFunctions.dot(startDir, forward) < 0.98f) {
                        continue;
                    }
                    if(HelperFunctions.dot(endDir, forward) < 0.98f) {
                        continue;
                    }
                    // The site goes at the window's far end, facing the direction of travel.
                    spawnPos = endPos;
                    spawnRot = Quaternion.LookRotation(endDir);
                    break;
                }
            }
            if(spawnPos.HasValue) {
                spawnedOnStreet = currNode.street;
                break;
            }
        }
        if(!spawnPos.HasValue) {
            return null;
        }
        GameObject prefab = prefabs.getRandom();
        if(!prefab) {
            return null;
        }
        GameObject go = ObjectPoolController.Instantiate(prefab, spawnPos.Value, spawnRot);
        SmartTrafficJam jam = go != null ? go.GetComponent<SmartTrafficJam>() : null;
        if(jam) {
            // The street and the flag must be set before the jam's onStart so it collects incoming
            // nodes and shows the construction icon.
            jam.onStreet = spawnedOnStreet;
            jam.isConstructionSite = true;
        } else {
            Debug.LogWarning("The spawned construction site does not have a SmartTrafficJam component!", go);
        }
        return jam;
    }
}
