/*
 * Moves the light switch lever to follow the vehicle light state.
 */
using UnityEngine;

public class VehLightSwitchObserver : ObserverLever {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		// Light states 0, 1 and 2 map to 0, 0.5 and 1, and higher states clamp to 1.
		float target=Mathf.Clamp01((float)_veh.getVehicleLightState()/2.0f);
		updateLever(target ,0.25f);
	}
}
