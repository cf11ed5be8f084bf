/*
 * Button form of the lever: updateButton maps a bool to a lever target of 1 or 0. It sets the on
 * or off emission colour only when the value changes, unless forceColorSet is true.
 */
using UnityEngine;

public class ObserverButton : ObserverLever {
	private bool _lastValue;
	[HeavyDutyInspector.HideConditional("colorChangable", true)]
	public Color colorOn=Color.green;

	[HeavyDutyInspector.HideConditional("colorChangable", true)]
	public Color colorOff=Color.red;

	protected override void onStart() {
		base.onStart();

		// _lastValue is still false at this point, so every button starts in colorOff.
		setColor(_lastValue?colorOn:colorOff);
	}

	public void updateButton(bool target, float duration, bool forceColorSet=false) {
		updateLever(target ? 1.0f : 0.0f, duration);
		if (_lastValue!=target || forceColorSet) {
			setColor(target?colorOn:colorOff);
		}
		_lastValue=target;
	}
}
