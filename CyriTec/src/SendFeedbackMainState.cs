/*
 * Game state that shows the feedback form, chooses which bug connector receives the report, and
 * adds game details to each report. onAwake finds the SendFeedback component and its two
 * connectors and registers gatherAdditionalFeedbackInfo, which onDestroy unregisters. onEntry
 * enables one connector based on the player's Steam ID and shows the GUI. onUpdate keeps the
 * cursor free and returns to the previous state once the GUI is hidden, whether by the Menu button
 * or by the form itself. The Friend interfaces let this state reach the ModManager and Company
 * instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class SendFeedbackMainState : GameMainState, GARRETRAFriendSingleton<ModManager>.Friend, GARRETRAFriendSingleton<Company>.Friend
{
	private SendFeedback _feedback;
	private MantisConnector _mantisConnector;
	private GARRETRABugConnector _garretraBugConnector;

	/// <summary>
	/// Steam IDs whose reports go to GARRETRABugConnector in onEntry.
	/// </summary>
	private List<ulong> _devSteamIDs = new List<ulong>()
	{
		76561190000000001,
		76561190000000002,
		76561190000000003,
		76561190000000004,
		76561190000000005,
		76561190000000006,
		76561190000000007,
		76561190000000008,
		76561190000000009,
		76561190000000010,
		76561190000000011,
		76561190000000012,
		76561190000000013,
		76561190000000014,
		76561190000000015,
		76561190000000016,
	};


	protected override void onAwake()
	{
		_feedback = GetComponent<SendFeedback>();
		_feedback.registerAdditionalFeedbackInjector(gatherAdditionalFeedbackInfo);
		// Both connectors are looked up on the SendFeedback object rather than on this one.
		_mantisConnector = _feedback.GetComponent<MantisConnector>();
		_garretraBugConnector = _feedback.GetComponent<GARRETRABugConnector>();
	}
	
	protected override void onDestroy()
	{
		_feedback.unregisterAdditionalFeedbackInjector(gatherAdditionalFeedbackInfo);
	}


	public override void onEntry(IGarretraFSMState from)
	{
		// Steam IDs in _devSteamIDs file reports through GARRETRABugConnector. Everyone else uses
		// MantisConnector. Exactly one connector is enabled.
		if (_devSteamIDs.Contains(GARRETRASingleton<SteamManager>.inst.getSteamID()))
		{
			_mantisConnector.enabled = false;
			_garretraBugConnector.enabled = true;
		}
		else
		{
			_mantisConnector.enabled = true;
			_garretraBugConnector.enabled = false;
		}
		_feedback.showGUI = true;
	}

	public override void onUpdate()
	{
		// Set every frame so the cursor stays usable while the form is open.
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;

		// Hiding the GUI here leads to the state change in the check just below within the same
		// frame.
		if (InputSetup.GetButtonDown("Menu"))
		{
			_feedback.showGUI = false;
		}

		if (_feedback == null || !_feedback.showGUI)
		{
			GARRETRASingleton<GameSessionManager>.inst.returnToPrevState();
		}
	}

	public override void onExit()
	{
		// Hides the form whichever way the state is left.
		_feedback.showGUI = false;
	}

	/// <summary>
	/// Appends to the ref string in place; each section ends with newlines so the report reads as
	/// separate blocks.
	/// </summary>
	private void gatherAdditionalFeedbackInfo(ref string additionalfeedback)
	{
		if(GARRETRACamera.main != null)
			additionalfeedback += "Camera position: " + GARRETRACamera.main.transform.position + "\n";

		if (Registry.player != null)
		{
			additionalfeedback += "Player position: " + Registry.player.getPosition() + "\n";
			additionalfeedback += "Player vehicle: " + (Registry.player.getDrivenVehicle() == null ? "<not driving>" : Registry.player.getDrivenVehicle().ToString()) + "\n\n";

			// Brake, gear, kneeling and door state are added only when the driven vehicle is a
			// Bus.
			var bus = Registry.player.getDrivenVehicle() == null ? null : Registry.player.getDrivenVehicle() as Bus;
			if (bus != null)
			{
				additionalfeedback += $"Bus state: \n Handbrake: {bus.getHandbrakeInput()}, PermaHandbrake: {bus.getPermaHandbrakeInput()}, Gear: {bus.getGearInput()}, Busstopbrake: {bus.getBusstopBrake()}, Kneeling: {bus.isKneeling()}, \nIsAnyDoorEmergencyLeverOn: {bus.isAnyDoorEmergencyLeverOn()}, AreAnyDoorsBlocked: {bus.areAnyDoorsBlocked()}, AreAnyDoorsJammed: {bus.areAnyDoorsJammed()}, AreAnyDoorsClosed: {bus.areAnyDoorsClosed()}\n\n";
			}

			// Settings and the serialized company data are included only when a player exists.
			additionalfeedback += $"Game settings: \n RealisticDriveMode: {CustomSettings.data.realisticDriveMode}, PedestrianCount: {CustomSettings.data.pedestrianCount}, ViewDistance: {CustomSettings.data.viewDistance}\n\n";
			additionalfeedback += "Company: " + GARRETRASerializer.SerializeToJSON(GARRETRAFriendSingleton<Company>.instance<SendFeedbackMainState>(this).getCompanyData())  + "\n\n";
			
		}

		var mods = GARRETRAFriendSingleton<ModManager>.instance<SendFeedbackMainState>(this).getActiveMods();

		// The count includes null entries, which the loop below skips.
		additionalfeedback += "Active MODs: " + mods.Count + "\n";
		foreach (var mod in mods)
		{
			if (mod != null)
			{
				additionalfeedback += "MOD: " + mod.name + " | " + mod.type + "\n";
			}
		}

	}
}
