/*
 * An empty marker that ParkingCarsSystem searches for to static-batch the tagged object's
 * children.
 */
using UnityEngine;

public class StaticBatchParentTag : GARRETRAMonoBehaviour { }
