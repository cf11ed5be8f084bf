/*
 * Shows the outcome of a finished job offer. A positive money change shows the result field with
 * the amount as currency and the completed text. Zero or a negative change hides that field and
 * uses the negative text. OK and close both call the registered listeners, and the code here
 * neither hides the dialogue nor clears them.
 */
using System;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class JobFinishedDialogue : BasicDialogue {

	[SerializeField]
	private Text moneyEarnedText;
	[SerializeField]
	private Text playerCompletedText;
	[SerializeField]
	private GameObject resultField;
	[SerializeField]
	private UIButton okBtn;

	private Action _onDialogueResult;

	protected override void onAwake(){
		base.onAwake();
		okBtn.registerOnInput(okBtnClicked);
	}

	public void setup(int moneyChange) {
		// A change of exactly 0 takes the negative branch and shows no amount.
		if(moneyChange > 0) {
			resultField.SetActive(true);
			moneyEarnedText.text = moneyChange.toCurrency();
			playerCompletedText.text = BUSLocaKeys.ui_joboffer_completed.localized;
		}
		else {
			resultField.SetActive(false);
			playerCompletedText.text = BUSLocaKeys.ui_joboffer_completed_negative.localized;
		}
	}

	void okBtnClicked(byte value) {
		onClose();
	}

	protected override void onClosePress(byte value) {
		onClose();
	}

	void onClose() {
		if(_onDialogueResult != null) {
			_onDialogueResult();
		}
	}

	public void registerOnResult(Action del) {
		_onDialogueResult+=del;
	}

	public void unregisterOnDialogueResult(Action del) {
		_onDialogueResult-=del;
	}
}
