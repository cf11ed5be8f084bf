/*
 * Holds the ramp button pressed while the parent bus says the ramp should extend, and released
 * when there is no bus.
 */
using UnityEngine;

public class BusRampButtonObserver : ObserverButton {
	private Bus _bus;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();
	}

	private void Update() {
		updateButton(_bus!=null && _bus.getRampShouldExtend(), 0.15f);
	}
}
