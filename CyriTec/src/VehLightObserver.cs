/*
 * Polls the vehicle at a fixed rate, faster for a bus, and switches this light on once the vehicle
 * light state reaches minLightState.
 */
using UnityEngine;

public class VehLightObserver : BasicLightObserver {
	private Vehicle _veh;
	public int minLightState=1;
	
	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	protected override void onEnable() {
		base.onEnable();
		InvokeRepeating(slowUpdate, (_veh is Bus)?0.05f:1.0f);
	}

	protected void slowUpdate() {
		if (_veh==null) {
			return;
		}
		// Lights with minLightState 1 or lower ignore the ignition; higher ones also need an
		// ignition state of at least 1.
		enableLight(_veh.getVehicleLightState()>=minLightState && (minLightState<=1 || _veh.getIgnitionState()>=1));
	}
}
