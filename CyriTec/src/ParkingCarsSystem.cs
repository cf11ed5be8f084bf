/*
 * Holds weighted groups of parked-car prefabs and the spacing ranges that ParkingCarOneWay reads.
 * Once Registry reports the whole city loaded, a coroutine fills every ParkingCarSlot, combines
 * each tagged parent with static batching, and then forces a full LOD update.
 */
using System;
using System.Collections;
using SystemCollections = System.Collections;
using System.Collections.Generic;
using SystemCollectionsGeneric = System.Collections.Generic;
using UnityEngine;
using Action = System.Action;

public class ParkingCarsSystem : GARRETRASingleton<ParkingCarsSystem>, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend {
    [Serializable]
    public class ParkingCarsInfo : WeightedSet.BaseType {
        public List<GameObject> carList = new List<GameObject>();
    }

    public List<ParkingCarsInfo> parkingCarsPrefabs = new List<ParkingCarsInfo>();
    public float newChunkProbability = 0.5f;
    /// <summary>
    /// Each Vector2 is a min/max range in street distance.
    /// </summary>
    public Vector2 distanceInBetweenCars = new Vector2(0.2f, 0.5f);
    public Vector2 distanceBetweenChunks = new Vector2(5.0f, 15.0f);

    /// <summary>
    /// The weight sum is computed once in onAwake, so later weight edits are not picked up.
    /// </summary>
    private float _totalWeightSum; 

    protected override void onAwake() {
        base.onAwake();

        _totalWeightSum = WeightedSet.getTotalWeight(parkingCarsPrefabs.ConvertAll(x => x as WeightedSet.IBaseType));
    }

    protected override void onStart() {
        base.onStart();

        StartCoroutine(this.spawnParkingCars());
    }

    private IEnumerator spawnParkingCars() {
        // Polls once per frame until the whole city is loaded.
        while(!Registry.loadedWholeCity)
            yield return null;

        GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<ParkingCarsSystem>(this).forceLodLevelOnAllObjects(0); //Necessary because GARRETRALodGameObject is not awake atm

        ParkingCarSlot[] parkingCarSlots = FindObjectsOfType<ParkingCarSlot>();
        foreach(ParkingCarSlot parkingCarSlot in parkingCarSlots) {
            parkingCarSlot.spawnCar();
        }

        // Batching runs after slot spawning so those cars are combined too.
        StaticBatchParentTag[] staticBatchParents = FindObjectsOfType<StaticBatchParentTag>();
        foreach(StaticBatchParentTag staticBatchParent in staticBatchParents) {
            StaticBatchingUtility.Combine(staticBatchParent.gameObject);
        }

        GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<ParkingCarsSystem>(this).forceCompleteUpdate();
    }

    #region Providing the ParkingCars
    /// <summary>
    /// Returns null when no group is selected or the chosen group's list is empty. The integer
    /// Random.Range excludes Count, so any index is valid.
    /// </summary>
    public GameObject getRandomVehicle() {
        ParkingCarsInfo info = WeightedSet.selectRandom(parkingCarsPrefabs.ConvertAll(x => x as WeightedSet.IBaseType), _totalWeightSum) as ParkingCarsInfo;
        if(info == null)
            return null;
        
        if(info.carList.Count <= 0)
            return null;

        return info.carList[UnityEngine.Random.Range(0, info.carList.Count)];
    }
    #endregion
}
