/*
 * Lines one side of a one-way street with randomly chosen parked vehicles when the component
 * wakes. A running distance along the street advances car by car. getSpawnPosition turns that
 * distance into a point beside the street's edge, and getExtent measures each car's main body
 * collider so that neighbouring cars do not overlap. ParkingCarsSystem supplies the prefabs and
 * spacing ranges. Every car ends up under one new parent, which is tagged for LOD and static
 * batching.
 */
using SystemCollections = System.Collections;
using SystemCollectionsGeneric = System.Collections.Generic;
using UnityEngine;
using Action = System.Action;

public class ParkingCarOneWay : GARRETRAMonoBehaviour {
    #region private
    private Street _street;
    #endregion

    /// <summary>
    /// Selects which half of a car's body collider getExtent measures: the part ahead of the pivot
    /// or the part behind it.
    /// </summary>
    private enum ExtentsHalf {
        FRONT,
        REAR
    }
    /// <summary>
    /// Needs a Street on the same object. Street.onStart adds this component to one-way streets in
    /// play mode.
    /// </summary>
    protected override void onAwake() {
        base.onAwake();

        _street = GetComponent<Street>();

        float totalLength = _street.getLength();
        // The first car lands within the first quarter of the street. For example, length 80 and a
        // random 40 give a starting distance of 10.
        float dist = Random.Range(0.0f, totalLength) / 4.0f;

        Vector3 lastPos = Vector.Zero;
        GameObject lastObj = null;
        GameObject parent = new GameObject(_street.gameObject.name);

        while(dist < totalLength) {
            Vector3 tangent, bitangent;

            GameObject go = (GameObject)Instantiate(ParkingCarsSystem.inst.getRandomVehicle());
            Vector3 spawnPos = getSpawnPosition(dist, out tangent, out bitangent);

            if(lastObj != null) {
                // Required spacing between pivots: the previous car's front half plus this car's
                // rear half.
                float extent = getExtent(ExtentsHalf.FRONT, lastObj) + getExtent(ExtentsHalf.REAR, go);

                bool street_end = false;
                //Check if the distance between the last and this spawnPos is within bounds, else increment dist and re-evaluate spawnPos
                while((lastPos - spawnPos).magnitude < extent) {
                    // Steps forward by the whole extent and resamples. For example, with extent
                    // 4.5 and positions 3 apart, dist grows by 4.5 until the gap is at least 4.5.
                    dist += extent;
                    if(dist > totalLength) {
                        street_end = true;
                        break;
                    }
                    spawnPos = getSpawnPosition(dist, out tangent, out bitangent);
                }

                // Running past the street's length discards the car that was just instantiated and
                // ends spawning for this street.
                if(street_end) {
                    Destroy(go);
                    break;
                }
            }

            // A NaN position comes from broken spline tangents, so spawning stops rather than
            // placing the car.
            if(float.IsNaN(spawnPos.x)) {
                Debug.LogError("SpawnPosition is NaN!!! Please check tangent value on street nodes", gameObject);
                Destroy(go);
                break;
            }

            go.transform.position = spawnPos;
            // The forward factor turns cars around on streets whose forwardOneWay is false.
            go.transform.forward = tangent * _street.getOneWayForwardFactor();
            go.transform.parent = parent.transform;

            // Adds a random gap from distanceInBetweenCars. With probability newChunkProbability
            // it also adds a distanceBetweenChunks gap, which starts a new group of cars.
            dist += Random.Range(ParkingCarsSystem.inst.distanceInBetweenCars.x, ParkingCarsSystem.inst.distanceInBetweenCars.y);
            if(Random.Range(0.0f, 1.0f) < ParkingCarsSystem.inst.newChunkProbability) {
                dist += Random.Range(ParkingCarsSystem.inst.distanceBetweenChunks.x, ParkingCarsSystem.inst.distanceBetweenChunks.y);
            }

            if(lastObj == null) {
                // Only the first car gets its front half added here. Later cars are kept apart by
                // the extent loop above.
                dist += getExtent(ExtentsHalf.FRONT, go);
            }

            lastObj = go;
            lastPos = spawnPos;
        }

        parent.transform.parent = ParkingCarsSystem.inst.transform;
        parent.AddComponent<GARRETRALodGameObject>();

        // Lets ParkingCarsSystem find this parent after the city loads and static-batch its cars.
        parent.AddComponent<StaticBatchParentTag>();
    }

    /// <summary>
    /// Samples lane 0, then shifts outward by half of (width + lateralLaneOffset) plus 0.2, signed
    /// by the forward factor. For example, width 6 and offset 0 move the point 3.2 from lane 0.
    /// </summary>
    Vector3 getSpawnPosition(float distance, out Vector3 tangent, out Vector3 biTangent) {
        Vector3 spawnPos = _street.sampleLanePosition(distance, 0, out tangent);
        biTangent = _street.calcBitangent(tangent);
        spawnPos += biTangent * _street.getOneWayForwardFactor() * ((_street.getWidth() + _street.lateralLaneOffset) * 0.5f + 0.2f);

        return spawnPos;
    }

    /// <summary>
    /// Half the collider's local z scale, shifted by its local z position. For example, scale 4 at
    /// z 0.5 gives REAR 2.5 and FRONT 1.5. The prefab must carry a ParkedCar.
    /// </summary>
    float getExtent(ExtentsHalf extentHalf, GameObject go) {
        Transform colliderTrans = go.GetComponent<ParkedCar>().getMainBodyColliderTrans();
        return colliderTrans.localScale.z * 0.5f + (extentHalf == ExtentsHalf.REAR ? colliderTrans.localPosition.z : -colliderTrans.localPosition.z);
    }
}
