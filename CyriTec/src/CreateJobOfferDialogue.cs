/*
 * Collects the settings for a new job offer and hands them to a callback as a
 * NetworkManager.CreateJobOfferRequest. The settings are a route set from outside through
 * setCurrentSelectionIndex, a typed name, and the reverse and friends-only toggles. Callers
 * subscribe with registerOnResult. Create passes a filled request and cancel or close passes null,
 * and either one clears the callback so later presses do nothing. While enabled, Update strips
 * newlines and tabs from the name every frame and enables create only when the name has a
 * character other than spaces and tabs. A successful create also adds a CreatedOffer changelog
 * line to the Company.
 */
using UnityEngine;
using System;
using CyriTec;
using UnityEngine.UI;

public class CreateJobOfferDialogue : BasicDialogue, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend {
	[SerializeField]
	private UIButton _cancelButton;
	[SerializeField]
	private UIButton _createButton;
	[SerializeField]
	private Toggle _reverseToggle;
	[SerializeField]
	private Toggle _friendsOnlyToggle;
	[SerializeField]
	private InputField _offerNameText;
	[SerializeField]
	private Text _routeNumber;
	[SerializeField]
	private Text _routeName;	

	private Action<NetworkManager.CreateJobOfferRequest> _onResult;

	/// <summary>
	/// Stays 1 until setCurrentSelectionIndex is called, and is sent unchanged as routeID.
	/// </summary>
	private int _currentSelectionIndex = 1;

	/// <summary>
	/// "  \t " becomes empty once spaces and tabs are removed, so it is invalid, while " a " is
	/// valid; newlines are not removed here because Update already strips them.
	/// </summary>
	public bool isInputTextValid() {
		return !string.IsNullOrEmpty(_offerNameText.text.Replace(" ", string.Empty).Replace("\t", string.Empty));
	}

	protected override void onEnable() {
		base.onEnable();
		_cancelButton.registerOnInput(onCancelPressed);
		_createButton.registerOnInput(onCreatePressed);
	}

	protected override void onDisable() {
		_cancelButton.unregisterOnInput(onCancelPressed);
		_createButton.unregisterOnInput(onCreatePressed);

		// The callback does not survive a disable, so a caller must register again each time the
		// dialogue is re-enabled.
		_onResult = null;

		base.onDisable();
	}

	protected override void Update() {
		base.Update();
		_offerNameText.text = _offerNameText.text.Replace("\n", string.Empty).Replace("\t", string.Empty);
		_createButton.setInteractable(isInputTextValid());
	}

	public void setCurrentSelectionIndex (int selectionIndex) {
		_currentSelectionIndex = selectionIndex;
		Company.CompanyData.RouteInfo ri = GARRETRAFriendSingleton<Company>.instance(this).getBusRoute(_currentSelectionIndex);
		// An unknown route leaves the route labels showing their previous texts, but the index is
		// still stored and would be sent.
		if(ri != null) {
			_routeNumber.text = ri.name;
			_routeName.text = ri.getRouteFromTo();
		}
	}

	void onCancelPressed(byte value) {
		if(_onResult != null) {
			_onResult(null);
			_onResult = null;
		}
	}

	protected override void onClosePress(byte value) {
		onCancelPressed(value);
	}

	void onCreatePressed(byte value) {
		if(!isInputTextValid()) {
			return;
		}

		if(_onResult != null) {
			NetworkManager.CreateJobOfferRequest ret = new NetworkManager.CreateJobOfferRequest();
			ret.routeID = _currentSelectionIndex;
			ret.friendsOnly = _friendsOnlyToggle.isOn;
			ret.offerName = _offerNameText.text;
			ret.reverseRoute = _reverseToggle.isOn;
			_onResult(ret);
			_onResult = null;

			Company c = GARRETRAFriendSingleton<Company>.instance(this);
			CompanyChangelog.CreatedOffer line = new CompanyChangelog.CreatedOffer();
			line.routeID = ret.routeID;
			c.addChangelogLine(line);
		}
	}

	public void registerOnResult(Action<NetworkManager.CreateJobOfferRequest> del) {
		_onResult+=del;
	}
	
	public void unregisterOnResult(Action<NetworkManager.CreateJobOfferRequest> del) {
		_onResult-=del;
	}
}
