/*
 * Shows the status of online company updates. While enabled it spins an icon, and it colours its
 * backgrounds and sets localized text to show whether the connection is up.
 */
using System.Collections.Generic;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class OnlineCompanyUpdateDisplay : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<NetworkManager>.Friend
{

	[SerializeField] private GameObject updateDisplay = default(GameObject);

	[SerializeField] private RectTransform updateIcon;
	[SerializeField] private float rotationSpeed = 50;
	[SerializeField] private List<Image> updateBackgrounds;
	[SerializeField] private Text updateText;

	[SerializeField] private Color normalColor = Color.blue;
	[SerializeField] private Color errorColor = Color.red;
	[SerializeField] private GARRETRALocaKey normalText = GARRETRALocaKey.Consts.None;
	[SerializeField] private GARRETRALocaKey errorText = GARRETRALocaKey.Consts.None;

	private bool _enabled = false;

	public void setEnabled(bool enable) {
		_enabled = enable;
		updateDisplay.SetActive(_enabled);
	}

	public void setConnectedToPhoton(bool connected) {
		foreach (var background in updateBackgrounds) {
			// Every background gets normalColor when connected and errorColor otherwise.
			background.color = connected ? normalColor : errorColor;
		}
		updateText.text = Language.Get(connected ?  normalText :  errorText);
	}

	public void Update() {
		if (!_enabled)
			return;
		// Rotates around z by rotationSpeed degrees per second (50 at the default), independent of
		// frame rate.
		updateIcon.Rotate(0.0f, 0.0f, rotationSpeed * Time.deltaTime);
	}
}
