/*
 * Polls the vehicle at a fixed rate, faster for a bus, and lights the brake lamp when forward
 * input is below -0.1 or the light state exceeds 1.
 */
using UnityEngine;

public class VehBrakeLightObserver : BasicLightObserver {
	private Vehicle _veh;
	
	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}
	protected override void onEnable() {
		base.onEnable();
		InvokeRepeating(slowUpdate, (_veh is Bus)?0.05f:0.2f);
	}
	private void slowUpdate() {
		enableLight(_veh.getForwardInput() < -0.1f || _veh.getVehicleLightState()>1);
		// Uses full intensity while braking and a quarter when the lamp is lit only by the light
		// state.
		float mag= _veh.getForwardInput() < -0.1f ? 1f : .25f;
		setIntensity(mag);
	}
}
