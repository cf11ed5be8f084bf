/*
 * Keeps a static registry of every spawn area, adding each one on awake and removing it on
 * destroy. Distance queries return a new list of the areas lying strictly between the two radii,
 * comparing squared distances.
 */
using System.Collections.Generic;
using UnityEngine;
public class PassengerSpawnArea : PassengerArea {
    //------------------------- statics -------------------------
    private static List<PassengerSpawnArea> _allAreas = new List<PassengerSpawnArea>();
    public static List<PassengerSpawnArea> getAreasCloseBy(Vector3 center, float minDistance, float maxDistance)
    {
        float minSq = minDistance * minDistance;
        float maxSq = maxDistance * maxDistance;
        return _allAreas.FindAll(x => {
            float sqD = Vector3.SqrMagnitude(x.transform.position - center);
            return sqD > minSq && sqD < maxSq;
        });
    }





    protected override void onAwake()
    {
        base.onAwake();
        _allAreas.Add(this);
    }

    protected override void onDestroy()
    {
        _allAreas.Remove(this);
    }
}
