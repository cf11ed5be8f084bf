/*
 * Drives a bus door button: each frame it shows the button pressed while the doors handled by the
 * parent door interactor are open. While those doors are jammed, it alternates the button's
 * emission colour between two error colours every errorBlinkInterval seconds.
 */
using UnityEngine;
using HeavyDutyInspector;

public class BusDoorObserver : ObserverButton {
	private Bus _bus;
	private BusDoorInteractor _inter;
	private bool _blinkState;

	[HideConditional("colorChangable", true)]
	public Color errorColor0=Color.black;

	[HideConditional("colorChangable", true)]
	public Color errorColor1=new Color(1.0f, 0.7f, 0.0f);

	[HideConditional("colorChangable", true)]
	public float errorBlinkInterval=0.5f;
	private float _nextBlink=-1;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();
		_inter=GetComponentInParent<BusDoorInteractor>();
	}

	private void Update() {
		if (_bus==null || _inter==null) {
			return;
		}

		updateButton(_bus.areDoorsOpen(_inter.affectedDoors),0.15f);

		bool jammed=_bus.areDoorsJammed(_inter.affectedDoors);
		if (jammed) {
			// The current colour is applied before the toggle, so a new blink state shows from the
			// next frame. Because _nextBlink starts at -1, the first jammed frame toggles at once.
			setColor(_blinkState?errorColor1:errorColor0);
			// if door error & blink -> update blink state
			if (_nextBlink<Time.time) {
				_blinkState=!_blinkState;
				_nextBlink=Time.time+errorBlinkInterval;
			}
		}
	}
}
