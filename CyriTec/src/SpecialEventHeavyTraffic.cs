/*
 * Simulates heavy traffic by instantiating jamPrefab at the start of incoming lanes on random
 * intersections. activate fails only when no prefab is set; otherwise it spawns the instances
 * under this object, and deactivate destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialEventHeavyTraffic : SpecialEventBase, GARRETRAFriendSingleton<UISoundController>.Friend
{
    [SerializeField]
    private GameObject jamPrefab;

    public int numOfJamInstances = 32;
    private List<GameObject> _jamInstances = new List<GameObject>(32);

    public int maxTotalVehicleCount = 60;
    public float spawnIntervalFactor = 0.25f;
    public float minTimeBetweenAccidents = 60f;
    [Tooltip("Per second accident probability.")]
    public float accidentProbability = 0.01f;

    [Tooltip("This values are multiplied by the maxPassengerCount setting on the PassengerDirector. Default: 0.9 1.2 1.2 2.0 1.5")]
    public float[] maxPassengerMultiplierPerDistrict = new float[] { 0.9f, 1.2f, 1.2f, 2.0f, 1.5f };

    private List<Intersection.StreetInfo> _tmpStreetInfos = new List<Intersection.StreetInfo>(4);

    private Transform _trans;

    public override GARRETRALocaKey getDialogTitle() {
        return BUSLocaKeys.specialEvent_HeavyTraffic;
    }

    public override GARRETRALocaKey getDialogText() {
        return BUSLocaKeys.specialEvent_HeavyTrafficText;
    }

    public override bool activate(AIDirector aiDirector) {
        if(jamPrefab == null) {
            Debug.LogError("JamPrefab on SpecialEventHeavyTraffic is not defined!", gameObject);
            return false;
        }
        _trans = transform;
        spawnJamInstances();
        return true;
    }

    public override void deactivate() {
        foreach(GameObject go in _jamInstances) {
            Destroy(go);
        }
        base.deactivate();
    }

    private void spawnJamInstances() {
        List<Intersection> allIntersections = new List<Intersection>(Intersection.getAllIntersections());
        // Counts intersections rather than instances: each picked intersection yields one instance
        // per incoming lane of one of its streets, so the total can exceed numOfJamInstances.
        for(int numOfInstances = 0; numOfInstances < numOfJamInstances && !allIntersections.isEmpty(); numOfInstances++) {
            Intersection currInter = allIntersections.getRandom();
            if(currInter != null) {
                //collect all incoming lanes from all incoming streets
                _tmpStreetInfos.Clear();
                // Two-way streets, plus one-way streets flowing into the intersection.
                _tmpStreetInfos.AddRange(currInter.connectedStreets.FindAll(x => !x.street.oneWay || x.isIncomingOneWay()));
                Intersection.StreetInfo currInfo = _tmpStreetInfos.getRandom(true);
                if(currInfo != null && currInfo.street != null) {
                    foreach(int incomingLane in currInfo.incomingLanes) {
                        //find start position for this lane
                        float startOffset = currInfo.outgoingForwardFactor > 0 ? currInfo.street.getLength() : 0f;
                        Vector3 direction;
                        Vector3 pos = currInfo.street.sampleLanePosition(startOffset, incomingLane, out direction);
                        // Negating the outgoing factor turns the rotation to face along incoming
                        // traffic.
                        GameObject spawnedObj = Instantiate(jamPrefab, pos, Quaternion.LookRotation(direction * -currInfo.outgoingForwardFactor)) as GameObject;
                        if(spawnedObj != null) {
                            spawnedObj.transform.parent = _trans;
                            _jamInstances.Add(spawnedObj);
                        }
                    }
                }
            }
            //remove this intersection, so we don't have duplicate positions
            allIntersections.Remove(currInter);
        }
    }
}
