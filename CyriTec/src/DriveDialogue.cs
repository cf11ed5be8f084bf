/*
 * Lets the player pick a bus and the quick-start and reverse options for the next drive, writing
 * every choice straight into Registry.Session instead of returning it. Drive switches the game
 * session to in-game. Cancel and close first check whether the session's active route exists in
 * the Company. If it does, they start a coroutine on the CoroutineExecutor that runs a synced
 * operation clearing that route's driven flag. All three buttons then call the listeners
 * registered with registerOnFinished. The drive button is enabled only while the Company knows the
 * selected bus ID.
 */
using UnityEngine;
using System;

public class DriveDialogue : BasicDialogue, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<CoroutineExecutor>.Friend {
	[SerializeField]
	private BusListEntriesController busListEntriesController;
	[SerializeField]
	[Header("Options")]
	private CyriTec.UIToggle quickStartButton;
	[SerializeField]
	private CyriTec.UIToggle reverseButton;
	[SerializeField]
	[Header("Submit Buttons")]
	private CyriTec.UIButton driveButton;
	[SerializeField]
	private CyriTec.UIButton cancelButton;

	private Action _onFinished;

	/// <summary>
	/// Job-offer mode forces quick start on and reverse off and locks both toggles; passing false
	/// only unlocks them and keeps the current session values.
	/// </summary>
	public void setJobOfferMode(bool b) {
		if(b) {
			Registry.Session.quickStart = true;
			Registry.Session.reverseDrive = false;
			quickStartButton.setSelected(Registry.Session.quickStart, true);
			reverseButton.setSelected(Registry.Session.reverseDrive, true);
		}
		reverseButton.setInteractable(!b);
		quickStartButton.setInteractable(!b);
	}
	
	protected override void onAwake() {
		base.onAwake();
		busListEntriesController.setSelectedID(Registry.Session.driveBusID);
		busListEntriesController.registerOnBusSelected(onBusSelected);
		quickStartButton.setSelected(Registry.Session.quickStart, true);
		reverseButton.setSelected(Registry.Session.reverseDrive, true);
		quickStartButton.registerOnInput(onQuickStartChanged);
		reverseButton.registerOnInput(onReverseChanged);
		driveButton.registerOnInput(onDrivePressed);
		cancelButton.registerOnInput(onCancelPressed);
	}
	
	protected override void Update() {
		base.Update();
		// Re-evaluated every frame, so the button follows changes to the session's bus ID and to
		// the Company's bus list while open.
		driveButton.setInteractable(GARRETRAFriendSingleton<Company>.instance(this).getBusInfo(Registry.Session.driveBusID) != null);
	}
	
	void onBusSelected(int busID) {
		Registry.Session.driveBusID = busID;
	}
	
	void onQuickStartChanged(bool value) {
		Registry.Session.quickStart = value;
	}
	
	void onReverseChanged(bool value) {
		Registry.Session.reverseDrive = value;
	}

	void onDrivePressed(byte value) {
		GARRETRASingleton<GameSessionManager>.inst.switchToIngame();
		close();
	}
	
	public void onCancelPressed (byte value) {
		// The route ID is copied into a local that the delegate captures, so the synced operation
		// clears the route that was active when cancel was pressed.
		int driveRouteID = Registry.Session.activeRouteID;
		Company.CompanyData.RouteInfo curRouteInfo = GARRETRAFriendSingleton<Company>.instance(this).getBusRoute(driveRouteID);
		if(curRouteInfo != null) {
			GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StartCoroutine(GARRETRAFriendSingleton<Company>.instance(this).performSyncedOperation(
				delegate {
					GARRETRAFriendSingleton<Company>.instance(this).setBusRouteDriven(driveRouteID, false);
				}
			));
		}
		close();
	}
	
	protected override void onClosePress(byte value) {
		onCancelPressed(value);
	}
	
	void close() {
		if(_onFinished != null) {
			_onFinished();
		}
	}
	
	public void registerOnFinished(Action del) {
		_onFinished+=del;
	}
	
	public void unregisterOnFinished(Action del) {
		_onFinished-=del;
	}
}
