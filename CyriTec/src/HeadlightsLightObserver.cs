/*
 * Lights the headlight lamp when all control lights are on or the vehicle light state is 2 or
 * higher; the ignition state is not checked.
 */
using UnityEngine;

public class HeadlightsLightObserver : BasicLightMaterialObserver {
	private Vehicle _veh;
	
	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();

		setMesh(transform);
	}
	
	private void Update() {
		if (_veh==null) {
			return;
		}

		bool shouldBeOn=_veh.areAllControlLightsOn() || _veh.getVehicleLightState()>=2;
		enableLight(shouldBeOn);
	}
}
