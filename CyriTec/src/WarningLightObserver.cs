/*
 * Blinks the hazard lamp with a coroutine while the warning lights are on. Update starts the
 * coroutine when blinking begins, and stops it and turns the lamp off when blinking ends. While
 * all control lights are on, Update also forces the lamp on every frame.
 */
using System.Collections;
using UnityEngine;

public class WarningLightObserver : BasicLightMaterialObserver {
	public float blinkInterval=1.5f;
	public float onOffBlinkRatio=0.7f;

	private Vehicle _veh;
	System.Collections.IEnumerator _blinkRoutine;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();

		setMesh(transform);
	}
	
	private void Update() {
		if (_veh==null) {
			return;
		}

		bool wantsToBlink=_veh.areWarningLightsOn();
		if (_blinkRoutine!=null && !wantsToBlink) {
			StopCoroutine(_blinkRoutine);
			_blinkRoutine=null;
			enableLight(false);
		} else if (wantsToBlink && _blinkRoutine==null) {
			_blinkRoutine=blinkCo();
			StartCoroutine(_blinkRoutine);
		}
		if (_veh.areAllControlLightsOn()) {
			enableLight(true);
		} else if (!wantsToBlink) {
			enableLight(false);
		}
	}

	System.Collections.IEnumerator blinkCo() {
		while (true) {
			enableLight(true);
			// Example: blinkInterval 1.5 with onOffBlinkRatio 0.7 gives 1.05 seconds on, then 0.45
			// seconds off.
			yield return new WaitForSeconds(onOffBlinkRatio*blinkInterval);
			enableLight(false);
			yield return new WaitForSeconds((1.0f-onOffBlinkRatio)*blinkInterval);
		}
	}
}
