/*
 * On start, finds the nearest smart bus stop within maxBusstopDistance and writes its localized
 * name onto both the front and back text, or logs an error if none is in range.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusStopSign : GARRETRAMonoBehaviour {
	[SerializeField] private Text frontText;
	[SerializeField] private Text backText;

	private SmartBusstop busstop;
	[SerializeField] private float maxBusstopDistance = 30f;

	protected override void onStart() {
		base.onStart();
		busstop = SmartBusstop.getClosestBusstop(this.transform.position, maxBusstopDistance);
		if (busstop != null) {
			// Resolves the stop's ID to its item data, then localizes the readable-name key.
			string text = Language.Get(BusStopID.getBusstopItemData(busstop.getBusstopID().getID()).readableNameLoca);
			frontText.text = text;
			backText.text = text;
		} else {
			Debug.LogError("Could not find any busstop with a distance less than " + maxBusstopDistance, this.gameObject);
		}
	}
}
