/*
 * Builds a toggle list of the company's owned buses each time this object is enabled and destroys
 * the rows on disable. Each row gets its bus ID through BusListEntry, and its UIToggle joins the
 * shared toggle group and is stored by bus ID. Selecting a toggle stores that ID and reports it to
 * callbacks added with registerOnBusSelected.
 */
using CyriTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BusListEntriesController is a UI management class to create and update lists of entries.
/// </summary>
public class BusListEntriesController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend {

	#region SerializedMembers
	[SerializeField]
	private GameObject entryPrefab;

	[SerializeField]
	private RectTransform listTransform;

	[SerializeField]
	private ToggleGroup toggleGroup = null;
	#endregion

	public delegate void BusIDCallback( int busID );

	private BusIDCallback _onBusSelected = null;

	private int _selectedID = -1;

	/// <summary>
	/// Cleared in onDisable along with the destroyed rows, so it holds only toggles of the current
	/// list.
	/// </summary>
	private Dictionary<int, UIToggle> _busToggles = new Dictionary<int, UIToggle>();

	protected override void onEnable() {
		Company.CompanyData data = instance<Company>(this).getCompanyData();

		foreach(Company.CompanyData.BusInfo bus in data.ownedBusses) {
			GameObject entry = (GameObject)Instantiate(entryPrefab);
			RectTransform trans = entry.transform as RectTransform;
			trans.SetParent(listTransform);
			trans.localScale = Vector.One;
			BusListEntry busListEntrie = entry.GetComponent<BusListEntry>();
			if(busListEntrie != null) {
				busListEntrie.init(bus.ID);
			}

			var toggle = entry.GetComponent<UIToggle>();
			if(toggle != null) {
				toggle.setToggleGroup(toggleGroup);
				toggle.registerOnInput(onBusToggled);
				// Only the row whose bus matches the remembered ID starts selected, so a selection
				// survives disable and enable.
				toggle.setSelected(_selectedID == bus.ID, true);
				_busToggles[bus.ID] = toggle;
			}
		}
	}
   
    protected override void onDisable() {

        listTransform.destroyChildren();

		_busToggles.Clear();
    }

	private void onBusToggled(bool selected, GameObject sender) {
		// Deselection events are ignored, so the stored ID stays the last selected bus.
		if(selected) {
			BusListEntry entry = sender.GetComponent<BusListEntry>();
			if(entry != null) {
				_selectedID = entry.getBusID();	  
				if(_onBusSelected != null) {
					_onBusSelected(_selectedID);
				}
			}
		}
	}

	public int getSelectedID() {
		return _selectedID;
	}

	public void setSelectedID(int busID) {
		_selectedID = busID;
		// If no row exists for this ID yet, the ID is still stored and onEnable selects it when
		// the list is built.
		if(_busToggles.ContainsKey(busID)) {
			_busToggles[busID].setSelected(true, true);
		}
	}

	public void registerOnBusSelected( BusIDCallback del ) {
		_onBusSelected += del;
	}

	public void unregisterOnBusSelected( BusIDCallback del ) {
		_onBusSelected -= del;
	}
}
