/*
 * Holds a light toggle button pressed while its light group is on in the parent bus.
 */
using UnityEngine;

public class LightToggleObserver : ObserverButton {
	public Bus.LightGroup lightGroup;
	private Bus _bus;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();

		LightToggleInteractor tog=this.getComponentInParents<LightToggleInteractor>();
		// A value of Headlights is treated as unset: when a LightToggleInteractor sits above this
		// object, its group is used instead.
		if (tog!=null && lightGroup==Bus.LightGroup.Headlights) {
			lightGroup=tog.affectedLightGroup;
		}
	}

	private void Update() {
		updateButton(_bus!=null && _bus.areLightsOn(lightGroup), 0.15f);
	}
}
