/*
 * Replaces a random run of consecutive stops on the active bus route with the nearest stops not
 * yet on the route, and switches off the replaced stops until the event ends. activate validates
 * the route, sizes the run from reroutePercentage, and collects the scene stop components for the
 * run's IDs. For each slot it calls findClosestStop with a blacklist, writes the result into the
 * route, and installs a new BusRouteRuntime. deactivate re-enables what activate disabled, using
 * the shared _disabledBusstops list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SpecialEventReroute : SpecialEventBase, GARRETRAFriendSingleton<UISoundController>.Friend {

	[SerializeField]
	private float reroutePercentage = 0.25f;


	#region Variables


	/// <summary>
	/// Stores reference to already disabled busstops, so we can reenable them on deactivate.
	/// </summary>
	private List<SmartBusstop> _disabledBusstops = new List<SmartBusstop>(4);


	#endregion


	public SpecialEventReroute() : base() {
	}


	public override GARRETRALocaKey getDialogTitle() {
		return BUSLocaKeys.specialEvent_Reroute;
	}


	public override GARRETRALocaKey getDialogText() {
		return BUSLocaKeys.specialEvent_RerouteText;
	}


	public override bool activate(AIDirector aiDirector) {
		BusRouteRuntime currentRoute = Registry.Session.activeRoute;

		if(currentRoute == null || currentRoute.getStopCount() <= 0 || Registry.Session.routeCompleted) {
			return false;
		}

		// Size of the rerouted run, e.g. 12 stops * 0.25 = 3; with 1 stop, 0.25 rounds to 0 and
		// the event refuses below.
		int numStopsToReroute = Mathf.RoundToInt(currentRoute.getStopCount() * reroutePercentage);

		if(numStopsToReroute <= 0) {
			return false;
		}

		// Chose random route slice to reroute.
		int rerouteStart = UnityEngine.Random.Range(0, currentRoute.getStopCount() - numStopsToReroute + 1);
		// Range's upper bound is exclusive for ints, so the start lies in 0..count-num and the run
		// always fits, e.g. 12 stops and 3 rerouted gives start 0..9.
		List<int> toReroute = currentRoute.getRawRoute().GetRange(rerouteStart, numStopsToReroute);
		// Seeded with the whole route so no replacement duplicates a stop already on it; capacity
		// leaves room for the added replacements.
		List<int> alreadyUsedBusstops = new List<int>(currentRoute.getStopCount() + numStopsToReroute);
		alreadyUsedBusstops.AddRange(currentRoute.getRawRoute());
		List<SmartBusstop> toRerouteStops = new List<SmartBusstop>(SmartBusstop.getAllBusstops());
		toRerouteStops.RemoveAll(x => !toReroute.Contains(x.getBusstopID().getID()));

		// Abort if any ID in the run has no matching stop component in the scene.
		if(HelperFunctions.Contains(toReroute, x => !HelperFunctions.Contains(toRerouteStops, y => y.getBusstopID().getID() == x))) {
			Debug.LogError("Some stops in the route where not found in the scene! Aborting SpecialEventReroute.", gameObject);
			return false;
		}

		List<int> newRoute = currentRoute.getRawRoute();

		int rerouteEnd = rerouteStart + numStopsToReroute;
		for(int i = rerouteStart; i < rerouteEnd; ++i) {
			int oldStopID = currentRoute.getRawRoute()[i];
			int newStopID = findClosestStop(oldStopID, toRerouteStops.AsReadOnly(), alreadyUsedBusstops.AsReadOnly());

			if(newStopID < 0) {
				Debug.LogError("Could not find alternative stop for stop with ID" + oldStopID + "! Aborting SpecialEventReroute.",
					toRerouteStops.Find(x => x.getBusstopID().getID() == oldStopID));

				return false;
			}

			// Blacklisting each pick keeps two slots from getting the same replacement.
			alreadyUsedBusstops.Add(newStopID);
			newRoute[i] = newStopID;
		}

		// Stops are disabled only after every replacement was found, so an earlier abort leaves
		// all stops enabled.
		foreach(SmartBusstop stop in toRerouteStops) {
			stop.enabled = false;
			_disabledBusstops.Add(stop);
		}

		Registry.Session.activeRoute = new BusRouteRuntime(currentRoute.getID(), newRoute, currentRoute.hasQuickStarted());

		return true;
	}


	public override void deactivate() {
		foreach(SmartBusstop stop in _disabledBusstops) {
			// Unity's bool check skips stops destroyed since activation.
			if(stop) {
				stop.enabled = true;
			}
		}

		_disabledBusstops.Clear();
	}


	/// <summary>
	/// Locates stopID within stops, averaging the positions if two components share that ID, and
	/// returns -1 if none match. It then scans every scene stop except that ID and blacklisted
	/// ones, keeping the smallest squared distance. It returns -1 if every candidate is excluded.
	/// </summary>
	private int findClosestStop(int stopID, IList<SmartBusstop> stops, IList<int> blacklist) {
		float shortestDistanceSqr = float.MaxValue;
		int closestStopID = -1;

		Vector3? stopPos = null;
		foreach(SmartBusstop stop in stops) {
			if(stop.getBusstopID().getID() == stopID) {
				if(!stopPos.HasValue) {
					stopPos = stop.getPosition();
				}
				else {
					stopPos = 0.5f * (stopPos + stop.getPosition());
					break;
				}
			}
		}
		if(!stopPos.HasValue) {
			return -1;
		}

		foreach(SmartBusstop stop in SmartBusstop.getAllBusstops()) {
			int id = stop.getBusstopID().getID();
			if(id == stopID || blacklist.Contains(id)) {
				continue;
			}

			float distSqr = (stop.getPosition() - stopPos.Value).sqrMagnitude;
			if(distSqr < shortestDistanceSqr) {
				closestStopID = stop.getBusstopID().getID();
				shortestDistanceSqr = distSqr;
			}
		}

		return closestStopID;
	}
}
