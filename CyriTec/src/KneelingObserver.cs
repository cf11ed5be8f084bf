/*
 * Holds this button pressed while the parent bus is kneeling, and released without a bus.
 */
using UnityEngine;

public class KneelingObserver : ObserverButton {
	private Bus _bus;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();
	}

	private void Update() {
		updateButton(_bus!=null && _bus.isKneeling(), 0.15f);
	}
}
