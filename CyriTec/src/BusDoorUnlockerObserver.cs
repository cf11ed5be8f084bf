/*
 * Moves an emergency lever to its end position while the parent bus reports the emergency release
 * as on for the doors nearest this lever.
 */
using UnityEngine;

public class BusDoorUnlockerObserver : ObserverLever {
	private Bus _veh;
	private Bus.DoorType _affectedDoors;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Bus>();
		int closestDoorIdx=_veh.getClosestDoor(transform.position);
		// A negative index means no door was found, and _affectedDoors keeps its default value.
		if (closestDoorIdx<0) {
			Debug.LogError("No door found for the bus door emergency lever!");
			return;
		}
		_affectedDoors=_veh.getDoorType(closestDoorIdx);
	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		float target=_veh.isDoorEmergencyLeverOn(_affectedDoors)?1.0f:0.0f;
		updateLever(target, 0.3f);
	}
}
