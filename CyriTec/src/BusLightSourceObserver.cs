/*
 * Every frame, lights this mesh while the parent bus has this light group on and its ignition
 * state is above zero.
 */
using UnityEngine;

public class BusLightSourceObserver : BasicLightMaterialObserver {
	public Bus.LightGroup lightGroup;
	private Bus _bus;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();

		setMesh(transform);
	}

	private void Update() {
		// update from bus state
		enableLight(_bus.areLightsOn(lightGroup) && _bus.getIgnitionState()>0);
	}
}
