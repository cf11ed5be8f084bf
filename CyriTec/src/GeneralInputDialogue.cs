/*
 * Asks the player for a line of text under a title and prompt and reports the outcome to the
 * registered listeners. Listeners receive the result together with the input field's current text.
 * OK reports OkYes and cancel or close reports Close, and the text is passed in both cases, so
 * listeners check the result before using it. Each press hides the dialogue, and hide removes all
 * listeners.
 */
using System;
using UnityEngine;
using CyriTec;
using UnityEngine.UI;

public class GeneralInputDialogue : BasicDialogue {
	
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text dialogueText;
	[SerializeField]
	private UIButton buttonOkYes;
	[SerializeField]
	private UIButton buttonCancel;
	[SerializeField]
	private InputField inputField;
	
	private Action<DialogueResult, string> _onDialogueResult;
	
	protected override void onAwake() {
		buttonOkYes.registerOnInput(onDialogueYesPress);
		buttonCancel.registerOnInput(onClosePress);
	}
	
	private void onDialogueYesPress(byte value) {
		notifyListeners(DialogueResult.OkYes);
		hide();
	}

	protected override void onClosePress(byte value) {
		notifyListeners(DialogueResult.Close);
		hide();
	}
	
	protected void notifyListeners(DialogueResult dialogueResult) {
		if(_onDialogueResult != null) {
			_onDialogueResult (dialogueResult, inputField.text);
		}
	}
	
	public void setup(string title, string text, string initialInputText) {
		this.title.text = title;
		dialogueText.text = text;
		// Overwrites whatever the field held from an earlier use of this instance.
		inputField.text = initialInputText;
	}
	
	public override void hide() {
		base.hide();
		_onDialogueResult = null;
	}
	
	public void registerOnResult(Action<DialogueResult, string> del) {
		_onDialogueResult+=del;
	}
	
	public void unregisterOnDialogueResult(Action<DialogueResult, string> del) {
		_onDialogueResult-=del;
	}
}
