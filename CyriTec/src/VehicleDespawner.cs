/*
 * Adds no members, so its behaviour comes entirely from RigidbodyFinder.
 */
using UnityEngine;

public class VehicleDespawner : RigidbodyFinder {

}
