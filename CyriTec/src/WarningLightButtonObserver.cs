/*
 * Holds the hazard button pressed while the warning lights are on and alternates its colour
 * between colorOn and colorOff every blinkInterval seconds.
 */
using HeavyDutyInspector;
using UnityEngine;

public class WarningLightButtonObserver : ObserverButton {
	private Vehicle _veh;
	private bool _blinkState;
	private float _nextBlinkTime;

	public float blinkInterval=0.5f;
	
	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		updateButton(_veh.areWarningLightsOn(), 0.15f);
		if (_veh.areWarningLightsOn()) {
			if (Time.time>_nextBlinkTime) {
				_nextBlinkTime=Time.time+blinkInterval;
				_blinkState=!_blinkState;
			}
			// This runs after updateButton, so the blink colour overrides the colour that
			// updateButton sets on a change.
			setColor(_blinkState ? colorOn : colorOff);
		}
	}
}
