/*
 * Holds this button pressed while the parent vehicle has cruise control enabled, and released when
 * there is no vehicle.
 */
using UnityEngine;

public class CruiseControlObserver : ObserverButton {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		updateButton(_veh!=null && _veh.cruiseControlEnabled(), 0.15f);
	}
}
