/*
 * Each LateUpdate, shows the speed meter only while the player drives a vehicle in third person or
 * action cam. It stays hidden in cashier mode, with the ghost cam, or when the tutorial hides the
 * map. The speed is written in km/h, and the text and icon are recolored when cruise control turns
 * on or off.
 */
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class SpeedMeter : GARRETRAMonoBehaviour {
	[SerializeField]
	private GameObject speedMeterContainer;
	[SerializeField]
	private Text speedText;
	[SerializeField]
	private Text speedKmhText;
	[SerializeField]
	private Image speedIcon;
	[SerializeField]
	private Color cruiseControlColor;
	private Color defIconColor;
	private Color defTextColor;

	private bool cruiseControlEnabled = false;

	protected override void onAwake() {
		base.onAwake();
		// The default colors are captured at awake so they can be restored when cruise control
		// turns off.
		defIconColor = speedIcon.color;
		defTextColor = speedText.color;
	}

	void LateUpdate() {
		var drivenVehicle = Registry.player.getDrivenVehicle();
		speedMeterContainer.SetActive(
			drivenVehicle != null &&
			(
				CustomSettings.data.cameraMode == CustomSettings.Settings.CameraMode.ThirdPerson ||
				Registry.Session.isActionCamActive
			) &&
			!Registry.player.inCashierMode() &&
			!GARRETRASingleton<GameSessionManager>.inst.getIngameController().isGhostCamActive() &&
			!(Registry.Tutorial.doingTutorial && Registry.Tutorial.hideMap));

		// The speed text still updates while the container is hidden.
		if (drivenVehicle != null) {
			// The factor 3.6 converts m/s to km/h, and Abs keeps reversing positive. For example,
			// -12.5 gives 45, shown as "45". The "00" format pads small values, so 5 shows as
			// "05".
			speedText.text = Mathf.Abs(drivenVehicle.getForwardSpeed()*3.6f).ToString("00");
			// Colors are only rewritten when the cached cruise-control state differs from the
			// vehicle's state.
			if (drivenVehicle.cruiseControlEnabled() != cruiseControlEnabled) {
				cruiseControlEnabled = drivenVehicle.cruiseControlEnabled();
				if (speedText != null) {
					speedText.color = cruiseControlEnabled ? cruiseControlColor : defTextColor;
				}
				if (speedKmhText != null) {
					speedKmhText.color = cruiseControlEnabled ? cruiseControlColor : defTextColor;
				}
				if (speedIcon != null) {
					speedIcon.color = cruiseControlEnabled ? cruiseControlColor : defIconColor;
				}
			}
		}
	}
}
