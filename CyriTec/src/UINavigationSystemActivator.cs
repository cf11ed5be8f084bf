/*
 * Each LateUpdate decides whether the navigation display shows. It is hidden during a tutorial
 * with the map hidden, in cashier mode, when driving in first person unless the action cam is on,
 * and whenever the ghost cam is active. setActive only acts on a change: it shows the container
 * and grows the goal rect by yGoalResize, or hides the container and shrinks the rect back.
 */
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class UINavigationSystemActivator : GARRETRAMonoBehaviour {
	[SerializeField]
	private GameObject _NavSysMeterContainer;
	[SerializeField]
	private RectTransform _goalRect;
	[SerializeField]
	private float yGoalResize = 15f;

	/// <summary>
	/// This starts false, so the goal rect's starting height is taken as its hidden height.
	/// </summary>
	private bool _active = false;
	
	void LateUpdate() {
		var drivenVehicle = Registry.player.getDrivenVehicle();
		bool shouldBeActive = true;

		if (Registry.Tutorial.doingTutorial && Registry.Tutorial.hideMap) {
			shouldBeActive = false;
		} else if (Registry.player.inCashierMode()) {
			shouldBeActive = false;
		} else if (drivenVehicle != null) {
			if (CustomSettings.data.cameraMode == CustomSettings.Settings.CameraMode.FirstPerson) {
				shouldBeActive = false;
			}
			// The action cam overrides the first-person hide, but only while a vehicle is driven.
			if (Registry.Session.isActionCamActive) {
				shouldBeActive = true;
			}
		}
			
		setActive(shouldBeActive && !GARRETRASingleton<GameSessionManager>.inst.getIngameController().isGhostCamActive());
	}

	void setActive(bool active) {
		if (_active == active) {
			return;
		}
		_active = active;
		if (_active) {
			_NavSysMeterContainer.SetActive(true);
			// For example, a height of 100 with a resize of 15 gives 115 while shown and returns
			// to 100 when hidden.
			_goalRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _goalRect.rect.height + yGoalResize);
		} else {
			_NavSysMeterContainer.SetActive(false);
			_goalRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _goalRect.rect.height - yGoalResize);
		}
	}
}
