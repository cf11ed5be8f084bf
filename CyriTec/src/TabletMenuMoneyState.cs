/*
 * Shows a money overview: on entry it hooks the overview toggle, switches it on and shows the
 * overview object, then refreshes the entries controller with the stored display state. On leave
 * it unhooks the toggle and, only in Animated state, aborts the controller's animations and sound.
 * Callers set the display state before entry for it to apply.
 */
using UnityEngine;

using CyriTec;

/**
 * Tablet State that shows money.
 * */
public class TabletMenuMoneyState : BasicBusMenuState, Company.Friend {
	public enum DisplayState {
		NotAnimated = 0,
		Animated
	}

#pragma warning disable 0649		// field is never assigned
	[SerializeField] TickCompOverviewEntriesController entriesController;
	[SerializeField] CyriTec.UIBusToggle overviewButton;
	[SerializeField] GameObject overview;
#pragma warning restore 0649

	private DisplayState _currentDisplayState;

	protected override void onEnter () {
		overviewButton.registerOnInput(handleOverviewClicked);
		overviewButton.setStateWithoutCallbacks(true);
		// Called directly because the toggle was set without callbacks, so the handler did not
		// run.
		handleOverviewClicked(true);

		updateValues(_currentDisplayState);
	}
	protected override void onLeave () {
		overviewButton.unregisterOnInput(handleOverviewClicked);
		if (_currentDisplayState == DisplayState.Animated) {
			entriesController.abortAnimationsAndSound();
		}
	}

	public void setDisplayState(DisplayState dispState) {
		_currentDisplayState = dispState;
	}
	public DisplayState getDisplayState() {
		return _currentDisplayState;
	}

	private void updateValues(DisplayState dispState) {
		entriesController.updateDataDisplay(dispState);
	}

	private void handleOverviewClicked(bool state) {
		overview.SetActive(state);
	}
}
