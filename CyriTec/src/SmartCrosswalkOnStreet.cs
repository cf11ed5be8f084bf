/*
 * Crosswalk on a plain street: on every slow update it collects the Vehicle components of the
 * rigidbodies its RigidbodyFinder reports, plus the player's vehicle when the player is near, and
 * hands that set to processFoundVehicles. The street width is looked up lazily from the closest
 * street node and cached in _onStreet.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmartCrosswalkOnStreet : SmartCrosswalk
{
    //associated rigidbodyFinder for detection of incoming vehicles
    public RigidbodyFinder vehicleFinder;

    private Street _onStreet;

    private HashSet<Vehicle> _tempVehicles = new HashSet<Vehicle>();

    public SmartCrosswalkOnStreet() : base() { }

    /// <summary>
    /// Returns -1 and logs when no street is found; the lookup is tried again on each call until it
    /// succeeds.
    /// </summary>
    public override float getStreetWidth() {
        if(_onStreet == null) {
            if(GARRETRASingleton<StreetSystem>.inst != null) {
                StreetNode myClosestNode = GARRETRASingleton<StreetSystem>.inst.getClosestStreetNode(_trans.position, false);
                if(myClosestNode != null) {
                    _onStreet = GARRETRASingleton<StreetSystem>.inst.getStreet(myClosestNode.streetID);
                }
            }
            if(_onStreet == null) {
                Debug.LogError("Street of this crosswalk could not be determined!", this);
                return -1f;
            }
        }
        return _onStreet.getWidth();
    }

    protected override void onAwake() {
        base.onAwake();
        _crosswalkPassengerAI = new CrosswalkPassengerAI(this);
        if(vehicleFinder == null) {
            Debug.LogError("VehicleFinder not set on crosswalk - disabling it!", gameObject);
            // slowUpdate reads vehicleFinder, so the component is switched off without it.
            enabled = false;
        }
    }

    protected override void slowUpdate() {
        base.slowUpdate();
        //filter vehicleFinder's rigidbodies for vehicles
        _tempVehicles.Clear();
        HelperFunctions.addRange(
            _tempVehicles,
            vehicleFinder.foundRigidbodies().ConvertAll(x => x != null ? x.GetComponent<Vehicle>() : null)
        );
        //add player's vehicle, when nearby
        if(Registry.player.getDrivenVehicle() != null) {
            // The player's vehicle is added while the player is within 50 units of the crosswalk
            // (compared squared, 2500).
            if((getPosition() - Registry.player.getPosition()).sqrMagnitude < HelperFunctions.squared(50f)) {
                _tempVehicles.Add(Registry.player.getDrivenVehicle());
            }
        }
        processFoundVehicles(_tempVehicles);
    }

}
