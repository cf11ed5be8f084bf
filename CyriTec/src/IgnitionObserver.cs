/*
 * Turns the ignition key lever each frame to the current ignition state's share of the maximum
 * state.
 */
using UnityEngine;

public class IgnitionObserver : ObserverLever {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		if (_veh==null) {
			return;
		}
		// Example: ignition state 1 with a maximum of 2 puts the lever at 0.5.
		float target=(float)_veh.getIgnitionState()/(float)_veh.getIgnitionMaxState();
		updateLever(target,0.3f);
	}
}
