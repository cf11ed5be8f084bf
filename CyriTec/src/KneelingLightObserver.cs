/*
 * Lights the kneeling lamp while the ignition state is above zero and either the bus is kneeling
 * or all control lights are on.
 */
using UnityEngine;

public class KneelingLightObserver : BasicLightMaterialObserver {
	private Bus _bus;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();

		setMesh(transform);
	}

	private void Update() {
		if (_bus==null) {
			return;
		}

		bool shouldBeOn=_bus.getIgnitionState()>0 && (_bus.isKneeling() || _bus.areAllControlLightsOn());
		enableLight(shouldBeOn);
	}
}
