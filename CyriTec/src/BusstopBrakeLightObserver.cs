/*
 * Lights the bus-stop brake lamp while the ignition state is above zero and either the bus-stop
 * brake is set or all control lights are on.
 */
using UnityEngine;

public class BusstopBrakeLightObserver : BasicLightMaterialObserver {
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

		bool shouldBeOn=_bus.getIgnitionState()>0 && (_bus.getBusstopBrake() || _bus.areAllControlLightsOn());
		enableLight(shouldBeOn);
	}
}
