/*
 * Each frame, lights the reverse lamp while the ignition state is at least 1 and the gear input is
 * negative.
 */
using UnityEngine;

public class VehReverseLightObserver : BasicLightObserver {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		enableLight(_veh.getIgnitionState()>=1 && _veh.getGearInput()<0);
	}
}
