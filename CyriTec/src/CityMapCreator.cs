/*
 * Waits one second after awake, then draws every street from StreetSystem into the panel as one
 * UIRoute and finishes that route's drawing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityMapCreator : GARRETRAMonoBehaviour {

	public RectTransform panel;

	protected override void onAwake() {
		Invoke(generateCityMap, 1);
	}

	void generateCityMap() {
		UIRoute route = new UIRoute(-1, panel, 10f, 10f, 4f, UIRoute.DrawType.Shortened);
		foreach (Street street in GARRETRASingleton<StreetSystem>.inst.getAllStreets()) {
			route.addStreet(street, 1f, 0, -1, 0, false);
		}
		route.drawComplete();
	}
}
