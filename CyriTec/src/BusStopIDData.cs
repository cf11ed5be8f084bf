/*
 * Asset holding the bus stop entries that BusStopID matches by name, plus a serialized counter
 * that hands out ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BusStopIDData : ScriptableObject {
	[Serializable]
	public class Item {
		public GARRETRALocaKey readableNameLoca;
		public bool uiTextAtBottom;
		public string name = string.Empty;
		public int id = -1;
		public StringSerializedEnum district = (District)(-1);
	}
	[SerializeField]
	private int _nextFreeID;

	public List<Item> busstops = new List<Item>();

	public int takeNextFreeID() {
		// Returns the current value, then advances it.
		return _nextFreeID++;
	}
}
