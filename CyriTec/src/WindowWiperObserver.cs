/*
 * Runs a coroutine every frame that swings the wiper between rest (0) and full stroke (1), sending
 * an up or down sound event on each swing. The coroutine starts in onStart and ends at once if
 * there is no vehicle.
 */
using System.Collections;
using UnityEngine;

public class WindowWiperObserver : ObserverLever {
	private Vehicle _veh;

	public float wiperBaseInterval=1.0f;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
		StartCoroutine(wiperCo());
	}

	IEnumerator wiperCo() {
		if (_veh==null) {
			yield break;
		}

		// state machine. Target: {0;1}. Target 1 moves then moves down to 0 again. Target 0 means wipers up in idle position
		int target=0;
		float interval=1.0f;
		float changeTargetIn=0.0f;
		int lastState=_veh.getWindscreenWiperState();
		while (true) {
			// A state change zeroes the countdown, so a new swing starts in this same frame at the
			// new speed.
			if (_veh.getWindscreenWiperState()!=lastState) {
				changeTargetIn=0.0f;
			}
			lastState=_veh.getWindscreenWiperState();
			// Example: a base of 1.0 at state 2 gives 0.5 seconds per half stroke, and state 0 is
			// treated as 1.
			interval=wiperBaseInterval/Mathf.Max(_veh.getWindscreenWiperState(),1);

			// At state 0 the wiper finishes its current stroke and stops once its target is back
			// at 0.
			if (!(_veh.getWindscreenWiperState()==0 && target==0)) {
				changeTargetIn-=Time.deltaTime;

				if (changeTargetIn<=0.0f) {
					if (target <= 0) {
						target=1;
						Messenger<GameObject>.Invoke(SoundEvent.onWindScreenWiperUp, _veh.gameObject, gameObject);
					} else {
						target=0;
						Messenger<GameObject>.Invoke(SoundEvent.onWindScreenWiperDown, _veh.gameObject, gameObject);
					}
					changeTargetIn=interval;
				}
			}
			updateLever(target, interval);
			yield return null;
		}
	}
}
