/*
 * Turns the speedometer needle from the vehicle's forward speed, ignoring its direction.
 */
using UnityEngine;

public class SpeedObserver : ObserverLever {
	private Vehicle _veh;

	public float maxIndicatorSpeed=200.0f;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
		_interpolator.setLongWaySlerp(true);
		_interpolator.setLinearQuickStart(true);
	}
	
	private void Update() {
		if (_veh==null) {
			return;
		}
		// Example: a speed of 27.78 times 3.6 gives about 100, which divided by maxIndicatorSpeed
		// 200 gives 0.5.
		float target=Mathf.Clamp01(Mathf.Abs(_veh.getForwardSpeed())*3.6f/maxIndicatorSpeed);
		updateLever(target,0.02f);
	}
}
