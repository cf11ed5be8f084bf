/*
 * Moves the gear lever each frame to follow the vehicle's gear input.
 */
using UnityEngine;

public class GearShiftObserver : ObserverLever {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		// convert [-1;1] to [0;1]
		float target=Mathf.Clamp01((_veh.getGearInput()+1.0f)*0.5f);
		// Example: gear input -1 gives 0, 0 gives 0.5 and 1 gives 1, and values outside that range
		// are clamped.
		updateLever(target, 0.5f);
	}
}
