/*
 * Marks one parking spot that can hold a single random vehicle and show painted markings beside
 * it. ParkingCarsSystem calls spawnCar once the city has loaded. spawnMarking and clearAllMarkings
 * keep marking instances as children of the left and right marking transforms, and clear them
 * first so that repeated calls replace the markings rather than stacking them. The gizmos show the
 * slot's axes in the editor.
 */
using UnityEngine;

public class ParkingCarSlot : GARRETRAMonoBehaviour {
    #region messages
    public enum SpawnSide {
        Right,
        Left,
        Both,
        None
    }
    #endregion

    #region public Member
    [SerializeField]
    GameObject markingPrefab = null;

    [SerializeField]
    Transform leftMarkingTrans = null;
    [SerializeField]
    Transform rightMarkingTrans = null;

    [SerializeField]
    public SpawnSide _currSpawnSide = SpawnSide.Left;
    #endregion

    #region public functions 
    public void spawnCar() {
        // Gives an 80% chance of a car; otherwise the slot stays empty.
        if(Random.Range(0.0f, 1.0f) < 0.8f) {
            Vector3 spawnPos = transform.position;
            RaycastHit hit;
            // Casts 2 units down from 1 unit above the slot against static layers so the car sits
            // on the ground. On a miss, the slot's own position is used.
            if(Physics.Raycast(spawnPos + Vector3.up, Vector3.down, out hit, 2.0f, (int)Layers.Start().AddAllStatics())) {
                spawnPos = hit.point;
            }

            GameObject go = (GameObject)Instantiate(ParkingCarsSystem.inst.getRandomVehicle(), spawnPos, transform.rotation);
            // Parenting to the slot keeps the car with it.
            go.transform.parent = transform;
        }
    }

    public void spawnMarking() {
        clearAllMarkings();

        switch(_currSpawnSide) {
            case SpawnSide.Left:
            // The side is judged in world axes. If leftMarkingTrans lies against the Vector.Left
            // direction from the slot, the right marking is used instead.
            if(HelperFunctions.dot(leftMarkingTrans.position - transform.position, Vector.Left) >= 0) {
                spawnLeftMarking();
            } else {
                spawnRightMarking();
            }
            break;
            case SpawnSide.Right:
            if(HelperFunctions.dot(rightMarkingTrans.position - transform.position, Vector.Right) >= 0) {
                spawnRightMarking();
            } else {
                spawnLeftMarking();
            }
            break;
            // Both ignores orientation, and None spawns nothing.
            case SpawnSide.Both:
            spawnLeftMarking();
            spawnRightMarking();
            break;
        }
    }

    public void clearAllMarkings() {
        clearMarkings(rightMarkingTrans);
        clearMarkings(leftMarkingTrans);
    }
    #endregion

    #region private functions
    void spawnLeftMarking() {
        GameObject go = (GameObject)Instantiate(markingPrefab, leftMarkingTrans.position, leftMarkingTrans.rotation);
        go.transform.parent = leftMarkingTrans;
    }

    void spawnRightMarking() {
        GameObject go = (GameObject)Instantiate(markingPrefab, rightMarkingTrans.position, rightMarkingTrans.rotation);
        go.transform.parent = rightMarkingTrans;
    }

    /// <summary>
    /// Iterates backwards because DestroyImmediate removes each child at once and shrinks
    /// childCount. DestroyImmediate also works in edit mode, where Destroy cannot be used.
    /// </summary>
    void clearMarkings(Transform trans) {
        for(int i = trans.childCount - 1; i >= 0; --i) {
            DestroyImmediate(trans.GetChild(i).gameObject);
        }
    }

    #endregion

    /// <summary>
    /// Yellow shows the sphere and the backward and left lines, blue shows forward, and red shows
    /// right.
    /// </summary>
    void OnDrawGizmos() {
        Vector3 offsetY = new Vector3(0.0f, 0.5f, 0.0f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position + offsetY, 0.5f);
        Gizmos.DrawLine(transform.position + offsetY, transform.position + offsetY - transform.forward * 2.0f);
        Gizmos.DrawLine(transform.position + offsetY, transform.position + offsetY - transform.right * 1.0f);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position + offsetY, transform.position + offsetY + transform.forward * 2.0f);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + offsetY, transform.position + offsetY + transform.right * 1.0f);
    }
}
