/*
 * Decides whether pedestrians may cross at a crosswalk on one street arm of an intersection, and
 * tracks the player's driven vehicle as it approaches. On awake it finds the parent Intersection,
 * the parent RoadLinkGenerator and the matching StreetInfo, and disables itself if any of them is
 * missing. onStart then derives the minimum remaining red time from the intersection's red
 * duration. While enabled, updatePlayer is polled to add the player's last driven vehicle to
 * _foundVehicles or drop it, and each change goes to processFoundVehicles. Crossing is refused
 * during emergencies and follows the real light where one exists; otherwise a coroutine-driven
 * pseudo light applies, but only while _anyVehicleApproaching is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmartCrosswalkOnIntersection : SmartCrosswalk, GARRETRAFriendSingleton<PlayerObserver>.Friend
{
    /// <summary>
    /// Pseudo light cycle of 5 s green then 10 s red, so at an unlit intersection an approaching
    /// vehicle blocks crossing for two thirds of each 15 s cycle.
    /// </summary>
    private const float pseudoTrafficLightGreenTime = 5f;
    private const float pseudoTrafficLightRedTime = 10f;

    private Intersection _intersection;
    private RoadLinkGenerator _linkGenerator;
    private Intersection.StreetInfo _streetInfo;

    /// <summary>
    /// Half the street's total red duration, set in onStart; isCrossingAllowed hands this, or a
    /// fifth of it when nothing approaches, to hasRed.
    /// </summary>
    private float _minRemainingTimeForCrossing;

    private bool pseudoTrafficLightRed = false;

    /// <summary>
    /// Holds the player's vehicle while it counts as approaching; it is filled only through
    /// registerVehicle.
    /// </summary>
    private HashSet<Vehicle> _foundVehicles = new HashSet<Vehicle>();

    public SmartCrosswalkOnIntersection() : base() { }

    public override float getStreetWidth() {
        // _streetInfo comes from onAwake, so this needs onAwake to have found the street.
        return _streetInfo.street.getWidth();
    }

    public override bool isCrossingAllowed()
    {
        if(!base.isCrossingAllowed())
        {
            return false;
        }
        if(_intersection.hasEmergencyVehicle())
        {
            return false;
        }
        if(_intersection.hasTrafficLights())
        {
            // Example: a total red of 20 s gives 10 s in onStart, so hasRed gets 10 s with a
            // vehicle approaching and 2 s without.
            return _intersection.hasRed(_streetInfo, _minRemainingTimeForCrossing * (_anyVehicleApproaching ? 1f : 0.2f));
        }
        // Without lights, crossing is free when nothing approaches; otherwise it is allowed only
        // in the pseudo green phase.
        return !_anyVehicleApproaching || !pseudoTrafficLightRed;
    }

    protected override void onEnable() {
        base.onEnable();
        // updatePlayer is polled on a timer with 0.5 rather than every frame.
        InvokeRepeating(updatePlayer, 0.5f);
        if(!_intersection.hasTrafficLights()) {
            // The pseudo light is only needed where the intersection has no real lights.
            StartCoroutine(togglePseudoTrafficLight());
        }
    }

    protected override void onAwake() {
        base.onAwake();
        // Installed before the parent lookups, so the passenger AI exists even if this component
        // disables itself below.
        _crosswalkPassengerAI = new CrosswalkOnIntersectionPassengerAI(this);
        _intersection = GetComponentInParent<Intersection>();
        if(_intersection == null) {
            Debug.LogError("No intersection found in parents of crosswalk - disabling it!", gameObject);
            enabled = false;
            return;
        }
        _linkGenerator = GetComponentInParent<RoadLinkGenerator>();
        if(_linkGenerator == null) {
            Debug.LogError("No RoadLinkGenerator found in parents of crosswalk - disabling it!", gameObject);
            enabled = false;
            return;
        }
        // Matches this crosswalk's street arm by its RoadLinkGenerator; the StreetInfo supplies
        // the width and the street start direction used in updatePlayer.
        _streetInfo = _intersection.connectedStreets.Find(x => x.linkGenerator == _linkGenerator);
        if(_streetInfo == null) {
            Debug.LogError("LinkGenerator was not found in connectedStreets - disabling crosswalk!", gameObject);
            enabled = false;
            return;
        }
    }

    protected override void onStart() {
        base.onStart();
        //init traffic light constants
        if(!_intersection || !_linkGenerator)
            return;
        _minRemainingTimeForCrossing = _intersection.getTotalRedDuration(_linkGenerator) * 0.5f;
    }

    //randomly toggle pseudo traffic light -> allow crossing half the time
    private IEnumerator togglePseudoTrafficLight() {
        //initial delay
        yield return new WaitForSeconds(Random.Range(0f, pseudoTrafficLightGreenTime));
        //toggle continuously
        while(true) {
            // The random start delay above keeps crosswalks out of step; from then on each loop
            // gives 5 s green and then 10 s red.
            yield return new WaitForSeconds(pseudoTrafficLightGreenTime);
            pseudoTrafficLightRed = true;
            yield return new WaitForSeconds(pseudoTrafficLightRedTime);
            pseudoTrafficLightRed = false;
        }
    }

    //check if the player is approaching this crosswalk
    private void updatePlayer() {
        //skip when no PlayerObserver exists
        if(GARRETRAFriendSingleton<PlayerObserver>.instance(this) == null) {
            return;
        }

        //nothing to do if driven vehicle isn't set (player isn't driving)
        Vehicle drivenVehicle = Registry.player.getLastDrivenVehicle();
        if(drivenVehicle == null) {
            return;
        }

        //already found?
        bool alreadyFound = _foundVehicles.Contains(drivenVehicle);
        //distance for both checks
        Vector3 point2point = getPosition() - drivenVehicle.getRearCenterBottom();

        //skip if vehicle entered another intersection
        if(!alreadyFound && GARRETRAFriendSingleton<PlayerObserver>.instance(this).getPlayerIntersection() != _intersection) {
            // A vehicle not yet found is only considered while PlayerObserver reports the player
            // in this intersection; one already found keeps being checked so it can be dropped
            // later.
            return;
        }

        //vehicle is approaching and comes from the outside!
        float forwardsDistance = HelperFunctions.dot(point2point, drivenVehicle.getForwardDirection());
        // forwardsDistance is how far ahead of the vehicle's rear the crosswalk lies; forwardsDot
        // measures how well the street's start direction lines up with the heading, in either
        // sense.
        float forwardsDot = HelperFunctions.dot(_streetInfo.streetStartDir, drivenVehicle.getForwardDirection());
        //detect only when incomingStreet is aligned with cars forward direction
        bool newFound = false;
        // Example: for a 12-unit vehicle the crosswalk must be between 0 and 60 units ahead, and
        // the street within 60° of the heading (|dot| > 0.5).
        if(forwardsDistance > 0 && forwardsDistance < 5 * drivenVehicle.getTotalLength() && HelperFunctions.abs(forwardsDot) > 0.5f)
        {
            newFound = true;
        }
        //check if driven vehicle is too near -> auto detect
        else if(alreadyFound && point2point.sqrMagnitude < 2f * HelperFunctions.squared(drivenVehicle.getTotalLength()))
        {
            // A vehicle already found stays found while closer than √2 lengths (about 17 units for
            // length 12), even after the crosswalk falls behind it.
            newFound = true;
        }

        // Only changes of state touch the set, so processFoundVehicles runs once per registration
        // or removal, not on every poll.
        if(newFound) {
            if(!alreadyFound) {
                registerVehicle(drivenVehicle);
            }
        } else {
            if(alreadyFound) {
                unregisterVehicle(drivenVehicle);
            }
        }
    }

    /// <summary>
    /// Duplicate adds and removals of absent vehicles are ignored; every real change hands the
    /// whole set to processFoundVehicles.
    /// </summary>
    public void registerVehicle(Vehicle v) {
        if(_foundVehicles.Contains(v) == false) {
            _foundVehicles.Add(v);
            processFoundVehicles(_foundVehicles);
        }
    }
    public void unregisterVehicle(Vehicle v) {
        if(_foundVehicles.Contains(v) == true) {
            _foundVehicles.Remove(v);
            processFoundVehicles(_foundVehicles);
        }
    }

    [ContextMenu("Setup PassengerFinder on all Intersection-Crosswalks")]
    protected virtual void setupAllPassengerFinders() {
    }

    private bool setupPassengerFinder() {
        return false;
    }
}
