/*
 * Session page of the pause menu. onEnter registers the button handlers and enables buttons by
 * management mode, driven vehicle and demo flag, and onLeave unregisters them. Resume closes the
 * notepad, and reset also returns a driven bus to the street. Back-to-management asks for
 * confirmation, then resets the company tick and switches mode. Main menu and exit ask for
 * confirmation only outside management mode. They then run a coroutine that waits for company
 * saving or synced work, stops connection and reconnection routines, leaves the network room and
 * finally loads the main menu or quits.
 */
using CyriTec;
using System.Collections;
using UnityEngine;

/// <summary>
/// Session page of the pause menu. The Friend interfaces grant this class access to Company and
/// NetworkManager through GARRETRAFriendSingleton.
/// </summary>
public class SettingsMenuSessionState : BasicMenuState, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend {
	[SerializeField]
	private UIButton resumeGameButton;
	[SerializeField]
	private UIButton resetBusButton;
	[SerializeField]
	private UIButton backToManagement;
	[SerializeField]
	private UIButton toMainMenuButton;
	[SerializeField]
	private UIButton exitGameButton;
	
	protected override void onEnter() {
		resumeGameButton.registerOnInput(resumePressed);
		resetBusButton.registerOnInput(resetPressed);
		toMainMenuButton.registerOnInput(toMainMenuPressed);
		exitGameButton.registerOnInput(exitPressed);
		backToManagement.registerOnInput(backToManagementPressed);
		// In management mode, resume, reset and back-to-management are disabled. Reset also needs
		// a driven vehicle, and main menu and exit are disabled in the demo version.
		resumeGameButton.setInteractable(!Registry.inManagementMode);
		resetBusButton.setInteractable(!Registry.inManagementMode && Registry.player.getDrivenVehicle() != null);
		backToManagement.setInteractable(!Registry.inManagementMode);
		toMainMenuButton.setInteractable(!Config.data.isDemoVersion);
		exitGameButton.setInteractable(!Config.data.isDemoVersion);
	}

	protected override void onLeave() {
		resumeGameButton.unregisterOnInput(resumePressed);
		resetBusButton.unregisterOnInput(resetPressed);
		toMainMenuButton.unregisterOnInput(toMainMenuPressed);
		exitGameButton.unregisterOnInput(exitPressed);
		backToManagement.unregisterOnInput(backToManagementPressed);
	}

	private void resumePressed(byte value) {
		GARRETRASingleton<GameSessionManager>.inst.closeNotepad();
	}

	private void resetPressed(byte value) {
		// Only a Bus is reset. For any other vehicle the reset is skipped, but the notepad still
		// closes.
		var vehicle = Registry.player.getDrivenVehicle() as Bus;
		if (vehicle != null) {
			vehicle.resetToStreet();
		}
		GARRETRASingleton<GameSessionManager>.inst.closeNotepad();
	}
	
	private void backToManagementPressed(byte value) {
		// The callback runs when the dialogue closes, and only an Ok result continues.
		GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(res => {
			if (res == DialogueResult.Ok) {

                // The company tick is reset before switching to company management.
                GARRETRAFriendSingleton<Company>.instance<SettingsMenuSessionState>(this).resetTick();
				GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
			}
		}, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_returnToManagement_title, BUSLocaKeys.dlg_returnToManagement_content);
	}

	private void toMainMenuPressed(byte value) {
		// In management mode the action runs at once, without a dialogue.
		if (!Registry.inManagementMode) {
			GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(res => {
				if (res == DialogueResult.Ok) {
					toMainMenu();
				}
			}, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_returnToManagement_title, BUSLocaKeys.dlg_returnToManagement_content);
			return;
		}
		toMainMenu();
	}

	private void toMainMenu() {
		StartCoroutine(waitOnCompanySaveAndProceed(GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu));
	}

	private void exitPressed(byte value) {
		if (!Registry.inManagementMode) {
			GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(res => {
				if (res == DialogueResult.Ok) {
					exitGame();
				}
			}, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_returnToManagement_title, BUSLocaKeys.dlg_returnToManagement_content);
			return;
		}
		exitGame();
	}

	private void exitGame() {
		StartCoroutine(waitOnCompanySaveAndProceed(Application.Quit));
	}

	private IEnumerator waitOnCompanySaveAndProceed(System.Action succeedingAction) {
		// Wait till saving was successful...
		var maxSaveTimes = 60;
		var counter = 0;
		// The loop also ends when no Company instance exists.
		while (GARRETRAFriendSingleton<Company>.instance<SettingsMenuSessionState>(this) &&
			(GARRETRAFriendSingleton<Company>.instance<SettingsMenuSessionState>(this).isCompanySavingOnline() || GARRETRAFriendSingleton<Company>.instance<SettingsMenuSessionState>(this).isPerformingSyncedOperation())) {
			counter += 1;
			if (counter > maxSaveTimes-1) {
				Debug.LogError("Saving took too long!!! Ending now...");
				break;
			}
			yield return WaitForSecondsRT(0.5f);
		}
		
		// Stop reconnection routines
		if (GARRETRASingleton<GameSessionManager>.inst) {
			GARRETRASingleton<GameSessionManager>.inst.getCompanyManagementController().stopConnectionCheckRoutine();
		}
		if (GARRETRAFriendSingleton<NetworkManager>.instance<SettingsMenuSessionState>(this)) {
			GARRETRAFriendSingleton<NetworkManager>.instance<SettingsMenuSessionState>(this).stopReconnectionRoutine();
			GARRETRAFriendSingleton<NetworkManager>.instance<SettingsMenuSessionState>(this).leaveRoom();
		}

		// The action runs even when the save wait timed out.
		if (succeedingAction != null) {
			succeedingAction();
		}
	}
}
