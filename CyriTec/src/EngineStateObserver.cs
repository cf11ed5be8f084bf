/*
 * Holds this button pressed while the parent vehicle's engine is running, and released when there
 * is no vehicle.
 */
using UnityEngine;

public class EngineStateObserver : ObserverButton {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		updateButton(_veh!=null && _veh.isEngineRunning(), 0.15f);
	}
}
