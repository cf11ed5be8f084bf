/*
 * Sets the ramp lamp each frame to one of three states, checked in priority order. It shows
 * extended when the ramp is not fully retracted or all control lights are on, requested when a
 * passenger asks for the ramp, and off otherwise.
 */
using UnityEngine;

public class RampLightObserver : MultiStateLightMaterialObserver {
	private Bus _bus;
	[SerializeField][Tooltip("The state that is shown when the ramp is requested, but NOT extracted.")]
	protected LightState _rampRequested=new LightState("rampRequested");
	[SerializeField][Tooltip("The state that is shown when the ramp is extracted, regardless of whether it is requested or not.")]
	protected LightState _rampExtracted=new LightState("rampExtracted");

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();

		setMesh(transform);
	}

	protected void Update() {
		if (_bus==null) {
			// Without a bus the component disables itself, so Update stops running.
			enabled=false;
			return;
		}

		if (_bus.isRampFullyRetracted()==false || _bus.areAllControlLightsOn()) {
			setLightState(_rampExtracted);
		} else if (_bus.isRampRequestedByPassenger()) {
			setLightState(_rampRequested);
		} else {
			setLightState(_offState);
		}
	}
}
