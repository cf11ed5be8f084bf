/*
 * Links a scene object to an entry in the BusStopIDData asset by matching busstopName, and keeps a
 * static registry from entry id to every live component sharing that id. onAwake finds the entry,
 * registers the component under its id and warns once more than two share it. onDestroy
 * unregisters it and drops the id once its list is empty. The accessors read the matched entry and
 * the SmartBusstop on the same object, so they rely on onAwake having found an entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Two busstops can have the same ID if they are virtually on the same busstop and thus function the same
 */

public class BusStopID : GARRETRAMonoBehaviour {
	[HideInInspector]
	public string busstopName = string.Empty;

	private BusStopIDData.Item _associatedItem;
	private SmartBusstop _smartStop;

	private static BusStopIDData _data = null;
	public static BusStopIDData data { get {
			//hack for if application terminates, but then waits to destroy and OnDestroy methods are invoked
			if(_data == null) {
				_data = Resources.Load("BusStopIDData") as BusStopIDData;
			}
			return _data;
		}
	}
	/// <summary>
	/// One list per id, because several components may stand for the same stop.
	/// </summary>
	private static Dictionary<int, List<BusStopID>> _busstopIDs = new Dictionary<int, List<BusStopID>>();

	public static IList<BusStopID> getBusstops(int id) {
		List<BusStopID> stops;
		if(!_busstopIDs.TryGetValue(id, out stops)) {
			// An unknown id gives null, not an empty list.
			return null;
		}
		// Read-only wrapper, so callers cannot alter the registry through it.
		return stops.AsReadOnly();
	}

	public static BusStopIDData.Item getBusstopItemData(int id) {
		// Linear search; null when no entry has this id.
		return data.busstops.Find(x => x.id == id);
	}

	public static Dictionary<int, List<BusStopID>>.KeyCollection getAllIDs() {
		return _busstopIDs.Keys;
	}

	public int getID() {
		return _associatedItem.id;
	}
	public District getDistrict() {
		return (District) _associatedItem.district.enumValue;
	}
	public bool isUITextAtBottom() {
		return _associatedItem.uiTextAtBottom;
	}
	public SmartBusstop getSmartBusstop() {
		return _smartStop;
	}
	public Vector3 getPosition() {
		return _smartStop.getPosition();
	}
	protected override void onAwake() {
		_smartStop = GetComponent<SmartBusstop>();

		_associatedItem = data.busstops.Find(x => x.name == busstopName);
		if(_associatedItem == null) {
			Debug.LogError(name + ": The queried busstop name '" + busstopName + "' does not exist in the database!", gameObject);
			return;
		}
		List<BusStopID> allStopsWithID;
		if(!_busstopIDs.TryGetValue(_associatedItem.id, out allStopsWithID)) {
			allStopsWithID = new List<BusStopID>();
		}
		allStopsWithID.Add(this);
		_busstopIDs[_associatedItem.id] = allStopsWithID;
		// Warns at three or more components for one id.
		if(allStopsWithID.Count > 2) {
			Debug.LogWarning("The busstop id " + _associatedItem.id + " with name " + busstopName + " has " + allStopsWithID.Count + " items!", gameObject);
		}
	}

	protected override void onDestroy() {
		List<BusStopID> stops;
		// A null entry means onAwake returned before registering, so there is nothing to remove.
		if(_associatedItem != null && _busstopIDs.TryGetValue(_associatedItem.id, out stops)) {
			stops.Remove(this);
			if(stops.Count == 0) {
				_busstopIDs.Remove(_associatedItem.id);
			}
		}
	}
}
