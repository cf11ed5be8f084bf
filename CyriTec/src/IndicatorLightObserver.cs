using System.Collections;
using UnityEngine;

/// <summary>
/// Blinks one indicator side, or both sides for the warning lights; the static timer keeps every
/// instance in phase.
/// </summary>
public class IndicatorLightObserver : BasicLightMaterialObserver {
	public float blinkInterval=1.5f;
	public float onOffBlinkRatio=0.7f;

	public bool leftIndicator=false;
	public bool triggerCockpitSounds=false;

	private Vehicle _veh;
	System.Collections.IEnumerator _blinkRoutine;
	private bool _currOn;

	//special values to make left and right indicator sync
	private static float _nextBlinkTime;
	private static bool _lightsOn;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}
	
	private void Update() {
		// should we start the blink routine?
		if (_veh==null) {
			return;
		}
		// Warning lights blink regardless of ignition; otherwise state 1 drives the right side and
		// -1 the left side.
		bool wantsToBlink=_veh.areWarningLightsOn() || (_veh.getIgnitionState()!=0 && (!leftIndicator ? _veh.getIndicatorState()==1 : _veh.getIndicatorState()==-1));
		if (_blinkRoutine!=null && !wantsToBlink) {
			StopCoroutine(_blinkRoutine);
			_blinkRoutine=null;
			enableLight(false);
		} else if (wantsToBlink && _blinkRoutine==null) {
			// prepare sync, if vehicle currently driven by player
			if (Registry.player && Registry.player.getDrivenVehicle()==_veh) {
				// Resetting the shared timer makes the next routine flip at once, so blinking
				// starts with the lights on.
				_nextBlinkTime=-1;
				_lightsOn=false;
			}
			// Matches the light being off, so the first shared "on" state is pushed to the lamp.
			_currOn=false;

			// start indicator routine
			_blinkRoutine=blinkCo();
			StartCoroutine(_blinkRoutine);
		}
	}

	System.Collections.IEnumerator blinkCo() {
		while (true) {
			// update blinkstate?
			if (Time.time>_nextBlinkTime) {
				// swap state
				_lightsOn=!_lightsOn;
				// Example: interval 1.5 and ratio 0.7 give 1.05 s on and 0.45 s off.
				_nextBlinkTime=Time.time+(_lightsOn?onOffBlinkRatio:(1.0f-onOffBlinkRatio))*blinkInterval;
			}

			// update shown state (if changed)
			if (_lightsOn ^ _currOn) {
				// the swap did something!
				_currOn=_lightsOn;
				enableLight(_lightsOn);
				if (triggerCockpitSounds) {
					Messenger<GameObject>.Invoke(_lightsOn ? SoundEvent.onWarningLightOff : SoundEvent.onWarningLightOn, _veh.gameObject, gameObject);
				}
			}

			// Instances that trigger sounds poll every frame; the others poll every 0.1 s.
			if (triggerCockpitSounds) {
				yield return null;
			} else {
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
