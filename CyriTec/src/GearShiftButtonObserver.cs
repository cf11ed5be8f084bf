/*
 * Holds this button pressed while the vehicle's gear input equals activateOnGear cast to int, so
 * each gear can have its own button.
 */
using UnityEngine;

public class GearShiftButtonObserver : ObserverButton {
	private Vehicle _veh;
	public Vehicle.Gears activateOnGear=Vehicle.Gears.D;

	protected override void onStart() {
		base.onStart();
		_veh=GetComponentInParent<Vehicle>();
	}

	private void Update() {
		if (_veh==null) {
			return;
		}

		updateButton(_veh.getGearInput()==(int)activateOnGear, 0.2f);
	}
}
