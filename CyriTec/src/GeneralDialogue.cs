/*
 * Shows a message with a title, text, an optional image and one of four button sets, and reports
 * the pressed button as a DialogueResult. Callers call setup before showing the dialogue. It sets
 * the texts, gives the text and title layouts the same width, can disable the close key, and shows
 * or hides the buttons by DialogueMode. Yes reports OkYes, No reports No, and cancel or close
 * reports Close. Each press then hides the dialogue, and hide removes every registered listener,
 * so a registration is notified at most once.
 */
using System;
using UnityEngine;
using CyriTec;
using UnityEngine.UI;

public class GeneralDialogue : BasicDialogue {

	public enum DialogueMode {
		YesNo,					//Dialogue buttons: "Yes" and "No"
		YesNoCancel,			//Dialogue buttons: "Yes", "No" and "Cancel"
		Cancel,					//Dialogue buttons: "Cancel"
		Ok						//Dialogue buttons: "Ok"
	}
	
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text dialogueText;
	[SerializeField]
	private Image dialogueImage;
	[SerializeField]
	private UIButton buttonNo;
	[SerializeField]
	private Text buttonNoLabel;
	[SerializeField]
	private UIButton buttonOkYes;
	[SerializeField]
	private Text buttonOkYesLabel;
	[SerializeField]
	private UIButton buttonCancel;
	[SerializeField]
	private Text buttonCancelLabel;
	
	private Action<DialogueResult> _onDialogueResult;
	
	protected override void onAwake() {
		buttonNo.registerOnInput(onDialogueNoPress);
		buttonOkYes.registerOnInput(onDialogueYesPress);
		// The cancel button goes through the close path, so it reports Close rather than a
		// separate result.
		buttonCancel.registerOnInput(onClosePress);
	}
	
	private void onDialogueYesPress(byte value) {
		notifyListeners(DialogueResult.OkYes);
		hide();
	}

	private void onDialogueNoPress(byte value) {
		notifyListeners(DialogueResult.No);
		hide();
	}
	
	protected override void onClosePress(byte value) {
		notifyListeners(DialogueResult.Close);
		hide();
	}
	
	protected void notifyListeners(DialogueResult dialogueResult) {
		if(_onDialogueResult != null) {
			_onDialogueResult (dialogueResult);
		}
	}
	
	/// <summary>
	/// The width, 600 by default, is set as both the minimum and preferred width of the
	/// LayoutElement above the text and the one above the title.
	/// </summary>
	public void setup(DialogueMode dialogueMode, string title, string text, Sprite image, int width = 600, bool blockCloseKey = false) {
		this.title.text = title;
		dialogueText.text = text;
		LayoutElement le = dialogueText.GetComponentInParent<LayoutElement>();
		le.minWidth = width;
		le.preferredWidth = width;
		le = this.title.GetComponentInParent<LayoutElement>();
		le.minWidth = width;
		le.preferredWidth = width;
		// closeKey is only ever set to None here, so a blocked close key stays blocked for later
		// setups of the same instance.
		if(blockCloseKey) {
			closeKey = KeyCode.None;
		}
		if(image != null) {
			dialogueImage.gameObject.SetActive (true);
			dialogueImage.sprite = image;
		}
		else {
			dialogueImage.gameObject.SetActive (false);
		}

		// A mode only rewrites the labels of the buttons it shows, so hidden buttons keep whatever
		// label they had before.
		switch(dialogueMode) {
		case DialogueMode.Ok:
			buttonOkYesLabel.text = Language.Get(BUSLocaKeys.ui_ok);
			buttonOkYes.gameObject.SetActive (true);
			buttonNo.gameObject.SetActive (false);
			buttonCancel.gameObject.SetActive (false);
			break;
		case DialogueMode.YesNo:
			buttonOkYesLabel.text = Language.Get(BUSLocaKeys.ui_yes);
			buttonNoLabel.text = Language.Get(BUSLocaKeys.ui_no);
			buttonOkYes.gameObject.SetActive (true);
			buttonNo.gameObject.SetActive (true);
			buttonCancel.gameObject.SetActive (false);
			break;
		case DialogueMode.YesNoCancel:
			buttonOkYesLabel.text = Language.Get(BUSLocaKeys.ui_yes);
			buttonNoLabel.text = Language.Get(BUSLocaKeys.ui_no);
			buttonCancelLabel.text = Language.Get(BUSLocaKeys.ui_cancel);
			buttonOkYes.gameObject.SetActive (true);
			buttonNo.gameObject.SetActive (true);
			buttonCancel.gameObject.SetActive (true);
			break;
		case DialogueMode.Cancel:
			buttonCancelLabel.text = Language.Get(BUSLocaKeys.ui_cancel);
			buttonOkYes.gameObject.SetActive (false);
			buttonNo.gameObject.SetActive (false);
			buttonCancel.gameObject.SetActive (true);
			break;
		}
	}
	
	public override void hide() {
		base.hide();
		// Listeners are dropped after every hide, so a caller reusing this instance must register
		// again after it has been hidden.
		_onDialogueResult = null;
	}
	
	public void registerOnResult(Action<DialogueResult> del) {
		_onDialogueResult+=del;
	}
	
	public void unregisterOnDialogueResult(Action<DialogueResult> del) {
		_onDialogueResult-=del;
	}
}
