/*
 * Rebuilds a list of the Company's hired drivers each time the dialogue is enabled and reports the
 * player's choice to the onResult callback. The result is the selected driver ID, or -1 on cancel
 * or close. Old children of the container are destroyed first, and without a Company instance the
 * list stays empty. Callbacks are never cleared by a press; callers use clearCallbacks or
 * unregisterOnResult.
 */
using System;
using UnityEngine;
using CyriTec;
using UnityEngine.UI;

public class DriverSelectionDialogue : BasicDialogue, GARRETRAFriendSingleton<Company>.Friend {
	[SerializeField]
	RectTransform _listContainer;
	[SerializeField]
	GameObject _listElementPrefab;
	[SerializeField]
	UIButton _cancelButton;

	public Action<int> _onResult;

	protected override void onEnable() {
		base.onEnable();
		_cancelButton.registerOnInput(onCancelPressed);

		Company c = GARRETRAFriendSingleton<Company>.instance(this);
		_listContainer.destroyChildren();

		if(c != null) {
			foreach(int id in c.getCompanyData().hiredDrivers) {
				GameObject entryInstance = ObjectPoolController.Instantiate(_listElementPrefab);
				RectTransform rt = entryInstance.GetComponent<RectTransform>();
				rt.SetParent(_listContainer);
				rt.localScale = HelperFunctions.Vector3One;
				RouteDriverListElement element = entryInstance.GetComponent<RouteDriverListElement>();
				element.setDriverInfo(id, -1);
				element.registerOnInput(onDriverSelected);
			}
		}
	}
	
	protected override void onDisable() {
		_cancelButton.unregisterOnInput(onCancelPressed);
		base.onDisable();
	}

	void onDriverSelected(byte value, GameObject sender) {
		RouteDriverListElement element = sender.GetComponent<RouteDriverListElement>();
		// The clicked entry stops reporting to this dialogue, so a second click on the same entry
		// sends no further result.
		element.unregisterOnInput(onDriverSelected);
		if(_onResult != null) {
			_onResult(element.getDriverID());
		}
	}

	void onCancelPressed(byte value) {
		if(_onResult != null) {
			_onResult(-1);
		}
	}

	public void clearCallbacks() {
		_onResult = null;
	}

	public void registerOnResult(Action<int> del) {
		_onResult+=del;
	}

	public void unregisterOnResult(Action<int> del) {
		_onResult-=del;
	}

	protected override void onClosePress(byte value) {
		onCancelPressed(value);
	}
}
