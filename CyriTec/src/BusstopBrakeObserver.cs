/*
 * Holds this button pressed while the parent bus reports the bus-stop brake as set, and released
 * when no bus is found.
 */
using UnityEngine;

public class BusstopBrakeObserver : ObserverButton {
	private Bus _bus;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();
	}

	private void Update() {
		updateButton(_bus!=null && _bus.getBusstopBrake(), 0.15f);
	}
}
