/*
 * Moves the handbrake lever each frame to follow the vehicle's total handbrake input.
 */
using UnityEngine;

public class HandbrakeObserver : ObserverLever {
	private Vehicle _veh;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		// The mapping is inverted: full input 1 puts the lever at 0, and no input puts it at 1.
		float target=Mathf.Clamp01(1.0f-_veh.getTotalHandbrakeInput());
		updateLever(target, 0.3f);
	}
}
