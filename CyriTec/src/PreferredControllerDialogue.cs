/*
 * Lets the player pick a preferred game controller from a list and store it in CustomSettings. If
 * a game session is in game when the dialogue opens, it switches to the notepad options tab and
 * remembers that. close() then returns to in-game before calling the finished listeners. OK is
 * enabled only once a set controller is selected. Pressing OK closes and then tries to store the
 * choice; if setPreferredController returns false, a yes/no GeneralDialogue asks whether to open
 * the settings. Yes calls resetExpAxisSensitivities and starts a coroutine that steps through the
 * menu state machines to the controls page for that controller.
 */
using System;
using System.Collections;
using UnityEngine;
using CyriTec;
using System.Collections.Generic;
using Rewired;

public class PreferredControllerDialogue : BasicDialogue, GARRETRAFriendSingleton<CoroutineExecutor>.Friend {
	[SerializeField]
	private ControllerPresetEntriesController controllerEntriesController;
	[SerializeField]
	private UIButton okButton;
	[SerializeField]
	private UIButton cancelButton;

	private Action _onFinished;

	/// <summary>
	/// Set on every enable and read only by close().
	/// </summary>
	bool _wasDriving;
	InputSetup.RobustGUID _selectedController;

	protected override void onAwake() {
		base.onAwake();
		controllerEntriesController.setSelectedID(InputSetup.RobustGUID.NotSet);
		controllerEntriesController.registerOnSelected(onControllerSelected);
		okButton.registerOnInput(onOkPressed);
		cancelButton.registerOnInput(onCancelPressed);
	}

	protected override void onEnable() {
		base.onEnable();
		okButton.setInteractable(false);
		if(GARRETRASingleton<GameSessionManager>.inst != null && GARRETRASingleton<GameSessionManager>.inst.isIngame()) {
			_wasDriving = true;
			GARRETRASingleton<GameSessionManager>.inst.switchToNotepad(NotepadStateController.Tab.Options);
		} else {
			_wasDriving = false;
		}
	}

	/// <summary>
	/// Reloads the stored preference into _selectedController, refills the list and preselects the
	/// stored entry; OK is reset to disabled.
	/// </summary>
	public void updateDialogue() {
		_selectedController = CustomSettings.data.preferredConnectedController;
		okButton.setInteractable(false);
		controllerEntriesController.fillEntries();
		controllerEntriesController.setSelectedID(_selectedController);
	}

	void onControllerSelected(InputSetup.RobustGUID controller) {
		_selectedController = controller;
		// An entry whose GUID is not set keeps OK disabled, so NotSet cannot be confirmed.
		okButton.setInteractable(_selectedController.isSet());
	}

	void onOkPressed(byte value) {
		// close runs before the preference is saved, so a driving player is already back in game
		// when the follow-up dialogue opens.
		close();
		if(!CustomSettings.data.setPreferredController(_selectedController)) {
			// The joystick is looked up at press time and captured by the delegate, so the
			// settings page later opens for the controller that was rejected.
			Joystick unsupportedController = InputSetup.getAllJoysticks().FindItem(x=>x.getRobustGUID().isSameController(_selectedController));
			GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(
				delegate(DialogueResult res) { 
					onOpenSensSettingsResult(res, unsupportedController);
				},
				GeneralDialogue.DialogueMode.YesNo,
				BUSLocaKeys.ui_dialog_controllerNoDefaultTitle,
				BUSLocaKeys.ui_dialog_controllerNoDefaultText);
		}
	}

	void onOpenSensSettingsResult(DialogueResult result, Controller controller) {
		if(result == DialogueResult.OkYes) {
			CustomSettings.data.resetExpAxisSensitivities();
			// The ingame flag is true whenever a GameSessionManager instance exists, whether or
			// not a drive is running.
			GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StartCoroutine(openControlSettingsCo(GARRETRASingleton<GameSessionManager>.inst != null, controller));
		}
	}

	System.Collections.IEnumerator openControlSettingsCo(bool ingame, Controller controller) {
		TabletMenuSettingsState settingsState;
		if(ingame) {
			GARRETRASingleton<GameSessionManager>.inst.switchToMenu();

			settingsState = TabletMenuStateMachine.inst.getStateInstance<TabletMenuSettingsState>();
			if(settingsState != null) {
				TabletMenuStateMachine.inst.switchToState(settingsState);
			}
		} else {
			settingsState = MainMenuStateMachine.inst.getStateInstance<TabletMenuSettingsState>();
			if(settingsState != null) {
				MainMenuStateMachine.inst.switchToState(settingsState);
			}
		}

		// Each yield return null waits one frame after a state switch before the next state
		// machine is queried or changed, so every switch gets a frame before the following step
		// uses it.
		yield return null;
		if(settingsState != null) {
			SettingsMenuStateMachine settingsStateMachine = settingsState.GetComponent<SettingsMenuStateMachine>();
			if(settingsStateMachine != null) {
				yield return null;
				settingsStateMachine.switchToState<SettingsMenuControlsState>();
				yield return null;
				SettingsMenuControlsState controlsState = settingsStateMachine.getStateInstance<SettingsMenuControlsState>();
				if(controlsState != null) {
					yield return null;
					controlsState.setCurController(controller);
				}
			}
		} else {
			// Only a missing settings state is logged; a missing settings state machine or
			// controls state ends the coroutine silently.
			Debug.LogError("Settings state could not be opened!");
		}
	}

	void onCancelPressed(byte value) {
		close();
	}

	protected override void onClosePress(byte value) {
		close();
	}

	void close() {
		if(_wasDriving) {
			GARRETRASingleton<GameSessionManager>.inst.switchToIngame();
		}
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
