/*
 * Turns an RPM needle using the RPM reported by the VehicleAudio component on the parent vehicle.
 */
using UnityEngine;

public class RPMObserver : ObserverLever {
	private EVP.VehicleAudio _sound;
	public float maxIndicatorRPM=8000.0f;

	protected override void onStart() {
		base.onStart();

		Vehicle veh=GetComponentInParent<Vehicle>();
		if (veh) {
			_sound=veh.GetComponent<EVP.VehicleAudio>();
		}

		_interpolator.setLongWaySlerp(true);
		_interpolator.setLinearQuickStart(true);
	}
	
	private void Update() {
		if (_sound==null) {
			return;
		}
		// Example: 4000 RPM with maxIndicatorRPM 8000 gives 0.5, and readings above the maximum
		// clamp to 1.
		float target=Mathf.Clamp01(_sound.getRPM()/maxIndicatorRPM);
		updateLever(target,0.01f);
	}
}
