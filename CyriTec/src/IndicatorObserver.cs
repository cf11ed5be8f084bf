/*
 * Moves the indicator stalk to follow the vehicle's indicator state and sends a cockpit lever
 * sound event when the target jumps.
 */
using UnityEngine;

public class IndicatorObserver : ObserverLever {
	private Vehicle _veh;
	private float _prevTarget=0.5f;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		// convert [-1;1] to [0;1]
		float target=Mathf.Clamp01((_veh.getIndicatorState()+1.0f)*0.5f);
		// _prevTarget starts at the centre, 0.5, so a move to 0 or 1 fires the sound once; changes
		// of 0.1 or less are ignored.
		if (HelperFunctions.abs(_prevTarget-target)>0.1f) {
			Messenger<GameObject>.Invoke(SoundEvent.onCockpitLeverTriggered, _veh.gameObject, gameObject);
			_prevTarget=target;
		}
		updateLever(target,0.5f);
	}
}
