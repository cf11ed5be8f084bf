/*
 * Lights the bus-stop signal lamp while the ignition state is above zero and either the bus-stop
 * signal is on or all control lights are on.
 */
using UnityEngine;

public class BusstopSignalLightObserver : BasicLightMaterialObserver {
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

		bool shouldBeOn=_bus.getIgnitionState()>0 && (_bus.isBusstopSignalOn() || _bus.areAllControlLightsOn());
		enableLight(shouldBeOn);
	}
}
