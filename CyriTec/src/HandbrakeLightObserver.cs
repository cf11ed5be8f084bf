/*
 * Lights the handbrake lamp while the ignition state is above zero and either the total handbrake
 * input exceeds 0.1 or all control lights are on.
 */
using UnityEngine;

public class HandbrakeLightObserver : BasicLightMaterialObserver {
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

		bool shouldBeOn=_veh.getIgnitionState()>0 && (_veh.getTotalHandbrakeInput()>0.1f || _veh.areAllControlLightsOn());
		enableLight(shouldBeOn);
	}
}
