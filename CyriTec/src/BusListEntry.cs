/*
 * Shows one owned bus's name in a list row and keeps its ID; init sets both from the company's bus
 * info.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CyriTec;

public class BusListEntry : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend {

	[SerializeField]
	private Text _busName;

	private int _busID;

	public void init(int busID) {
		_busID = busID;

		Company.CompanyData.BusInfo info = instance<Company>(this).getBusInfo(_busID);

		_busName.text = info.name;
    }

	public int getBusID() {
		return _busID;
	}
}
