/*
 * Moves the wiper control lever to follow the vehicle's wiper state.
 */
using UnityEngine;

public class WindowWiperLeverObserver : ObserverLever {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();

	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		// Wiper states 0, 1 and 2 map to 0, 0.5 and 1, and higher states clamp to 1.
		float target=Mathf.Clamp01(_veh.getWindscreenWiperState()*0.5f);
		updateLever(target, 0.5f);
	}
}
